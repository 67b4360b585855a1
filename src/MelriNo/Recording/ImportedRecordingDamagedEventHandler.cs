namespace MelriNo.Recording
{
	/// <summary>
	/// Asks whether a damaged recording is to be kept; true keeps it.
	/// </summary>
	public delegate bool ImportedRecordingDamagedEventHandler(object sender, string errorMessage);
}
