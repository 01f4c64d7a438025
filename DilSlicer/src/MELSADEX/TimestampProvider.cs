/*
 * Supplies the current time either as a local-time string or as seconds since the Unix epoch.
 */
using System;

using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
	class TimestampProvider : ITimestampProvider
	{
		public string GetTimeStr ()
		{
			// This uses the current culture's default format, so the text depends on the machine's
			// settings.
			return DateTime.Now.ToString ();
		}

		public double GetTime ()
		{
			// The base time has an unspecified Kind, and DateTime subtraction ignores Kind, so the
			// result is UTC seconds since the epoch with the fractional part kept.
			var baseTime = new DateTime (1970, 1, 1);
			var timeDiff = DateTime.Now.ToUniversalTime () - baseTime;
			return timeDiff.TotalSeconds;
		}
	}
}
