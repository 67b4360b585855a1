using System.ComponentModel;

namespace MelriNo.Forms
{
	/// <summary>
	/// Lets a handler of <see cref="DialogClass.Closing"/> keep the dialog open.
	/// </summary>
	public class DialogCancelEventArgs : CancelEventArgs
	{
	}
}
