namespace MelriNo.Forms
{
	/// <summary>
	/// The button a message or dialog was closed with.
	/// </summary>
	public enum MessageResultEnum
	{
		/// <summary>
		/// First member, so it is the default (zero) value and an unset result reads as None.
		/// </summary>
		None,
		Ok,
		Cancel,
		Yes,
		No,
		Abort,
		Retry,
		Ignore
	}
}
