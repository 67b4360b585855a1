namespace MelriNo.Collections
{
	/// <summary>
	/// Control characters that frame a message (start and end of text)
	/// </summary>
	public enum StandardCharEnum
	{
		/// <summary>
		/// ASCII control codes STX and ETX.
		/// </summary>
		Stx = 0x02,
		Etx = 0x03
	}
}
