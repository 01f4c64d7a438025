/*
 * Supplies times for the logger and status replies: GetTimeStr formats local time with the
 * invariant culture, and GetTime gives fractional seconds since the Unix epoch.
 */
using System;
using System.Globalization;
using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
    class TimestampProvider : ITimestampProvider
    {
        public string GetTimeStr()
        {
            return DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// Time in seconds since start of the Unix epoch (1/1/1970.)
        /// 
        public double GetTime()
        {
            var minixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Subtracting DateTime values ignores Kind, so Now must be converted to UTC to match
            // the epoch.
            var elapsedTime = (DateTime.Now.ToUniversalTime() - minixEpoch);

            return elapsedTime.TotalSeconds;
        }
    }
}
