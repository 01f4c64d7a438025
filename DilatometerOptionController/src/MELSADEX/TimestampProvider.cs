/*
 * Supplies timestamps as the local time formatted with the invariant culture, or as seconds
 * elapsed since a fixed reference instant.
 */
using System;

using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
    internal class TimestampProvider : ITimestampProvider
    {
        public string GetTimeStr()
        {
            return DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public double GetTime()
        {
            DateTime start = new DateTime(1899, 12, 30, 0, 0, 0, 0);
            TimeSpan timeSpan = DateTime.Now.ToUniversalTime() - start;

            return timeSpan.TotalSeconds;
        }
    }
}
