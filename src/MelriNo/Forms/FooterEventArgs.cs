using System;

namespace MelriNo.Forms
{
	/// <summary>
	/// The footer button that was clicked, and whether the dialog closes afterwards.
	/// </summary>
	public class FooterEventArgs : EventArgs
	{
		public FooterEventArgs(FooterButtonEnum button, bool closeDialog)
		{
			Button = button;
			CloseDialog = closeDialog;
		}

		public FooterButtonEnum Button { get; private set; }

		/// <summary>
		/// Settable so a ButtonClick handler can keep the dialog open or make it close.
		/// </summary>
		public bool CloseDialog { get; set; }
	}
}
