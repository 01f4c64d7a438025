namespace GenericFilter.Filters
{
	public class StringConcatFilter : BaseFilter
	{
		/// <summary>
		/// Joins non-empty values with the "separator" param and wraps the result in double quotes:
		/// a, empty, b gives a,b in quotes. With nothing to join, the result is an empty string
		/// without quotes.
		/// </summary>
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			string strOut = "";
			bool firstWasSet = true;

			for (int i = iStart; i <= iEnd; i++)
			{
				if (string.IsNullOrEmpty(valueList[i]))
				{
					continue; //nothing
				}
				
				if (firstWasSet) //this the first time in
				{
					strOut += valueList[i];
					firstWasSet = false;
				}
				else
				{
					strOut += (paramsDict["separator"] + valueList[i]);
				}
			}

			if (!string.IsNullOrEmpty(strOut)) //edge case...
			{
				strOut = '"' + strOut + '"';  //add surrounding double quotes to output string if concat was successful
			}
			return strOut;
		}
	}
}
