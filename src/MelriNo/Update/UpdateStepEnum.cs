namespace MelriNo.Update
{
	/// <summary>
	/// Steps of a software update.
	/// </summary>
	public enum UpdateStepEnum
	{
		/// <summary>
		/// Nothing is the default value, so an unset step reads as no update activity.
		/// </summary>
		Nothing,
		Checking,
		UpdateAvailable,
		DownloadingUpdate,
		UpdateDownloaded,
		ExtractingUpdate,
		UpdateReadyToInstall,
		FinishUpdate
	}
}
