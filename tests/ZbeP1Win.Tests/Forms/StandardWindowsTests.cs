/*
 * Tests the StandardWindows message box and prompt, and UpDownDialogClass. Each modal window is
 * driven by an action queued with ShownForm.Then before the blocking call. That action copies the
 * controls it needs into locals and clicks a button, and the asserts run once the call returns.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo;
using Xunit;

namespace ZbeP1Win.Tests.Forms
{
	[Collection("Forms")]
	[ClosesWindows]
	public class StandardWindowsTests
	{
		[Fact]
		public void MessageShowsItsTextAndIconAndReturnsOk()
		{
			Label label = null;
			PictureBox icon = null;
			ShownForm.Then(form =>
			{
				label = ShownForm.Find<Label>(form, l => l.Text.Contains("Parameters transmitted"));
				// The icon is looked for only inside the single top-docked control, and it must
				// match the info_32 resource pixel for pixel.
				icon = ShownForm.Find<PictureBox>(form.Controls.Cast<Control>().Single(c => c.Dock == DockStyle.Top), p => true);
				ShownForm.Click(form, "Ok");
			});

			Assert.Equal(MessageResultEnum.Ok, StandardWindows.ShowMessage(MessageIconEnum.Information, "Note", "Parameters transmitted"));
			Assert.NotNull(label);
			Bitmap expected = Icons.info_32;
			Bitmap shown = (Bitmap)icon.Image;
			Assert.Equal(expected.Size, shown.Size);
			for (int x = 0; x < expected.Width; x++)
			{
				for (int y = 0; y < expected.Height; y++)
				{
					Assert.Equal(expected.GetPixel(x, y), shown.GetPixel(x, y));
				}
			}
		}

		[Fact]
		public void MessageShowsItsWholeTextWithoutAScrollBar()
		{
			bool whole = false;
			bool scrolls = true;
			ShownForm.Then(form =>
			{
				Label label = ShownForm.Find<Label>(form, l => l.Text.StartsWith("The firmware update"));
				whole = label.Right <= label.Parent.ClientSize.Width && label.Bottom <= label.Parent.ClientSize.Height;
				// The label must fit in its parent's client area, and the container around that
				// parent must show no vertical scroll bar.
				scrolls = ((ScrollableControl)label.Parent.Parent).VerticalScroll.Visible;
				ShownForm.Click(form, "Ok");
			});

			StandardWindows.ShowMessage(MessageIconEnum.InformationOk, "Note", "The firmware update has been transmitted successfully.");
			Assert.True(whole);
			Assert.False(scrolls);
		}

		[Theory]
		[InlineData("Ok", "42")]
		[InlineData("Cancel", "")]
		public void PromptReturnsTheInputOnlyOnOk(string button, string expected)
		{
			// Both cases type 42; only Ok returns it, and Cancel returns an empty string rather
			// than the default "1".
			ShownForm.Then(form =>
			{
				ShownForm.Find<TextBox>(form, t => t.Name == "Input").Text = "42";
				ShownForm.Click(form, button);
			});

			Assert.Equal(expected, StandardWindows.Prompt("Address", "New address:", "1"));
		}

		[Fact]
		public void ResultMessageShowsTheError()
		{
			Label label = null;
			ShownForm.Then(form =>
			{
				label = ShownForm.Find<Label>(form, l => l.Text.Contains("No answer from the device"));
				ShownForm.Click(form, "Ok");
			});

			StandardWindows.ShowResultMessage(new ResultClass("No answer from the device"));
			Assert.NotNull(label);
		}

		[Fact]
		public void UpDownDialogOpens()
		{
			UpDownDialogClass dialog = new UpDownDialogClass("UpDownDialog1", "Output 1", 5, 0, 10);
			dialog.Show();

			Assert.True(DialogManager.IsOpen("UpDownDialog1"));
			dialog.Close();
			Assert.False(DialogManager.IsOpen("UpDownDialog1"));
		}

		[Fact]
		public void UpDownDialogTakesAValueOrStepOutsideItsRange()
		{
			// The asserts check a range of 3 to 10: typing 34 is clamped to 10, a step of 5000
			// still lets 7 be typed, and a step of -5 sets Increment to 0.
			UpDownDialogClass dialog = new UpDownDialogClass("UpDownDialog2", "Output 1", 5, 3, 10);
			dialog.Show();
			Form form = Application.OpenForms.Cast<Form>().Last(f => f.Visible);
			ComboBox step = ShownForm.Find<ComboBox>(form, c => c.Name == "IncrementComboListBox");
			NumericUpDown box = ShownForm.Find<NumericUpDown>(form, n => n.Name == "NumericUpDownBox");

			step.Text = "5";
			box.Text = "4";
			Assert.InRange(box.Value, 3, 10);
			box.Text = "34";
			Assert.Equal(10, box.Value);
			step.Text = "5000";
			box.Text = "7";
			Assert.Equal(7, box.Value);
			step.Text = "-5";
			Assert.Equal(0, box.Increment);
			dialog.Close();
		}
	}
}
