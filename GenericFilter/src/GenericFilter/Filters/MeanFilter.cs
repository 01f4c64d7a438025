/*
 * Returns the mean of the window's parseable values; throws when none parse.
 */
namespace GenericFilter.Filters
{
	public class MeanFilter : BaseFilter 
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			return GetStatistic(valueList, iStart, iEnd, Statistic.Mean);
		}
	}
}
