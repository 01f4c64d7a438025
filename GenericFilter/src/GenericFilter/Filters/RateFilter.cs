/*
 * Estimates the rate of change over the window as the least-squares slope of value against time.
 * Only entries that parse as numbers are used, each kept paired with its own time. At least two
 * valid points are required; otherwise a FilterException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericFilter.Filters
{
  public class RateFilter : BaseFilter
  {
    public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
    {
      if (timeList.Length != valueList.Length)
      {
        throw new FilterException("Time List and value list are not the same length.");
      }

       List<double> listOfTimes = timeList.ToList();
       List<string> listOfValues = valueList.ToList();


        List<double> listOfValidTimes = new List<double>();
        List<double> listOfValidValues = new List<double>();

       for (int i = iStart; i <= iEnd; i++)
        {
          double parsedValue;
          if (!(string.IsNullOrEmpty(listOfValues[i])) && Double.TryParse(listOfValues[i], out parsedValue))
          {
            listOfValidTimes.Add(listOfTimes[i]);
            listOfValidValues.Add(parsedValue);
          }
        }

        if (listOfValidTimes.Count != listOfValidValues.Count)
        {
          throw new FilterException("Error trimming valueList and timeList- lists are not the same length.");
        }

        if (listOfValidTimes.Count == 0 || listOfValidTimes.Count == 1)
        {
          throw new FilterException(GetErrorCountMessage(listOfValidValues.Count));
        }

				return GetSlopeFromLinearRegression(listOfValidTimes.ToArray(), listOfValidValues.ToArray()).ToString();
    }

		public static Double GetSlopeFromLinearRegression(Double[] xVals, Double[] yVals) // linear regression slope!
		{
			var n = xVals.Length;

			Double avgX = 0.0, avgY = 0.0, avgXY = 0.0, avgXsq = 0.0;
			for (var i = 0; i < n; i++)
			{
				// Times are measured from the first valid one, which leaves the slope unchanged.
				// The avg variables hold sums until they are divided below. Example: times 0,1,2
				// with values 1,3,5 give sums 3, 9, 5 and 13, means 1 and 3, num 4, denom 2 and
				// slope 2.
				var x = xVals[i] - xVals[0];
				var y = yVals[i];
				avgX += x;
				avgY += y;
				avgXsq += x * x;
				avgXY += x * y;
			}

			var ave1 = avgX / n;
			var ave2 = avgY / n;

			var num = avgXY - (n) * ave1 * ave2;
			var denom = avgXsq - (n) * ave1 * ave1;

			var slope = num / denom;
			return slope;
		}
	}
}
