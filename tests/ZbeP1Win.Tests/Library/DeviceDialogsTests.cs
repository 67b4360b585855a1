/*
 * Drives device dialogs against a DeviceStandIn, which the tests reach on a serial port through
 * its PortName and which answers the dialogs' commands. Shown, Item and Run pump the message loop
 * through MainFormDriver until a condition holds, so each step finishes before the next one
 * starts. Run presses a footer button, closes any modal message shown meanwhile, and waits until
 * the dialog's progress header is no longer active. Each test connects a DeviceClass through
 * Connect, works the dialog, checks the outcome with a separate job or a reloaded list, and
 * disconnects before the DeviceStandIn is disposed.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelriNo;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg.Forms;
using MelriNo.Dranerel.Device.Service.Forms;
using MelriNo.Dranerel.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Io.Forms;
using MelriNo.Ports;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Library
{
	/// <summary>
	/// The library's device dialogs that nothing in the repository opens, against the stand-in.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class DeviceDialogsTests
	{
		private static Form Shown(string caption)
		{
			Form shown = null;
			// Waits until a visible form with exactly this caption exists and returns it.
			MainFormDriver.Pump(() => (shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption)) != null);
			return shown;
		}

		private static T Named<T>(Form form, string name) where T : Control
		{
			return MainFormDriver.Find<T>(form, name);
		}

		/// <summary>a device on the stand-in's line, connected as a caller of the dialogs connects it</summary>
		private static DeviceClass Connect(DeviceStandIn standIn)
		{
			// Opens the port at 38400 baud, 8 data bits, no parity and one stop bit, and starts
			// its launcher before the device gets its BpConnectionClass; Disconnect stops the
			// launcher before it closes the port.
			SerialPortClass port = PortManager.CreatePort<ComPortClass>();
			port.Open(new PortSettingsClass { PortName = standIn.PortName, BaudRate = 38400, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One });
			port.Launcher.Start();
			DeviceClass device = new DeviceClass();
			device.Connection = new BpConnectionClass(port);
			return device;
		}

		private static void Disconnect(DeviceClass device)
		{
			device.Connection.Port.Launcher.Stop();
			device.Connection.Port.Close();
		}

		internal static void Press(Form form, FooterButtonEnum button)
		{
			// Footer buttons are found by the FooterButtonEnum in their Tag, not by their caption.
			ShownForm.Find<Button>(form, b => b.Tag is FooterButtonEnum && (FooterButtonEnum)b.Tag == button).PerformClick();
		}

		/// <summary>the progress of the device jobs the dialog starts</summary>
		internal static MessageHeaderClass Progress(ManagedDialogClass dialog)
		{
			// BaseDialog is a non-public instance property of ManagedDialogClass and is read by
			// reflection; the MessageHeader of that dialog shows whether a device job is active.
			return ((DialogClass)typeof(ManagedDialogClass).GetProperty("BaseDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).MessageHeader;
		}

		/// <summary>
		/// Presses a footer button and waits until the device job it starts has finished; returns the caption of a
		/// message the dialog showed meanwhile (closed here), or null.
		/// </summary>
		private static string Run(ManagedDialogClass dialog, Form form, FooterButtonEnum button)
		{
			MessageHeaderClass progress = Progress(dialog);
			string message = null;
			// Every 50 ms the watcher closes any visible modal form and keeps the caption of the
			// last one it saw, so a message cannot block the job; it is started through ShownForm,
			// so CloseAll disposes it also when the test fails.
			Timer watch = new Timer { Interval = 50 };
			watch.Tick += delegate
			{
				Form shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
				if (shown != null)
				{
					message = shown.Text;
					shown.Close();
				}
			};
			ShownForm.Start(watch);
			Press(form, button);
			MainFormDriver.Pump(() => !progress.Active);
			watch.Stop();
			return message;
		}

		/// <summary>
		/// Selects a menu entry (as a user does: another one first if it is selected) and returns its value once received.
		/// </summary>
		private static string Item(Form form, ListBox menu, int index)
		{
			TextBox edit = Named<TextBox>(form, "Edit");
			// Setting the index that is already selected would raise no change, so another entry
			// is selected first; the edit box is cleared so the pump waits for the newly received
			// value.
			if (menu.SelectedIndex == index)
			{
				Item(form, menu, index + 1);
			}
			edit.Text = "";
			menu.SelectedIndex = index;
			MainFormDriver.Pump(() => edit.Text != "");
			return edit.Text;
		}

		[Fact]
		public void HpgToolConnectsShowsTheStateAndEditsTheMenu()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("hpg --passthrough"))
			{
				FormsApplicationSettings.LoadFromFile();
				// The DeviceStandIn's port is written as entry P01 of UsedPorts before the HPG
				// dialog opens.
				ApplicationSettings.Ini.SelectSection("UsedPorts");
				ApplicationSettings.Ini.WriteString("P01Kind", "Serial");
				ApplicationSettings.Ini.WriteString("P01PortName", standIn.PortName);
				new HpgDialogClass().Show();
				Form form = Shown("HPG device");
				Named<Button>(form, "ConnectButton").PerformClick();
				TextBox state = Named<TextBox>(form, "HpgState");
				MainFormDriver.Pump(() => state.Text != "");
				ListBox menu = Named<ListBox>(form, "Menu");
				Assert.Equal(new[] { "Switch point 1", "Reset point 1", "Switch point 2", "Reset point 2" }, menu.Items.Cast<object>().Select(e => e.ToString()));
				Assert.False(Named<Button>(form, "OkButton").Enabled); // no entry selected yet
				Assert.Equal("225.0", Item(form, menu, 0));

				Named<TextBox>(form, "Edit").Text = "150.0";
				string response = null;
				// Ok on the edited entry opens a message, which is checked for "nEw" and closed;
				// the pump then waits both for that and for a new item object at index 0, which
				// shows that the menu was rebuilt.
				MainFormDriver.Then(f => f != form, message =>
				{
					response = MainFormDriver.Shows(message, "nEw") ? "nEw" : "other";
					ShownForm.Click(message, "Ok");
				});
				object entry = menu.Items[0];
				Named<Button>(form, "OkButton").PerformClick();
				MainFormDriver.Pump(() => response != null && menu.Items[0] != entry);
				Assert.Equal("nEw", response);
				Assert.Equal("150.0", Item(form, menu, 0)); // the menu has been reloaded and the entry received again

				// Menu selection 1 switches to a menu that holds the zero point calibration entry.
				Named<ComboBox>(form, "MenuSelect").SelectedIndex = 1;
				Assert.Contains("Zero point calibration", menu.Items.Cast<object>().Select(e => e.ToString()));
				state.Text = "";
				Named<Button>(form, "StateButton").PerformClick();
				MainFormDriver.Pump(() => state.Text != "");
				Assert.NotEqual("", state.Text);
				Named<Button>(form, "DisconnectButton").PerformClick();
				Assert.True(Named<Button>(form, "ConnectButton").Enabled);
				form.Close();
			}
		}

		[Fact]
		public void ManualEntryKeepsACommandListInXmlAndTransmitsItsCommandsAndSequences()
		{
			// A new unique name in the temp folder; the file is deleted after the DeviceStandIn is
			// disposed.
			string file = Path.Combine(Path.GetTempPath(), "commands-" + Guid.NewGuid().ToString("N") + ".xml");
			using (DeviceStandIn standIn = new DeviceStandIn("dranerel"))
			{
				DeviceClass device = Connect(standIn);
				FormsApplicationSettings.LoadFromFile();
				ApplicationSettings.Ini.SelectSection("ManualData");
				// Count 0 is stored before the dialog opens, and the later checks expect the list
				// to hold only the entries added here.
				ApplicationSettings.Ini.WriteInt32("Count", 0);
				ManualEntryDialogClass dialog = new ManualEntryDialogClass("ManualEntry", device, false, new ManualEntryHandlerClass());
				dialog.Show();
				Form form = Shown("Manual entry");
				ListView commands = Named<ListView>(form, "CommandListBox");
				TextBox number = Named<TextBox>(form, "NumberTextBox");
				TextBox data = Named<TextBox>(form, "DataTextBox");
				// Each command is added with its number and data plus a description typed into the
				// Macro description dialog that the add button opens; the description lands in
				// subitem 4.
				foreach (string[] command in new[] { new[] { "13", "03", "section 3" }, new[] { "0", "", "id" } })
				{
					number.Text = command[0];
					data.Text = command[1];
					MainFormDriver.Then(f => f.Text == "Macro description", description =>
					{
						Named<TextBox>(description, "DescriptionTextBox").Text = command[2];
						Press(description, FooterButtonEnum.Ok);
					});
					Named<Button>(form, "AddListElementButton").PerformClick();
				}
				Assert.Equal(new[] { "section 3", "id" }, commands.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text));
				// The just-added "id" is removed, so only "section 3" is saved.
				Named<Button>(form, "DeleteListElementButton").PerformClick(); // the added one is selected
				ShownForm.Then(save => MainFormDriver.ChooseFile(save, file, "Save"));
				Named<Button>(form, "SaveButton").PerformClick();
				commands.Items[0].Selected = true;
				// The list is emptied after the save, so the load must restore "section 3" from
				// the file alone.
				Named<Button>(form, "DeleteListElementButton").PerformClick();
				Assert.Empty(commands.Items);
				ShownForm.Then(open => MainFormDriver.ChooseFile(open, file, "Open"));
				Named<Button>(form, "LoadButton").PerformClick();
				Assert.Equal("section 3", commands.Items.Cast<ListViewItem>().Single().SubItems[4].Text);
				// a file that is no command list is refused with a message
				string refused = null;
				File.WriteAllText(file + ".txt", "no command list");
				ShownForm.Then(open =>
				{
					// The open dialog is itself modal, so the watcher for the refusal message is
					// queued from inside it and skips the open dialog.
					MainFormDriver.Then(f => f.Modal && f != open, message =>
					{
						refused = message.Text;
						message.Close();
					});
					MainFormDriver.ChooseFile(open, file + ".txt", "Open");
				});
				Named<Button>(form, "LoadButton").PerformClick();
				File.Delete(file + ".txt");
				Assert.NotNull(refused);

				TextBox answer = Named<TextBox>(form, "AnswerTextBox");
				commands.Items[0].Selected = true; // fills in the command
				// Run returns null when no message appeared; the answer is shown as hex bytes.
				Assert.Null(Run(dialog, form, FooterButtonEnum.User4));
				Assert.StartsWith("50 54 2D 31 30 30", answer.Text); // "PT-100", the device's section 3
				Assert.Null(Run(dialog, form, FooterButtonEnum.User5));
				Assert.Null(Run(dialog, form, FooterButtonEnum.User6));
				answer.Text = "";
				Assert.Null(Run(dialog, form, FooterButtonEnum.User4)); // the device still answers after the ESC and 0xF0 sequences
				Assert.StartsWith("50 54 2D 31 30 30", answer.Text);
				Press(form, FooterButtonEnum.Ok);
				Disconnect(device);
			}
			File.Delete(file);
		}

		[Fact]
		public void AddressDialogTransmitsTheBusAddressTheDeviceThenReports()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("dranerel"))
			{
				DeviceClass device = Connect(standIn);
				AddressDialogClass dialog = new AddressDialogClass("Address", device, device.Address);
				dialog.Show();
				Form form = Shown("Address");
				// A caption back from Run means a message appeared and the address was refused;
				// null means it was transmitted without one.
				Named<TextBox>(form, "AddressTextBox").Text = "*"; // the broadcast address is refused before transmitting
				Assert.NotNull(Run(dialog, form, FooterButtonEnum.Apply));
				Named<TextBox>(form, "AddressTextBox").Text = "b";
				Assert.Null(Run(dialog, form, FooterButtonEnum.Apply));
				Press(form, FooterButtonEnum.Close);
				// A separate job reads the bus address back from the device to confirm that "b"
				// was applied.
				ReceiveBusAddressJobClass read = new ReceiveBusAddressJobClass(device);
				Assert.True(read.Execute());
				Assert.Equal('b', read.BusAddress);
				Disconnect(device);
			}
		}

		[Fact]
		public void SearchBaudrateTransmitsTheF0SequenceTheDeviceAnswersAfter()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("dranerel"))
			{
				DeviceClass device = Connect(standIn);
				SearchBaudrateDialogClass dialog = new SearchBaudrateDialogClass("SearchBaudrate", device);
				dialog.Show();
				Form form = Shown("Search Baudrate");
				Named<TextBox>(form, "ByteCountTextBox").Text = "10";
				Named<TextBox>(form, "DelayTextBox").Text = "20";
				Assert.Null(Run(dialog, form, FooterButtonEnum.Transmit));
				Press(form, FooterButtonEnum.Exit);
				// The initialize job must succeed and read the device id after the sequence; if it
				// fails, its error message becomes the assert message.
				ResultClass connect = new InitializeJobClass(device).Execute();
				Assert.True(connect, connect.ErrorMessage);
				Assert.Equal("DEMO-DRNV01.00", device.Id.Value);
				Disconnect(device);
			}
		}
	}
}
