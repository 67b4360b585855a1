/*
 * Carries the pipe and application names that RemoteClass reports when a participant registers on
 * a pipe or unregisters from it.
 */
using System;
namespace MelriNo.Ports.Ipc
{

	public class ConnectionEventArgs : EventArgs
	{
		private string pipeName;
		private string applicationName;

		public ConnectionEventArgs(string pipeName, string applicationName)
		{
			this.pipeName = pipeName;
			this.applicationName = applicationName;
		}

		public string PipeName
		{
			get { return this.pipeName; }
		}

		public string ApplicationName
		{
			get { return this.applicationName; }
		}
	}

}
