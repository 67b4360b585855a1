/*
 * Opens the application's dialogs and drives them through ShownForm. A test first queues an action
 * with ShownForm.Then and then opens a dialog; the queued action runs on the last visible form
 * once that form's message loop is running. ShowModal blocks until the action clicks a button that
 * closes the dialog, so each Then must be queued before the ShowModal it targets. Non-modal
 * dialogs are picked up right after Show through LastForm. Helpers gather all text of a form, set
 * a control's text by its Name, and capture the text of a message box that a button opens.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelriNo;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Connection.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Firmware.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Device.Hpg.Forms;
using MelriNo.Dranerel.Device.Sections.Forms;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Dranerel.Device.Service.Forms;
using MelriNo.Dranerel.Forms;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Io.Forms;
using MelriNo.Ports;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Dialogs
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DialogsTests
	{
		/// <summary>
		/// Joins the control's own text with the text of all its descendants, depth first, each
		/// followed by a newline, so a test can search a whole form for a word whichever label or
		/// box holds it.
		/// </summary>
		private static string AllText(Control control)
		{
			return control.Text + "\n" + string.Concat(control.Controls.Cast<Control>().Select(AllText));
		}

		/// <summary>
		/// ShownForm.Find returns null when no control has this Name, and the assignment then
		/// throws a NullReferenceException that fails the test.
		/// </summary>
		private static void SetText(Form form, string name, string text)
		{
			ShownForm.Find<Control>(form, c => c.Name == name).Text = text;
		}

		/// <summary>clicks a button that opens a message, closes the message and returns its text</summary>
		private static string ClickForMessage(Form form, string button)
		{
			string message = null;
			// The action is queued before the click because the message box is modal: PerformClick
			// does not return until the box closes, and only a timer tick inside the box's own
			// message loop can read the box and close it.
			ShownForm.Then(shown =>
			{
				message = AllText(shown);
				ShownForm.Click(shown, "Ok");
			});
			ShownForm.Click(form, button);
			return message;
		}

		/// <summary>
		/// Takes the last visible entry of Application.OpenForms, the dialog just shown; Last
		/// throws if no form is visible.
		/// </summary>
		private static Form LastForm()
		{
			return Application.OpenForms.Cast<Form>().Last(f => f.Visible);
		}

		[Fact]
		public void DemoWindowOpensWithItsConnectionPage()
		{
			DemoDialogClass demo = new DemoDialogClass();
			Form form = demo.Show();

			Assert.Contains("Jalnonix Device Demo", AllText(form));
			Button connect = ShownForm.Find<Button>(form, b => b.Name == "ConnectButton");
			Assert.True(connect.Visible);
			// The connect button must be at least as wide as its measured caption, so the text is
			// not clipped.
			Assert.True(connect.Width >= TextRenderer.MeasureText(connect.Text, connect.Font).Width);
			// Find matches on both name and visibility, so the firmware update button may exist
			// but must be hidden on the connection page.
			Assert.Null(ShownForm.Find<Button>(form, b => b.Name == "FirmwareUpdateButton" && b.Visible));
			demo.Close();
			Assert.False(form.Visible);
		}

		[Fact]
		public void TheFiveDeviceDialogsOpen()
		{
			DeviceClass device = new DeviceClass();
			// Login mode is set on the same PasswordManager before the password dialog is built
			// from it.
			device.PasswordManager.Mode = PasswordModeEnum.Login;
			var dialogs = new (ManagedDialogClass Dialog, string Caption)[]
			{
				(new PasswordDialogClass("Password", device, device.PasswordManager), "Password management"),
				(new InternalValuesDialogClass("InternalValues", device, new InternalValuesClass()), "Internal values"),
				(new CommandDialogClass("Command", device, new CommandDataClass()), "DRANEREL command"),
				(new I2CDialogClass("I2c", device), "I2C tunnel"),
				(new PassThroughModeDialogClass("PassThrough", device, 3), "Pass Through Mode"),
			};

			// Each dialog is closed before the next one opens, so LastForm always picks the one
			// just shown.
			foreach (var entry in dialogs)
			{
				entry.Dialog.Show();
				Form form = LastForm();
				Assert.Equal(entry.Caption, form.Text);
				entry.Dialog.Close();
				Assert.False(form.Visible);
			}
		}

		[Fact]
		public void TheOtherDialogsOpenWithoutADevice()
		{
			FormsApplicationSettings.LoadFromFile();
			DeviceClass device = new DeviceClass();
			device.FirmwareUpdateManager = new FirmwareUpdateManagerClass();
			var dialogs = new (ManagedDialogClass Dialog, string Caption)[]
			{
				(new AddressDialogClass("Address", device, 'a'), "Address"),
				(new SearchBaudrateDialogClass("Baudrate", device), "Search Baudrate"),
				(new TraceDialogClass("Trace"), "Trace"),
				(new FirmwareUpdateDialogClass("Firmware", device), "Firmware update"),
				(new SectionManagerDialogClass("Sections", device, null), "Groups"),
				(new ManualEntryDialogClass("Manual", device, false, new ManualEntryHandlerClass()), null),
				(new HpgDialogClass(), null),
			};
			foreach (var entry in dialogs)
			{
				entry.Dialog.Show();
				Form form = LastForm();
				// A null caption only checks that the window opens, because form.Text is then
				// compared with itself.
				Assert.Equal(entry.Caption ?? form.Text, form.Text);
				entry.Dialog.Close();
				Assert.False(form.Visible);
			}

			// The three modal dialogs run one after another, each with its own Then queued just
			// before it; the captions are stored inside their message loops and checked together
			// at the end.
			string[] captions = new string[3];
			ShownForm.Then(form => { captions[0] = form.Text; ShownForm.Click(form, "Cancel"); });
			new FirmwareSettingsDialogClass(FirmwareSettingsClass.GetInstance()).ShowModal();
			ShownForm.Then(form => { captions[1] = form.Text; ShownForm.Click(form, "Cancel"); });
			new PlatformSettingsDialogClass(PlatformSettingsClass.GetInstance()).ShowModal();
			ShownForm.Then(form => { captions[2] = form.Text; ShownForm.Click(form, "Cancel"); });
			uint number;
			// Only the caption counts here; the number returned by the cancelled prompt is not
			// checked.
			new PromptForMaterialnumberDialogClass(5).ShowModal(out number);
			Assert.Equal(new[] { "Firmware settings", "Platform settings", "Load factory settings" }, captions);
		}

		[Fact]
		public void PasswordDialogAsksAgainUntilTheNewPasswordIsValidAndConfirmed()
		{
			PasswordManagerClass passwords = new PasswordManagerClass();
			passwords.Mode = PasswordModeEnum.ChangePassword;
			PasswordDialogClass dialog = new PasswordDialogClass("ChangePassword", new DeviceClass(), passwords);
			string mismatch = null;
			string tooShort = null;
			bool open = false;
			// All steps run in one modal session: first the two new passwords differ, then they
			// match but the old password is too short, so the second message must name the length
			// rule and not the mismatch.
			ShownForm.Then(form =>
			{
				SetText(form, "PasswordTextBox", "old1");
				SetText(form, "NewPasswordTextBox", "new1");
				SetText(form, "ConfirmPasswordTextBox", "new2");
				mismatch = ClickForMessage(form, "Ok");
				SetText(form, "ConfirmPasswordTextBox", "new1");
				// "o1" has two characters, below the 4 up to 10 range that the message must name.
				SetText(form, "PasswordTextBox", "o1");
				tooShort = ClickForMessage(form, "Ok");
				// Neither invalid Ok may close the dialog.
				open = form.Visible;
				ShownForm.Click(form, "Cancel");
			});

			Assert.Equal(MessageResultEnum.Cancel, dialog.ShowModal());
			Assert.Contains("different", mismatch);
			Assert.Contains("4 up to 10", tooShort);
			Assert.DoesNotContain("different", tooShort);
			Assert.True(open);
			// After Cancel, no command has been prepared in the manager's command data.
			Assert.Null(passwords.CommandData.Command);
		}

		[Fact]
		public void InternalValuesDialogShowsTheReadValuesAndChecksTheWriteValues()
		{
			// Builds the bytes the values are read from: a read value count of 1, a 14-character
			// padded name, the Int16 element type, a signed byte 1 and the raw Int16 -235, then a
			// write value count of 1 with its name, the Uint8 type and a signed byte 0.
			MemoryStream stream = new MemoryStream();
			BufferWriterClass writer = new BufferWriterClass(stream);
			writer.WriteByte(1);
			writer.WriteData(Encoding.ASCII.GetBytes("Temperature   "), 0, 14);
			writer.WriteByte((byte)DialogElementEnum.Int16);
			writer.WriteSByte(1);
			writer.WriteInt16(-235);
			writer.WriteByte(1);
			writer.WriteData(Encoding.ASCII.GetBytes("Offset        "), 0, 14);
			writer.WriteByte((byte)DialogElementEnum.Uint8);
			writer.WriteSByte(0);
			// Rewinds the stream so the reader starts at the first byte written.
			stream.Position = 0;
			BufferReaderClass reader = new BufferReaderClass(stream);
			InternalValuesClass values = new InternalValuesClass();
			// The read calls must follow the order in which the bytes were written.
			values.ReadReadValuesCountFromBuffer(reader);
			values.AddReadValuesListElementFromBuffer(reader);
			values.ReadReadValuesFromBuffer(reader);
			values.ReadWriteValuesCountFromBuffer(reader);
			values.AddWriteValuesListElementFromBuffer(reader);

			InternalValuesDialogClass dialog = new InternalValuesDialogClass("Values", new DeviceClass(), values);
			dialog.Show();
			Form form = LastForm();
			string shown = AllText(form);
			// 300 lies above 255, the largest value of the Uint8 write field, so Transmit must
			// refuse it with a message naming Offset, and the stored write value stays 0.
			SetText(form, "WriteValue0", "300");
			string message = ClickForMessage(form, "Transmit");
			dialog.Close();

			Assert.Contains("Temperature", shown);
			// The test expects the raw -235 to appear as -23.5 and builds that expected text with
			// Format rather than a literal.
			Assert.Contains((-23.5).Format(), shown);
			Assert.Contains("Offset", message);
			Assert.Equal(0.0, values.WriteValuesList[0].Value);
		}

		[Fact]
		public void CrcDialogVerifiesTheStoredCrcOfARange()
		{
			// Thirty-two bytes of i*13, wrapping at 256, loaded at address 0x1000, so the image
			// covers 0x1000 to 0x101F.
			byte[] bytes = Enumerable.Range(0, 32).Select(i => (byte)(i * 13)).ToArray();
			BinaryDataClass image = new BinaryDataClass();
			image.FromBase64(Convert.ToBase64String(bytes), 0x1000);
			ushort crc = image.CalcCrc(0x1000, 0x100F);
			// The CRC of 0x1000 to 0x100F is copied in the machine's byte order to offset 0x10,
			// which is address 0x1010, and the image is then reloaded so it holds that stored CRC.
			BitConverter.GetBytes(crc).CopyTo(bytes, 0x10);
			image.FromBase64(Convert.ToBase64String(bytes), 0x1000);
			string match = null;
			string mismatch = null;
			string shownCrc = null;
			ShownForm.Then(form =>
			{
				// Addresses are typed as hex without a prefix; the range 0x1000 to 0x100F gives
				// the stored CRC, and starting at 0x1001 changes the computed CRC, so the second
				// verify must report a mismatch.
				SetText(form, "AddressTextBox", "1010");
				SetText(form, "StartAddressTextBox", "1000");
				SetText(form, "EndAddressTextBox", "100F");
				match = ClickForMessage(form, "Verify CRC");
				shownCrc = ShownForm.Find<TextBox>(form, t => t.Name == "CrcTextBox").Text;
				SetText(form, "StartAddressTextBox", "1001");
				mismatch = ClickForMessage(form, "Verify CRC");
				ShownForm.Click(form, "Cancel");
			});

			new CrcDialogClass(image).ShowModal();
			// After the verify, CrcTextBox must hold the CRC as four upper-case hex digits.
			Assert.Equal(crc.ToString("X4"), shownCrc);
			Assert.DoesNotContain("The stored CRC does not match", match);
			Assert.Contains("The stored CRC does not match", mismatch);
		}

		[Fact]
		public void SetDeviceAddressDialogTakesOnlyAValidAddress()
		{
			DeviceClass device = new DeviceClass();
			string error = null;
			char afterError = ' ';
			ShownForm.Then(form =>
			{
				// "ab" has two characters and is refused with a message while the device address
				// stays unchanged; "b" is then accepted, and Ok closes the dialog with Ok.
				SetText(form, "BusAddressTextBox", "ab");
				error = ClickForMessage(form, "Ok");
				afterError = device.Address;
				SetText(form, "BusAddressTextBox", "b");
				ShownForm.Click(form, "Ok");
			});
			MessageResultEnum result = new SetDeviceAddressDialogClass("Address", device).ShowModal();

			Assert.NotNull(error);
			Assert.NotEqual('b', afterError);
			Assert.Equal(MessageResultEnum.Ok, result);
			Assert.Equal('b', device.Address);
		}

		/// <summary>
		/// The baudrate box always gets 19200, but with the HART modem box checked the settings
		/// must end at 1200 baud with odd parity and the SerialHart kind, so the HART choice
		/// overrides the typed baudrate.
		/// </summary>
		[Theory]
		[InlineData(false, 19200, Parity.None)]
		[InlineData(true, 1200, Parity.Odd)]
		public void ConnectionSettingsDialogAppliesItsValuesOnOk(bool hart, int baudrate, Parity parity)
		{
			PortSettingsClass settings = new PortSettingsClass();
			ShownForm.Then(form =>
			{
				SetText(form, "PortName", "COM7");
				SetText(form, "Baudrate", "19200");
				ShownForm.Find<CheckBox>(form, c => c.Name == "HartModemConnectionCheckBox").Checked = hart;
				SetText(form, "PreambleByteCountTextBox", "5");
				ShownForm.Click(form, "Ok");
			});

			new ConnectionSettingsDialog(SettingsOptionsEnum.Port | SettingsOptionsEnum.Baudrate | SettingsOptionsEnum.HartModem,
				settings).ShowModal();
			Assert.Equal("COM7", settings.PortName);
			Assert.Equal(baudrate, settings.BaudRate);
			Assert.Equal(parity, settings.Parity);
			Assert.Equal(hart ? PortSettingsClass.KindEnum.SerialHart : PortSettingsClass.KindEnum.Serial, settings.Kind);
		}

		[Fact]
		public void ConnectionSettingsDialogKeepsTheSettingsOnCancel()
		{
			PortSettingsClass settings = new PortSettingsClass();
			settings.PortName = "COM1";
			ShownForm.Then(form =>
			{
				SetText(form, "PortName", "COM7");
				SetText(form, "Baudrate", "19200");
				ShownForm.Click(form, "Cancel");
			});

			Assert.Equal(MessageResultEnum.Cancel,
				new ConnectionSettingsDialog(SettingsOptionsEnum.Port | SettingsOptionsEnum.Baudrate, settings).ShowModal());
			Assert.Equal("COM1", settings.PortName);
		}
	}
}
