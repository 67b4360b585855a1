using System;

namespace MelriNo
{
	/// <summary>
	/// Helpers for scaled values and for times counted in seconds since 2000.
	/// </summary>
	public static class ValueUtilities
	{
		/// <summary>
		/// ticks of 1.1.2000, the origin of device time values
		/// </summary>
		public static readonly long TicksUntil2000 = new DateTime(2000, 1, 1).Ticks;

		/// <summary>
		/// ticks of 1.1.2100, the end of device time values
		/// </summary>
		public static readonly long TicksUntil2100 = new DateTime(2100, 1, 1).Ticks;

		/// <summary>
		/// 86400 seconds.
		/// </summary>
		private const uint SecondsPerDay = 24 * 60 * 60;

		/// <summary>
		/// 10 raised to the number of decimals
		/// </summary>
		public static double GetDecimalFactor(int decimals)
		{
			return Math.Pow(10, decimals);
		}

		/// <summary>
		/// compares two values with a tolerance relative to their size
		/// </summary>
		public static bool AreDoubleEqual(double value1, double value2)
		{
			// The exact match comes first because equal infinities give NaN in the subtraction and
			// would compare unequal.
			if (value1 == value2)
				return true;
			// The tolerance is 1e-12 of the larger magnitude, e.g. 1e6 and 1e6 + 1e-7 count as
			// equal. A finite nonzero value never equals 0, and NaN never equals anything.
			double tolerance = Math.Max(Math.Abs(value1), Math.Abs(value2)) * 1e-12;
			return Math.Abs(value1 - value2) <= tolerance;
		}

		/// <summary>
		/// a time span in seconds
		/// </summary>
		public static double EncodeTimeSpan(double days, double hours, double minutes, double seconds, double milliseconds)
		{
			// Example: 1 day, 2 h, 3 min, 4 s and 500 ms give 93784.5 seconds.
			return ((days * 24 + hours) * 60 + minutes) * 60 + seconds + milliseconds / 1000;
		}

		/// <summary>
		/// the date part of a time value in seconds since 2000
		/// </summary>
		public static uint ExtractDate(uint value)
		{
			// Example: 90061 gives the date 86400; ExtractTime gives 3661 for the same value.
			return value - value % SecondsPerDay;
		}

		/// <summary>
		/// the time of day part of a time value in seconds since 2000
		/// </summary>
		public static uint ExtractTime(uint value)
		{
			return value % SecondsPerDay;
		}
	}
}
