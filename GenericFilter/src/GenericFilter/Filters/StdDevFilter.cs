/*
 * Returns the population standard deviation, dividing by the count rather than the count minus
 * one, of the window's parseable values. Fewer than two values throw a FilterException.
 */
using System;
using System.Linq;

namespace GenericFilter.Filters
{
	public class StdDevFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			var parsedList = GetListFromStringValueArray(valueList, iStart, iEnd);
			if (parsedList.Count == 0 || parsedList.Count == 1)
			{
				throw new FilterException(GetErrorCountMessage(parsedList.Count));
			}

			double average = parsedList.Average();
			double sum = parsedList.Sum(val => (val - average) * (val - average));
			double stdDev = Math.Sqrt(sum / parsedList.Count);
			return stdDev.ToString();
		}
	}
}
