namespace MelriNo.Ports.Ipc
{
	/// <summary>
	/// Handles the registration or removal of an application at a pipe.
	/// </summary>
	public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);
}
