namespace MelriNo
{
	/// <summary>
	/// Formats of date and time values (FormatExtensions)
	/// </summary>
	public enum DateTimeFormatEnum
	{
		/// <summary>
		/// DateTime formats both parts; Date and Time format only the one part.
		/// </summary>
		DateTime,
		Date,
		Time
	}
}
