namespace MelriNo
{
	/// <summary>
	/// Formats of time spans given in seconds (FormatExtensions.FormatTimeSpan)
	/// </summary>
	public enum TimeSpanFormatEnum
	{
		Millis,
		Seconds,
		Minutes,
		MinutesSeconds,
		Hours,
		HoursMinutes,
		HoursMinutesSeconds,
		Days,
		DaysHours,
		DaysHoursMinutes,
		DaysHoursMinutesSeconds,

		/// <summary>
		/// These equal Seconds and HoursMinutesSeconds, so they cannot be told apart from them.
		/// </summary>
		HundredthAndTenthSecondWithSign = Seconds,
		hhmmssff = HoursMinutesSeconds
	}
}
