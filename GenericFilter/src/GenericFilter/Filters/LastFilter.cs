namespace GenericFilter.Filters
{
	public class LastFilter : BaseFilter
	{
		/// <summary>
		/// Returns the raw string, even if empty or non-numeric; nothing is parsed.
		/// </summary>
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{//To find the last value in the time range
			return valueList[iEnd];
		}
	}
}
