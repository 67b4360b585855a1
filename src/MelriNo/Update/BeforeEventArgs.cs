using System.ComponentModel;

namespace MelriNo.Update
{
	/// <summary>
	/// Event data before an update step, which may be cancelled.
	/// </summary>
	public class BeforeEventArgs : CancelEventArgs
	{
		/// <summary>
		/// cancel is only the starting value. The raiser reads Cancel back after the handlers have
		/// run.
		/// </summary>
		public BeforeEventArgs(bool cancel)
			: base(cancel)
		{
		}
	}
}
