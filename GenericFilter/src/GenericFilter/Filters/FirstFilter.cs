namespace GenericFilter.Filters
{
	public class FirstFilter : BaseFilter
	{
		/// <summary>
		/// Returns the raw string, even if empty or non-numeric; nothing is parsed.
		/// </summary>
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{//To find the first value in the time range
			return valueList[iStart];
		}
	}
}
