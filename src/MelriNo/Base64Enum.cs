namespace MelriNo
{
	/// <summary>
	/// Base64 variants, named by the two characters used for the values 62 and 63
	/// </summary>
	public enum Base64Enum
	{
		/// <summary>
		/// None is the zero default and names no character pair.
		/// </summary>
		None,
		MinusUnderscore,
		UnderscoreMinus,
		UnderscoreColon,
		PlusMinus,
		ExclamationMarkMinus,
		DotUnderscore,
		DotMinus
	}
}
