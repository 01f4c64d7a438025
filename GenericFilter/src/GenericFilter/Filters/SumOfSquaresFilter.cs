/*
 * Returns the sum of squared deviations from the mean of the window's parseable values. Throws
 * when none parse; a single value gives zero.
 */
using System.Collections.Generic;
using System.Linq;

namespace GenericFilter.Filters
{
	public class SumOfSquaresFilter : BaseFilter
  {
    public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
    {
      List<double> parsedList = GetListFromStringValueArray(valueList, iStart, iEnd);
      if (parsedList.Count == 0)
      {
        throw new FilterException(GetErrorCountMessage(parsedList.Count));
      }


      double average = parsedList.Average();
      double sum = parsedList.Sum(val => (val - average) * (val - average));
      return sum.ToString();
    }
  }
}
