namespace GenericFilter.Filters
{
	public class SumFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			// Sum of parsable values. Throws when there are none, rather than returning 0.
			return GetStatistic(valueList, iStart, iEnd, Statistic.Sum);
		}
	}
}
