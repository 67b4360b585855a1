/*
 * Runs the firmware settings dialog modally with scripted answers. Each ShownForm.Then handler is
 * registered before the window it acts on opens, because every dialog blocks until it is closed.
 * The platform settings are edited and saved into a temporary current folder, then checked by
 * reopening them. A final Cancel leaves the firmware settings unchanged, and the saved platform
 * file is loaded and compared.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Firmware.Forms;
using MelriNo.Io;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Library
{
	[Collection("Forms")]
	[ClosesWindows]
	public class FirmwareSettingsDialogTests
	{
		private static void SetText(Form form, string name, string text)
		{
			ShownForm.Find<Control>(form, c => c.Name == name).Text = text;
		}

		/// <summary>presses "Edit platform settings" and picks the offered folder (the current one)</summary>
		private static void EditPlatform(Form form, Action<Form> edit)
		{
			ShownForm.Then(folderBrowser =>
			{
				ShownForm.Then(edit);
				ShownForm.Click(folderBrowser, "OK");
			});
			ShownForm.Find<Button>(form, b => b.Name == "EditPlatformSettingsButton").PerformClick();
		}

		[Fact]
		public void PlatformSettingsAreEditedSavedAndLoadedAgainInTheChosenFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "zbeplatform-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string current = Environment.CurrentDirectory;
			// The folder browser offers the current folder, so changing it decides where
			// Platform-7.xml is written; the finally block restores it.
			Environment.CurrentDirectory = folder;
			string shownProcedureId = null;
			try
			{
				FirmwareSettingsClass settings = FirmwareSettingsClass.GetInstance();
				string title = settings.MessageTitle;
				ShownForm.Then(form =>
				{
					SetText(form, "PlatformIdTextBox", "7");
					EditPlatform(form, platform =>
					{
						SetText(platform, "PlatformIdTextBox", "7");
						SetText(platform, "ProcedureIdTextBox", "3");
						SetText(platform, "PacketSizeTextBox", "128");
						// The values are typed in hex and are read back below as 0x8000 and 0x400.
						SetText(platform, "HexFileStartAddressTextBox1", "0x8000");
						SetText(platform, "HexFileSizeTextBox1", "0x400");
						ShownForm.Click(platform, "Ok");
					});
					// Reopens the platform window to capture the procedure id it shows, then
					// cancels.
					EditPlatform(form, platform =>
					{
						shownProcedureId = ShownForm.Find<TextBox>(platform, t => t.Name == "ProcedureIdTextBox").Text;
						ShownForm.Click(platform, "Cancel");
					});
					SetText(form, "VersionTextBox", "x");
					SetText(form, "MessageTitleTextBox", title + " changed");
					// Ok with the version "x" is expected to raise a message. This handler
					// confirms it, and Cancel then closes the dialog.
					ShownForm.Then(message => ShownForm.Click(message, "Ok"));
					ShownForm.Click(form, "Ok");
					ShownForm.Click(form, "Cancel");
				});
				new FirmwareSettingsDialogClass(settings).ShowModal();
				// Cancel must keep the changed message title out of the settings.
				Assert.Equal(title, settings.MessageTitle);

				PlatformSettingsClass loaded = PlatformSettingsClass.GetInstance();
				loaded.Clear();
				Assert.True(loaded.LoadFromFile(new PathClass(Path.Combine(folder, "Platform-7.xml"))));
				Assert.Equal(7, loaded.PlatformId);
				Assert.Equal(3, loaded.ProcedureId);
				Assert.Equal(128, loaded.PacketSize);
				Assert.Equal(0x8000u, loaded.GetStartAddress(0));
				Assert.Equal(0x400, loaded.GetSize(0));
				Assert.Equal("3", shownProcedureId);
			}
			finally
			{
				Environment.CurrentDirectory = current;
				Directory.Delete(folder, true);
			}
		}
	}
}
