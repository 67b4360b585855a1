namespace MelriNo.Forms
{
	/// <summary>
	/// The buttons a message offers in its footer.
	/// </summary>
	public enum MessageButtonsEnum
	{
		Ok,
		OkCancel,
		YesNo,
		YesNoCancel,
		/// <summary>
		/// OK and Standard are aliases of Ok, so they give the same single OK button.
		/// </summary>
		OK = Ok,
		Standard = Ok
	}
}
