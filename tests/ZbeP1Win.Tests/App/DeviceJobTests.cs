/*
 * Drives MainForm through whole jobs against a DeviceStandIn: connecting from the menu, receiving
 * and transmitting configurations, measured values, direct configuration, extras, the log window
 * and cancelling a connect. A dialog is handled by registering a handler for the next shown form
 * before clicking the menu item or button that opens it, then pumping messages until a flag the
 * handler sets has changed. Handlers close their dialogs, because each Receive or Open call waits
 * for FormClosed. Values are captured in locals and asserted only after the form is disconnected
 * and closed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.ZbeP1Win;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.App
{
	/// <summary>
	/// MainForm's jobs against the device stand-in.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class DeviceJobTests
	{
		private static MainForm Connect(DeviceStandIn standIn)
		{
			MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
			MainFormDriver.Connect(form);
			Assert.Equal("Disconnect", MainFormDriver.Item(form, "connectToolStripMenuItem").Text);
			return form;
		}

		private static void Disconnect(MainForm form)
		{
			// Clicking the connect item a second time disconnects before the form closes.
			MainFormDriver.Click(form, "connectToolStripMenuItem");
			form.Close();
		}

		/// <summary>
		/// Receives the configuration and acts on the dialog that shows it; the action closes the dialog.
		/// </summary>
		private static void Receive(MainForm form, Action<Form> action)
		{
			// The handler is registered before the click that shows the dialog, and it hooks
			// FormClosed so the Pump below can end.
			bool closed = false;
			MainFormDriver.Then(dialog => dialog != form, dialog =>
			{
				dialog.FormClosed += delegate { closed = true; };
				action(dialog);
			});
			MainFormDriver.Click(form, "receiveConfigurationToolStripMenuItem");
			// If the action never closes the dialog, Pump keeps waiting on closed.
			MainFormDriver.Pump(() => closed);
		}

		/// <summary>
		/// Each row names a sensor, the text box to edit, the value and the button that transmits.
		/// The first Receive writes the value and transmits, the second reads the box back, so the
		/// value must have gone through the device and come back.
		/// </summary>
		[Theory]
		[InlineData("hpg", "PrimaryUpper1TextBox", "150.0", "Transmit")]
		[InlineData("hpg3000", "PrimaryUpper1TextBox", "150.0", "Transmit")]
		[InlineData("eds81x", "SwitchPointTextBox", "150", "Transmit")]
		[InlineData("eds4000", "SwitchingPoint1Value", "150.0", "Transmit")]
		public void TransmittedValueIsReceivedAgain(string sensor, string textBox, string value, string transmit)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				MainForm form = Connect(standIn);
				string message = null;
				Receive(form, dialog =>
				{
					MainFormDriver.Find<TextBox>(dialog, textBox).Text = value;
					// Registered before Transmit is clicked; the note about the transmission is
					// acknowledged first, then the dialog is closed.
					MainFormDriver.Then(note => MainFormDriver.Shows(note, "have been transmitted"), note =>
					{
						message = "transmitted";
						ShownForm.Click(note, "Ok");
						MainFormDriver.CloseWhenIdle(dialog);
					});
					ShownForm.Click(dialog, transmit);
				});
				string received = null;
				Receive(form, dialog =>
				{
					received = MainFormDriver.Find<TextBox>(dialog, textBox).Text;
					dialog.Close();
				});
				Disconnect(form);

				// A null message means the note about the transmission never appeared.
				Assert.NotNull(message);
				Assert.Equal(value, received);
			}
		}

		[Fact]
		public void RefusedSwitchPointIsReportedOnTransmit()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("eds81x"))
			{
				MainForm form = Connect(standIn);
				bool reported = false;
				Receive(form, dialog =>
				{
					MainFormDriver.Find<TextBox>(dialog, "SwitchPointTextBox").Text = "abc";
					// The next form other than the dialog is taken as the warning; reported holds
					// only if it names 'abc' as an invalid number.
					MainFormDriver.Then(warning => warning != dialog, warning => { reported = MainFormDriver.Shows(warning, "'abc' is not a valid number."); ShownForm.Click(warning, "Ok"); MainFormDriver.CloseWhenIdle(dialog); });
					ShownForm.Click(dialog, "Transmit");
				});
				Disconnect(form);

				Assert.True(reported);
			}
		}

		[Fact]
		public void ReceiveInTheEds81xDialogShowsTheDeviceValues()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("eds81x"))
			{
				MainForm form = Connect(standIn);
				string shown = null;
				string received = null;
				Receive(form, dialog =>
				{
					TextBox box = MainFormDriver.Find<TextBox>(dialog, "SwitchPointTextBox");
					shown = box.Text;
					// Clearing the box first means the text found after Receive has to come from
					// the device; the Pump waits until it is filled again.
					box.Text = "";
					ShownForm.Click(dialog, "Receive");
					MainFormDriver.Pump(() => box.Text != "");
					received = box.Text;
					MainFormDriver.CloseWhenIdle(dialog);
				});
				Disconnect(form);

				Assert.NotEqual("", shown);
				Assert.Equal(shown, received);
			}
		}

		[Fact]
		public void LastRowOfTheSecondSwitchingOutputCanBeScrolledTo()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("eds81x"))
			{
				MainForm form = Connect(standIn);
				bool reached = false;
				Receive(form, dialog =>
				{
					// Index 1 selects the second entry; the visible LayoutPanelClass is the page
					// it shows, inside a scrollable parent.
					ShownForm.Find<ListBox>(dialog, list => true).SelectedIndex = 1;
					LayoutPanelClass page = ShownForm.Find<LayoutPanelClass>(dialog, panel => panel.Visible);
					TextBox last = ShownForm.Find<TextBox>(page, box => box.Name == "SwitchBackDelayTextBox");
					ScrollableControl pageBox = (ScrollableControl)page.Parent;
					pageBox.ScrollControlIntoView(last);
					// The box must lie within the page and, offset by page.Top, within the
					// parent's client area; for example page.Top -300, last.Top 500, last.Bottom
					// 520 and client height 400 give 200 and 220, both inside 0 to 400.
					reached = last.Bottom <= page.Height && page.Top + last.Top >= 0 && page.Top + last.Bottom <= pageBox.ClientSize.Height;
					dialog.Close();
				});
				Disconnect(form);

				Assert.True(reached);
			}
		}

		[Fact]
		public void ConfigurationOfAnUnknownDeviceIsShownAndTransmittedBack()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("hpg --device unknown"))
			{
				MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
				// Registered before Connect, because a warning form is expected for the unknown
				// device and must be acknowledged with Ok.
				MainFormDriver.Then(warning => warning != form, warning => ShownForm.Click(warning, "Ok"));
				MainFormDriver.Connect(form);
				bool shown = false;
				bool transmitted = false;
				Receive(form, dialog =>
				{
					shown = MainFormDriver.Shows(dialog, "906999");
					MainFormDriver.Then(note => MainFormDriver.Shows(note, "have been transmitted"), note =>
					{
						transmitted = true;
						ShownForm.Click(note, "Ok");
						MainFormDriver.CloseWhenIdle(dialog);
					});
					ShownForm.Click(dialog, "Transmit");
				});
				Disconnect(form);

				Assert.True(shown);
				Assert.True(transmitted);
			}
		}

		/// <summary>
		/// Acts on the text of a text box once the device's value has arrived in it.
		/// </summary>
		private static void WhenFilled(Form dialog, string textBox, Action<TextBox> action)
		{
			// Every 100 ms the box is looked up again; the timer stops before the action runs, so
			// the action runs only once even if it closes the dialog.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				TextBox box = MainFormDriver.Find<TextBox>(dialog, textBox);
				if (box.Text != "")
				{
					timer.Stop();
					action(box);
				}
			};
			ShownForm.Start(timer);
		}

		/// <summary>
		/// Opens a device dialog from the menu and acts on it; the action closes it.
		/// </summary>
		private static void Open(MainForm form, string menuItem, Action<Form> action)
		{
			// Same pattern as Receive, but for any menu item that opens a dialog.
			bool closed = false;
			MainFormDriver.Then(dialog => dialog != form, dialog =>
			{
				dialog.FormClosed += delegate { closed = true; };
				action(dialog);
			});
			MainFormDriver.Click(form, menuItem);
			MainFormDriver.Pump(() => closed);
		}

		[Theory]
		[InlineData("hpg")]
		[InlineData("hpg --device unknown")]
		[InlineData("eds81x")]
		public void MeasuredValuesShowTheMovingValuesOfTheDevice(string sensor)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
				if (sensor.Contains("unknown"))
				{
					MainFormDriver.Then(warning => warning != form, warning => ShownForm.Click(warning, "Ok"));
				}
				MainFormDriver.Connect(form);
				System.Collections.Generic.HashSet<string> values = new System.Collections.Generic.HashSet<string>();
				Open(form, "measurementValuesToolStripMenuItem", dialog =>
				{
					Timer sample = new Timer { Interval = 300 };
					sample.Tick += delegate
					{
						// Only the first line of the box is sampled, and every 300 ms; three
						// distinct values show that the readings change over time.
						string value = MainFormDriver.Find<TextBox>(dialog, "MeasurementValueTextBox").Text.Split('\n')[0];
						if (value != "")
						{
							values.Add(value);
						}
						if (values.Count > 2)
						{
							sample.Stop();
							MainFormDriver.CloseWhenIdle(dialog);
						}
					};
					ShownForm.Start(sample);
				});
				Disconnect(form);

				Assert.True(values.Count > 2);
				Assert.All(values, value => Assert.Contains("bar", value));
			}
		}

		/// <summary>
		/// Transmits 240.0 through direct configuration, reads it back in a new dialog, restores
		/// the factory settings (acknowledging the note), and expects 225.0 when the item is read
		/// again.
		/// </summary>
		[Fact]
		public void DirectConfigurationChangesAnItemAndFactorySettingsRestoreIt()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("hpg"))
			{
				MainForm form = Connect(standIn);
				Open(form, "directConfigModeToolStripMenuItem", dialog => WhenFilled(dialog, "EditTextBox", box =>
				{
					box.Text = "240.0";
					MainFormDriver.Find<Button>(dialog, "TransmitTextButton").PerformClick();
					MainFormDriver.CloseWhenIdle(dialog);
				}));
				string changed = null;
				Open(form, "directConfigModeToolStripMenuItem", dialog => WhenFilled(dialog, "EditTextBox", box =>
				{
					changed = box.Text;
					MainFormDriver.CloseWhenIdle(dialog);
				}));
				bool restored = false;
				MainFormDriver.Then(note => note != form, note => { restored = MainFormDriver.Shows(note, "factory settings have been restored"); ShownForm.Click(note, "Ok"); });
				MainFormDriver.Click(form, "restoreFactorySettingsToolStripMenuItem");
				string reset = null;
				Open(form, "directConfigModeToolStripMenuItem", dialog => WhenFilled(dialog, "EditTextBox", box =>
				{
					reset = box.Text;
					MainFormDriver.CloseWhenIdle(dialog);
				}));
				Disconnect(form);

				Assert.Equal("240.0", changed);
				Assert.True(restored);
				Assert.Equal("225.0", reset);
			}
		}

		/// <summary>
		/// The "--pressure 40" row expects the device's refusal of the zero adjustment, the other
		/// rows the confirmation.
		/// </summary>
		[Theory]
		[InlineData("hpg", "zeroAdjustToolStripMenuItem", "zero adjustment has been carried out")]
		[InlineData("hpg --pressure 40", "zeroAdjustToolStripMenuItem", "device rejected the zero adjustment")]
		[InlineData("hpg", "resetMinMaxToolStripMenuItem", "min / max values have been reset")]
		public void ExtrasReportWhatTheDeviceDid(string sensor, string menuItem, string message)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				MainForm form = Connect(standIn);
				bool shown = false;
				MainFormDriver.Then(note => note != form, note => { shown = MainFormDriver.Shows(note, message); ShownForm.Click(note, "Ok"); });
				MainFormDriver.Click(form, menuItem);
				Disconnect(form);

				Assert.True(shown);
			}
		}

		[Fact]
		public void LogWindowShowsTheFramesAndSavesThem()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("hpg"))
			{
				MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
				MainFormDriver.Click(form, "logfensterToolStripMenuItem");
				// The log window just opened is taken as the last entry of Application.OpenForms.
				Form log = Application.OpenForms.Cast<Form>().Last();
				MainFormDriver.Connect(form);
				ListBox frames = MainFormDriver.Find<ListBox>(log, "TraceListBox");
				MainFormDriver.Pump(() => frames.Items.Count > 10);
				// The "N" format is 32 hex digits without hyphens, giving each run its own file
				// name; the file is deleted after the asserts.
				string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zbe-trace-" + Guid.NewGuid().ToString("N") + ".txt");
				// The handler for the save dialog is set up before "Save as..." is clicked; it
				// chooses the path and presses Save.
				ShownForm.Then(save => MainFormDriver.ChooseFile(save, path, "Save"));
				ShownForm.Click(log, "Save as...");
				log.Close();
				Disconnect(form);

				Assert.True(frames.Items.Count > 10);
				Assert.True(System.IO.File.ReadAllText(path).Length > 100);
				System.IO.File.Delete(path);
			}
		}

		[Fact]
		public void CancelDuringConnectLeavesTheProgramUnconnected()
		{
			using (DeviceStandIn standIn = new DeviceStandIn("hpg"))
			{
				MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
				// menuStrip1 and cancelButton are private fields of MainForm, so they are read by
				// reflection.
				MenuStrip menu = (MenuStrip)typeof(MainForm).GetField("menuStrip1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
				Button cancel = (Button)typeof(MainForm).GetField("cancelButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
				MainFormDriver.Click(form, "connectToolStripMenuItem");
				// The condition never holds, and 500 is passed so the connect is under way before
				// Cancel is clicked.
				MainFormDriver.Pump(() => false, 500);
				cancel.PerformClick();
				// Waits until the menu strip is enabled again; the connect item must then read
				// "Connect", not "Disconnect".
				MainFormDriver.Pump(() => menu.Enabled);
				string state = MainFormDriver.Item(form, "connectToolStripMenuItem").Text;
				form.Close();

				Assert.Equal("Connect", state);
			}
		}
	}
}
