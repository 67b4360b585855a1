namespace MelriNo.Forms
{
	/// <summary>
	/// The icon a message shows in its header.
	/// </summary>
	public enum MessageIconEnum
	{
		None,
		Error,
		Warning,
		Info,
		Question,
		Edit,
		/// <summary>
		/// These aliases share the value of Info or Error, so they give the same icon and compare
		/// equal to it.
		/// </summary>
		Information = Info,
		InformationMessage = Info,
		InformationOk = Info,
		Hint = Info,
		Stop = Error
	}
}
