/*
 * Returns the raw value whose time is the latest at or before the OutTime set by Eval, searching
 * only within the window. Returns null when every time in the window is later.
 */
using System;
using System.Linq;

namespace GenericFilter.Filters
{
	public class MidpointFilter : BaseFilter
	{
		public override string Calculate(double[] timeList, string[] valueList, int iStart, int iEnd)
		{
			
			#region Merry Arrays
			double[] sectionOfTimes = new double[iEnd - iStart + 1];
			Array.Copy(timeList, iStart, sectionOfTimes, 0, iEnd - iStart + 1);

			int midpointIndex = GetIndexClosestButLessThanOrEqualTo(OutTime, sectionOfTimes);
			if (midpointIndex == -1) //can't do it.
				return null;

			string[] sectionOfValues = new string[iEnd - iStart + 1];
			Array.Copy(valueList, iStart, sectionOfValues, 0, iEnd - iStart + 1);
			#endregion

			return sectionOfValues[midpointIndex];
		}

		/// <summary>
		/// Assumes ascending times and stops at the first later one. For example, times 10,12,14
		/// with target 13 give index 1.
		/// </summary>
		public static int GetIndexClosestButLessThanOrEqualTo(double target, double[] collection) //also, target is the guy right between the gaps
		{
			int indexToReturn = -1;

			for (int i = 0; i < collection.Count(); i++)
			{
				if (collection[i] <= target)
				{
					indexToReturn = i;
				}
				else
				{
					break;
				}
			}
			return indexToReturn;
		}

	}
}
