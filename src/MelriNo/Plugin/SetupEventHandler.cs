namespace MelriNo.Plugin
{
	/// <summary>
	/// Handles the installation or removal of a plug-in.
	/// </summary>
	public delegate void SetupEventHandler(object sender, SetupEventArgs e);
}
