/*
 * Returns the median of the window's parseable values, skipping entries that don't parse and
 * throwing a FilterException when none do.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericFilter.Filters
{
	public class MedianFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{

			List<double> parsedList = new List<double>();
			for (int i = iStart; i <= iEnd; i++)
			{
				double parsedValue;
				if (Double.TryParse(valueList[i], out parsedValue))
				{
					parsedList.Add(parsedValue);
				}
			}

			if (parsedList.Count == 0) //no valid points for any filter
			{
				throw new FilterException(GetErrorCountMessage(parsedList.Count));
			}

			parsedList.Sort();

			// An odd count takes the middle item. An even count takes the lower middle: sorted
			// 1,2,3,4 gives index 4/2-1=1, returning 2.
			int positionOfMedian = parsedList.Count / 2;

			if (parsedList.Count() % 2 == 0) //if 'even'
			{
				positionOfMedian--;
			}

			return parsedList.ElementAt(positionOfMedian).ToString();
		}
	}
}
