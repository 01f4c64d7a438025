/*
 * Supplies the logger with the current time, both as invariant-culture local text and as seconds
 * since the Unix epoch.
 */
using BRIRIREX.Logger.Interfaces;
using System;
using System.Globalization;

namespace MELSADEX
{
    internal class TimestampProvider : ITimestampProvider
    {
        public string GetTimeStr()
        {
            return DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        public double GetTime()
        {
            // startTime has Kind Unspecified, so the subtraction ignores time zones; converting
            // now to UTC first makes the difference true UTC seconds, e.g. one minute past the
            // epoch gives 60.0.
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan diff = (DateTime.Now.ToUniversalTime() - startTime);
            return diff.TotalSeconds;
        }
    }
}
