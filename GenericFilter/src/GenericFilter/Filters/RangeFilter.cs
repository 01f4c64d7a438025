using System;

namespace GenericFilter.Filters
{
	public class RangeFilter : BaseFilter
	{
		/// <summary>
		/// Needs at least two parsable values; one or none throws.
		/// </summary>
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			return GetStatistic(valueList, iStart, iEnd, Statistic.Range);
		}

		//find min and max, take the diff, pass that back (max - min)
	}
}
