// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
using System;

namespace wyDay.Controls
{
	/// <summary>
	/// A version that is installed or up to date.
	/// </summary>
	public class SuccessArgs : EventArgs
	{
		public SuccessArgs(string version)
		{
			Version = version;
		}

		public string Version { get; private set; }
	}
}
