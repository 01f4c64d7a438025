/*
 * Returns the largest parseable value in the window; throws when none parse.
 */
namespace GenericFilter.Filters
{
	public class MaximumFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			return GetStatistic(valueList, iStart, iEnd, Statistic.Max);
		}
	}
}
