/*
 * Supplies the current time in two forms: a local-time string in invariant-culture format, and
 * seconds since the Unix epoch as a double.
 */
using System;
using System.Globalization;
using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
	/// <summary>
	/// Default timestamp provider, uses local time.
	/// </summary>
	class TimestampProvider : ITimestampProvider
	{
       public string GetTimeStr()
        {
            return DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        public double GetTime()
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Converting to UTC first keeps the count independent of the local offset.
            TimeSpan tempVar = DateTime.Now.ToUniversalTime() - epoch;
            return tempVar.TotalSeconds;

        }

    }
}
