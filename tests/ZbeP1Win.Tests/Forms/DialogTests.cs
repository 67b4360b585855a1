/*
 * Tests DialogClass, a form made of a header, a page box and a footer of standard buttons. The
 * tests check how footer clicks are reported through ButtonClick, when a click closes the dialog,
 * and what ShowModal returns. CreateDialog gives each test a page with one label and one text box.
 * Each test queues its clicks with ShownForm.Then before ShowModal, which blocks until the dialog
 * closes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MelriNo.Forms;
using Xunit;

namespace ZbeP1Win.Tests.Forms
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DialogTests
	{
		/// <summary>
		/// The page is filled before it is added and is passed in by the caller, so a test can keep
		/// it and check its panel later.
		/// </summary>
		private static DialogClass CreateDialog(PageClass page)
		{
			DialogClass dialog = new DialogClass();
			dialog.Header.Caption = "Settings";
			page.InsertLabel("", "Value");
			page.InsertTextBox("Value", "1", 10);
			dialog.PageBox.Add(page);
			return dialog;
		}

		[Fact]
		public void FooterButtonRaisesButtonClickAndClosesWithItsResult()
		{
			PageClass page = new PageClass("Main", "Main", 2);
			DialogClass dialog = CreateDialog(page);
			dialog.Footer.InsertMessageButtons(MessageButtonsEnum.YesNoCancel);
			List<FooterButtonEnum> clicks = new List<FooterButtonEnum>();
			dialog.Footer.ButtonClick += (sender, e) => clicks.Add(e.Button);
			bool pageShown = false;
			ShownForm.Then(form =>
			{
				pageShown = page.Panel.Visible && form.Controls.Contains(dialog.PageBox.Panel);
				ShownForm.Click(form, "No");
			});

			Assert.Equal(MessageResultEnum.No, dialog.ShowModal());
			Assert.True(pageShown);
			Assert.Equal(FooterButtonEnum.No, Assert.Single(clicks));
		}

		[Fact]
		public void ActionButtonsAndVetoedClosingButtonsKeepTheDialogOpen()
		{
			DialogClass dialog = CreateDialog(new PageClass("Main", "Main", 2));
			dialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
			dialog.Footer.InsertStandardButton(FooterButtonEnum.OkCancel);
			int okClicks = 0;
			dialog.Footer.ButtonClick += (sender, e) =>
			{
				// Only the first Ok sets CloseDialog to false, so the second Ok closes the dialog
				// with Ok and okClicks ends at 2; Transmit never closes the dialog.
				if (e.Button == FooterButtonEnum.Ok && ++okClicks == 1)
				{
					e.CloseDialog = false;
				}
			};
			List<bool> openAfter = new List<bool>();
			ShownForm.Then(form =>
			{
				ShownForm.Click(form, "Transmit");
				openAfter.Add(form.Visible);
				ShownForm.Click(form, "Ok");
				openAfter.Add(form.Visible);
				ShownForm.Click(form, "Ok");
			});

			Assert.Equal(MessageResultEnum.Ok, dialog.ShowModal());
			Assert.Equal(new[] { true, true }, openAfter);
			Assert.Equal(2, okClicks);
		}

		[Fact]
		public void ClosingIsRefusedWhileLockedOrCancelledAndOtherwiseGivesCancel()
		{
			DialogClass dialog = CreateDialog(new PageClass("Main", "Main", 2));
			dialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
			bool cancel = true;
			int closed = 0;
			dialog.Closing += (sender, e) => e.Cancel = cancel;
			dialog.Closed += (sender, e) => closed++;
			List<bool> openAfter = new List<bool>();
			ShownForm.Then(form =>
			{
				// Close is refused while the dialog is locked, Ok is refused while Closing
				// cancels, and only the final Close succeeds. Closed therefore fires once, and
				// ShowModal returns Cancel, the result of a Close without a button.
				dialog.Lock();
				dialog.Close();
				openAfter.Add(form.Visible);
				dialog.Unlock();
				ShownForm.Click(form, "Ok");
				openAfter.Add(form.Visible);
				cancel = false;
				dialog.Close();
			});

			Assert.Equal(MessageResultEnum.Cancel, dialog.ShowModal());
			Assert.Equal(new[] { true, true }, openAfter);
			Assert.Equal(1, closed);
		}
	}
}
