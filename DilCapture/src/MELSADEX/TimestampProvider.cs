using System;
using System.Globalization;
using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
    internal class TimestampProvider : ITimestampProvider
    {
        // Returns the current local time as an invariant-culture string
        public string GetTimeStr() => DateTime.Now.ToString(CultureInfo.InvariantCulture);

        // Returns the number of seconds elapsed since December 30, 1899
        public double GetTime()
        {
            // 1899-12-30 is the OLE Automation date epoch, so dividing the result by 86400 gives a
            // day count on that scale.
            DateTime beginning = new DateTime(1899, 12, 30);
            System.TimeSpan diff1 = DateTime.Now.ToUniversalTime() - beginning;
            return diff1.TotalSeconds;
        }
    }
}
