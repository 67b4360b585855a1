/*
 * Tests the DialogManager registry of named dialogs: a shown ManagedDialogClass can be fetched,
 * queried and shown again by its name. CloseByNamePath closes the dialogs under a name prefix and
 * returns false when one of them refuses to close.
 */
using MelriNo.Forms;
using Xunit;

namespace ZbeP1Win.Tests.Forms
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DialogManagerTests
	{
		/// <summary>
		/// Cancels its own closing while Kept is true; the test clears Kept before its last Close
		/// so the window closes.
		/// </summary>
		private class KeptDialog : ManagedDialogClass
		{
			public KeptDialog(string name)
				: base(name)
			{
				BaseDialog.Closing += (sender, e) => e.Cancel = Kept;
			}

			public bool Kept = true;
		}

		[Fact]
		public void NamedDialogIsFoundAgainAndForgottenWhenClosed()
		{
			ManagedDialogClass dialog = new ManagedDialogClass("Device01.Trace");
			dialog.Show();

			Assert.Same(dialog, DialogManager.Get("Device01.Trace"));
			Assert.True(DialogManager.IsOpen("Device01.Trace"));
			Assert.True(DialogManager.Show("Device01.Trace"));
			Assert.True(DialogManager.CloseByNamePath("Device01."));
			Assert.Null(DialogManager.Get("Device01.Trace"));
			Assert.False(DialogManager.Show("Device01.Trace"));
		}

		[Fact]
		public void CloseByNamePathFailsWhenADialogStaysOpen()
		{
			ManagedDialogClass other = new ManagedDialogClass("Device02.Sections");
			KeptDialog kept = new KeptDialog("Device02.Trace");
			other.Show();
			kept.Show();

			Assert.False(DialogManager.CloseByNamePath("Device02."));
			Assert.Null(DialogManager.Get("Device02.Sections"));
			Assert.True(DialogManager.IsOpen("Device02.Trace"));
			kept.Kept = false;
			kept.Close();
		}
	}
}
