// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
namespace wyDay.Controls
{
	/// <summary>
	/// What the updater does by itself after the program has loaded.
	/// </summary>
	public enum UpdateType
	{
		Automatic,
		CheckAndDownload,
		OnlyCheck,
		DoNothing
	}
}
