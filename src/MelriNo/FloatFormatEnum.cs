namespace MelriNo
{
	/// <summary>
	/// Formats of floating point values (FormatExtensions)
	/// </summary>
	public enum FloatFormatEnum
	{
		/// <summary>
		/// Auto maps to the general "G" format with places as its precision.
		/// </summary>
		Auto,
		FixDecimals,
		MaxDecimals,
		Significants,
		Scientific
	}
}
