using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericFilter
{
	/// <summary>
	/// Subclasses compute one statistic over the rows whose times fall in a window centred on the
	/// output time.
	/// </summary>
	public abstract class BaseFilter
	{
		protected const int MaxTries = 5;
		protected Dictionary<string, Object> paramsDict;
		/// <summary>
		/// Set only by AddParam(name, double) with "time_range". Left at 0, the window holds only
		/// rows exactly at the output time.
		/// </summary>
		public double timeRange;
		protected double OutTime;

		public abstract string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd);

		protected BaseFilter()
		{
			paramsDict = new Dictionary<string, object>();
			// Default separator for StringConcatFilter; AddParam overrides it.
			paramsDict["separator"] = ",";
		}

		public void AddParam(string name, double value)
		{
			paramsDict[name] = value;
			if (name.Equals("time_range"))
			{
				timeRange = value;
			}
		}

		public void AddParam(string name, string value)
		{
			paramsDict[name] = value;
		}

		/// <summary>
		/// timeList must be ascending, with each value at the same index in valueList. Both bounds
		/// are inclusive: times 0..10 step 1, outTime 5 and timeRange 4 give iStart 3 and iEnd 7. A
		/// window with no rows, or an empty timeList, throws FilterException.
		/// </summary>
		public string Eval(double[] timeList, string[] valueList, double outTime)
		{
			OutTime = outTime;

			int iStart = timeList.Count();
			int iEnd = -1;

			for (int i = 0; i < timeList.Count(); i++)
			{
				if (timeList[i] >= outTime - timeRange/2)
				{
					iStart = i;
					break;
				}
			}
			for (int i = timeList.Count() - 1; i >= 0; i--)
			{
				if (timeList[i] <= outTime + timeRange/2)
				{
					iEnd = i;
					break;
				}
			}
			if (iEnd < iStart)
			{
				throw new FilterException("End time index is less than start time index.");
			}
			//logic: find the range of valid values for this time slice 
			//find lowerBound of timeRange in timeList, upperBound
			//then give the min and max of valueList indexes to this function...

			//from outTime - timeRange/2 to outTime + timeRange/2 determine indices to iStart and iEnd.... start being after lower bound, 
			//end at < upper bound due to inclusive/exclusive
			//pass them in to Calculate(array1, array2, iStart, iEnd);
			return Calculate(timeList, valueList, iStart, iEnd);
		}

		/// <summary>
		/// Non-numeric entries are ignored. Count accepts zero valid values. Every other statistic
		/// throws with none, and Range also throws with one.
		/// </summary>
		protected static string GetStatistic(string[] valueList, int iStart, int iEnd, Statistic desiredStat)
		{
			string[] sectionOfValues = new string[iEnd - iStart + 1];
			Array.Copy(valueList, iStart, sectionOfValues, 0, iEnd - iStart + 1);

			double min;
			double max;
			double sum;
			int count;
			DoBasicStats(sectionOfValues, out min, out max, out count, out sum);

			if (desiredStat != Statistic.Count)
			{
				string badCountMessage = GetErrorCountMessage(count);

				if (count == 0) //no valid points for any filter
				{
					throw new FilterException(badCountMessage);
				}
				else if (count == 1 && desiredStat == Statistic.Range) //can't do a range with 1 point
				{
					throw new FilterException(badCountMessage);
				}
			}

			#region Switch For Statistic To Return
			switch (desiredStat)
			{
				case Statistic.Count:
					return count.ToString();
				case Statistic.Min:
					return min.ToString();
				case Statistic.Max:
					return max.ToString();
				case Statistic.Range:
					double range = max - min;
					return range.ToString();
				case Statistic.Mean:
					return (sum/(count)).ToString();
				case Statistic.Sum:
					return sum.ToString();

				default:
					throw new ArgumentException("Error: Invalid statistic requested from filter.");
			}
		}
		#endregion

		#region Filter Utilities
		/// <summary>
		/// With no parsable values, min and max keep their sentinels and count stays 0. Parsing
		/// uses the current culture.
		/// </summary>
		public static void DoBasicStats(string[] valueList, out double min, out double max, out int count, out double sum) //have sum to do both mean and sum
		{
			min = Double.MaxValue;
			max = Double.MinValue;
			sum = 0.0;
			count = 0;

			for (int i = 0; i < valueList.Length; i++)
			{
				double parsedValue;

				if (Double.TryParse(valueList[i], out parsedValue))
				{
					if (parsedValue < min)
						min = parsedValue;
					if (parsedValue > max)
						max = parsedValue;
					count += 1;
					sum += parsedValue;
				}
			}
		}

		/// <summary>
		/// iEnd is inclusive. Unparsable entries are dropped, so the list may be shorter than the
		/// range.
		/// </summary>
		public static List<double> GetListFromStringValueArray(string[] valueList, int iStart, int iEnd)
		{
			var outList = new List<double>();
			for (int i = iStart; i <= iEnd; i++)
			{
				double parsedValue;
				if (Double.TryParse(valueList[i], out parsedValue))
				{
					outList.Add(parsedValue);
				}
			}
			return outList;
		}

		public static string GetErrorCountMessage(int count)
		{
			string message = "Filter error: cannot apply filter with [" + count + "] valid data points.";
			return message;
		}
		#endregion
	}
}
