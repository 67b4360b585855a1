// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
using System;

namespace wyDay.Controls
{
	/// <summary>
	/// Lets a handler cancel the step about to begin.
	/// </summary>
	public class BeforeArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}
}
