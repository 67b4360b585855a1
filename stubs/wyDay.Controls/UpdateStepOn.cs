// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
namespace wyDay.Controls
{
	/// <summary>
	/// The step the updater stands on.
	/// </summary>
	public enum UpdateStepOn
	{
		Nothing,
		Checking,
		UpdateAvailable,
		DownloadingUpdate,
		UpdateDownloaded,
		ExtractingUpdate,
		UpdateReadyToInstall
	}
}
