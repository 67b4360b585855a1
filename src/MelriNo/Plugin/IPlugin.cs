namespace MelriNo.Plugin
{
	/// <summary>
	/// Interface every plug-in implements; the plug-in manager shows its names.
	/// </summary>
	public interface IPlugin
	{
		/// <summary>
		/// Longer text to accompany the short DisplayName.
		/// </summary>
		string Description { get; }

		string DisplayName { get; }
	}
}
