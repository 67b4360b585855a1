// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
using System;

namespace wyDay.Controls
{
	/// <summary>
	/// Why a step of the update failed.
	/// </summary>
	public class FailArgs : EventArgs
	{
		public FailArgs(string errorTitle, string errorMessage)
		{
			ErrorTitle = errorTitle;
			ErrorMessage = errorMessage;
		}

		public string ErrorTitle { get; private set; }

		public string ErrorMessage { get; private set; }
	}
}
