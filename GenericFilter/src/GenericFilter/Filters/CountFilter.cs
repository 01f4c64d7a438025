/*
 * Returns the count of numerically parseable values in the window, including zero.
 */
namespace GenericFilter.Filters
{
	public class CountFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			return GetStatistic(valueList, iStart, iEnd, Statistic.Count);
		}
	}
}
