/*
 * Keeps a list of (x, y) records sorted by ascending x, tracks the minimum and maximum of both
 * coordinates, and answers y and slope lookups for a given x. Add inserts each record in order and
 * widens the bounds, while Delete, Crop, CropLeft and RefreshTable shrink the list and then
 * rebuild or reset the bounds. Lookups go through ClosestEntryinX, which depends on both the
 * sorted order and the stored XMin/XMax, so editing DataTable directly would leave those bounds
 * stale. The scheme passed to the constructor decides whether YofX returns the nearest entry's y
 * or a linear interpolation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DilSlicer
{
    internal class InterpTable : IInterpTable
    {
        /// <summary>
        /// Add keeps this list in ascending X order, and the lookups assume that order.
        /// </summary>
        public List<CalTblRec> DataTable;

        /// <summary>
        /// Only "nearest" and "linear" are recognised; any other value makes YofX and dYdXofX
        /// return null.
        /// </summary>
        private readonly string _scheme;

        public double XMin { get; private set; }

        public double XMax { get; private set; }

        public double YMin { get; private set; }

        public double YMax { get; private set; }

        public InterpTable(string method = "linear")
        {
            _scheme = method;
            DataTable = new List<CalTblRec>();
            SetDefaultMinMaxForXandY();
        }

        /// <summary>
        /// These sentinels put XMin above XMax, so XinRange is false for every x while the table is
        /// empty, and the first value compared in a scan replaces them.
        /// </summary>
        private void SetDefaultMinMaxForXandY()
        {
            XMin = double.MaxValue;
            XMax = double.MinValue;
            YMin = double.MaxValue;
            YMax = double.MinValue;
        }

        public double X(int i)
        {
            return DataTable[i].X;
        }

        public double Y(int i)
        {
            return DataTable[i].Y;
        }

        /// <summary>
        /// Unlike YofX, this lets the empty-table exception from ClosestEntryinX reach the caller.
        /// </summary>
        public int IndexOf(double xVal)
        {
            return ClosestEntryinX(xVal);
        }

        public int Count
        {
            get { return DataTable.Count; }
        }

        /// <summary>
        /// The new record goes before the first entry whose X is strictly larger, so an equal X
        /// lands after existing ones. With xs 1,3, adding 2 inserts at index 1, while adding 3
        /// appends. x and y are dynamic, so comparisons and assignments bind at runtime.
        /// </summary>
        public void Add(dynamic x, dynamic y)
        {
            var new_cal = new CalTblRec(x, y);
            var added = false;
            for (var i = 0; i < DataTable.Count(); i++)
            {
                    if (DataTable[i].X > x)
                    {
                        DataTable.Insert(i, new_cal);
                        added = true;
                        break;
                    }
            }

            if (!added)
            {
                DataTable.Add(new_cal);
            }

            // The first record sets all four bounds directly.
            if (DataTable.Count == 1)
            {
                XMin = x;
                XMax = x;
                YMin = y;
                YMax = y;
            }
            else
            {
                if (x < XMin)
                {
                    XMin = x;
                }
                if (x > XMax)
                {
                    XMax = x;
                }
                if (y < YMin)
                {
                    YMin = y;
                }
                if (y > YMax)
                {
                    YMax = y;
                }
            }
        }

        /// <summary>
        /// Every exception, including an empty table or an unknown scheme, becomes null. "nearest"
        /// does no range check, so an x past either end returns the end entry's y. "linear" returns
        /// null outside [XMin, XMax].
        /// </summary>
        public double? YofX(double x)
        {
            try
            {
                switch (_scheme)
                {
                    case "nearest":
                        return DataTable[ClosestEntryinX(x)].Y;

                    case "linear":
                        double? y, dydx;
                        CalculateYanddYofX(x, out y, out dydx);
                        return y;

                    default:
                        throw new ArgumentException("Invalid interpolation scheme.");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The nearest scheme has no slope to report, so it gives null.
        /// </summary>
        public double? dYdXofX(double x)
        {
            try
            {
                switch (_scheme)
                {
                    case "nearest":
                        return null;

                    case "linear":
                        double? y, dydx;
                        CalculateYanddYofX(x, out y, out dydx);
                        return dydx;

                    default:
                        throw new ArgumentException("Invalid interpolation scheme.");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both outputs stay null when x is out of range. With one entry, being in range means x
        /// equals that entry's X, so y is its Y and the slope is 0.
        /// </summary>
        private void CalculateYanddYofX(double x, out double? y, out double? dydx)
        {
            y = null;
            dydx = null;
            if (Count == 0)
            {
                throw new ArgumentException("There are no values in the table.");
            }

            if (!XinRange(x))
            {
                return;
            }

            if (Count == 1)
            {
                y = Y(0);
                dydx = 0;
                return;
            }

            double x0, y0, x1, y1, x2, y2;

            // With two points, the line through them is used.
            if (Count == 2)
            {
                GetIndexValues(0, out x1, out y1);
                GetIndexValues(1, out x2, out y2);
                y = y2 + (x - x2) * (y2 - y1) / (x2 - x1);
                dydx = (y2 - y1) / (x2 - x1);
                return;
            }

            double xLow, yLow, xHigh, yHigh;

            // find the closest points and neighbors to x
            var toLeft = ClosestEntryinX(x);

            // if x is the max value  or x is between the last two
            if (toLeft == Count - 1)
            {
                // When the nearest entry is the last one, the last segment is used. Count is at
                // least 3 here, so index toLeft - 2 exists.
                GetIndexValues(toLeft, out x2, out y2);
                GetIndexValues(toLeft - 1, out x1, out y1);
                GetIndexValues(toLeft - 2, out x0, out y0);
                xLow = x1;
                xHigh = x2;
                yLow = y1;
                yHigh = y2;
            }
            else if (toLeft == 0)
            {
                // When the nearest entry is the first one, the first segment is used.
                GetIndexValues(0, out x0, out y0);
                GetIndexValues(1, out x1, out y1);
                GetIndexValues(2, out x2, out y2);
                xLow = x0;
                xHigh = x1;
                yLow = y0;
                yHigh = y1;
            }
            else
            {
                // x may lie on either side of an interior nearest entry. A product of (x - a)(x -
                // b) that is at most 0 means x lies between a and b, endpoints included, which
                // picks the segment.
                GetIndexValues(toLeft - 1, out x0, out y0);
                GetIndexValues(toLeft, out x1, out y1);
                GetIndexValues(toLeft + 1, out x2, out y2);

                if ((x - x0) * (x - x1) <= 0)
                {
                    xLow = x0;
                    xHigh = x1;
                    yLow = y0;
                    yHigh = y1;
                }
                else if ((x - x1) * (x - x2) <= 0)
                {
                    xLow = x1;
                    xHigh = x2;
                    yLow = y1;
                    yHigh = y2;
                }
                else
                {
                    throw new InvalidOperationException("Error in .YofX(): Y vs X table entries not monotonic in X");
                }
            }

            // Point-slope form anchored at the high end. For xs 0,10,20, ys 0,5,25 and x = 14, the
            // nearest index is 1 and x falls in 10..20, so y = 25 + (14 - 20) * 20 / 10 = 13 and
            // dydx = 2.
            y = yHigh + (x - xHigh) * (yHigh - yLow) / (xHigh - xLow);
            dydx = (yHigh - yLow) / (xHigh - xLow);
        }

        private void GetIndexValues(int index, out double x, out double y)
        {
            x = X(index);
            y = Y(index);
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public bool XinRange(double x)
        {
            return (XMin <= x) & (x <= XMax);
        }

        /// <summary>
        /// The removed record may have held an extreme, so the bounds are rebuilt.
        /// </summary>
        public void Delete(int i)
        {
            DataTable.RemoveAt(i);
            RecomputeMinAndMaxVals();
        }

        /// <summary>
        /// Records with min &lt;= X &lt;= max are kept.
        /// </summary>
        public void Crop(double min, double max)
        {
            List<CalTblRec> rmList =
                DataTable.Where(
                    tableRec => tableRec.X < min || tableRec.X > max)
                    .ToList();

            RemoveRecordsFromDataTable(rmList);
        }

        /// <summary>
        /// Only the low side is trimmed; records above min stay.
        /// </summary>
        public void CropLeft(double min)
        {
            List<CalTblRec> rmList =
                DataTable.Where(
                    tableRec => tableRec.X < min)
                    .ToList();

            RemoveRecordsFromDataTable(rmList);
        }

        /// <summary>
        /// The bounds are rebuilt once, after all removals.
        /// </summary>
        private void RemoveRecordsFromDataTable(List<CalTblRec> rmList)
        {
            foreach (var record in rmList)
            {
                DataTable.Remove(record);
            }
            RecomputeMinAndMaxVals();
        }

        /// <summary>
        /// An empty table is left with the sentinels, so XinRange turns false for all x.
        /// </summary>
        private void RecomputeMinAndMaxVals()
        {
            SetDefaultMinMaxForXandY();
            if (DataTable.Count > 0)
            {
                for (var i = 0; i < DataTable.Count; i++)
                {
                    if (X(i) < XMin)
                    {
                        XMin = X(i);
                    }

                    if (X(i) > XMax)
                    {
                        XMax = X(i);
                    }


                    if (Y(i) < YMin)
                    {
                        YMin = Y(i);
                    }

                    if (Y(i) > YMax)
                    {
                        YMax = Y(i);
                    }
                }
            }
        }

        /// <summary>
        /// returns the index of the entry whose x is closest to X.
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        private int ClosestEntryinX(double X)
        {
            var retVal = 0;

            if (Count == 0)
            {
                throw new ArgumentException("There are no values in the table.");
            }
            if (Count == 1)
            {
                retVal = 0;
            }
            else if (X >= XMax)
            {
                retVal = Count - 1;
            }
            else if (X <= XMin)
            {
                retVal = 0;
            }
            else
            {
                // In this branch XMin < X < XMax, so the loop stops at the first index i - 1 whose
                // X is at least X. That index is at least 1, which keeps i - 2 valid. For xs
                // 0,10,20 and X = 4, it stops with x1 = 10 and x2Prev = 0, and since 6 is not less
                // than 4 the result is 0.
                var i = 0;
                double x1;
                double x2Prev;
                do
                    // as long as X > table value and X is not the last table value, keep going up the data table
                {
                    i++;
                } while (!(DataTable[i - 1].X >= X | i == Count));
                // x value of table at index i - 1
                x1 = (DataTable[i - 1].X);
                // x value of data table at the x index before the index found above (this is the last value X was greater than)
                x2Prev = (DataTable[i - 2].X);
                // Ties go to the lower index. For xs 0,10,20 and X = 5, both distances are 5, so
                // the result is 0.
                if (Math.Abs(x1 - X) < Math.Abs(X - x2Prev))
                {
                    retVal = i - 1;
                }
                else
                {
                    retVal = i - 2;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Empties the table and resets the bounds; the scheme is kept.
        /// </summary>
        public void RefreshTable()
        {
            DataTable.Clear();
            SetDefaultMinMaxForXandY();
        }
    }
}
