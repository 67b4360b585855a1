/*
 * Drives the program's main window through its menus and checks what each action shows or writes:
 * the language and port settings in the settings file, new configurations saved for each device
 * type, opened configuration files shown or refused, the about box and the update check. Each test
 * starts a fresh window with MainFormDriver.Start, which first writes the chosen language and port
 * into the settings file. Reactions to dialogs are queued with ShownForm.Then before the menu
 * click that opens them, and a handler that queues another Then reaches the dialog opened from
 * inside the first one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Io;
using MelriNo.Io.Forms;
using MelriNo.ZbeP1Win;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.App
{
	/// <summary>
	/// The xUnit collection keeps these tests from running in parallel with the other tests of the
	/// "Forms" collection, which share the program's settings file and the open windows.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class MainFormTests
	{
		/// <summary>
		/// The path is unique through the Guid, so repeated runs don't meet each other's files;
		/// each caller deletes it.
		/// </summary>
		private static string TempHtml()
		{
			return Path.Combine(Path.GetTempPath(), "zbe-" + Guid.NewGuid().ToString("N") + ".html");
		}

		[Fact]
		public void StartShowsTitleLoadsDevicesAndSettings()
		{
			// With "de-DE" written to the settings, the connection menu is expected to carry its
			// German caption right after the window shows.
			MainForm form = MainFormDriver.Start("de-DE");
			Assert.Equal("ZbeP1-Win V01.00", form.Text);
			Assert.True(MainFormDriver.Item(form, "newConfigurationToolStripMenuItem").Enabled);
			Assert.Equal("Verbindung", MainFormDriver.Item(form, "connectionToolStripMenuItem").Text);
			form.Close();
		}

		[Fact]
		public void SelectedLanguageRelabelsTheMenusAndIsSavedOnClosing()
		{
			MainForm form = MainFormDriver.Start("de-DE");
			// Index 0 of the language box is expected to be English: the menus switch to English
			// at once and "en-US" is read back later.
			ShownForm.Then(dialog =>
			{
				ShownForm.Find<ComboBox>(dialog, box => true).SelectedIndex = 0;
				ShownForm.Click(dialog, "Ok");
			});
			MainFormDriver.Click(form, "selectLanguageToolStripMenuItem");
			Assert.Equal("Connection", MainFormDriver.Item(form, "connectionToolStripMenuItem").Text);

			// The settings are reloaded from disk only after Close, so the assertion sees what the
			// window wrote while closing and not a value held in memory.
			form.Close();
			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("CurrentLanguage");
			Assert.Equal("en-US", ApplicationSettings.Ini.ReadString("LanguageCode", ""));
		}

		[Fact]
		public void PortSettingsAreWrittenToTheUsedPorts()
		{
			MainForm form = MainFormDriver.Start("en-US");
			ShownForm.Then(dialog =>
			{
				// The port box is the editable (DropDown) combo box. Only the port name is typed,
				// yet 38400 is read back, so the dialog writes its baud rate along with the name.
				ShownForm.Find<ComboBox>(dialog, box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = "/dev/ttyS7";
				ShownForm.Click(dialog, "Ok");
			});
			MainFormDriver.Click(form, "portSettingsToolStripMenuItem");
			form.Close();

			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("UsedPorts");
			Assert.Equal("/dev/ttyS7", ApplicationSettings.Ini.ReadString("P01PortName", ""));
			Assert.Equal(38400, ApplicationSettings.Ini.ReadInt32("P01Baudrate", 0));
		}

		/// <summary>
		/// Each row pairs a device type key with a text its configuration dialog must show; the
		/// last type shows its own key.
		/// </summary>
		[Theory]
		[InlineData("EDS 810-250", "921950")]
		[InlineData("EDS 3446-2-0250-000", "906001")]
		[InlineData("ENS 3216-5-0410-000", "906101")]
		[InlineData("ETS 3226-2-000-000", "906201")]
		[InlineData("EDS 824-250", "906301")]
		[InlineData("EDS 4446-0250", "EDS 4446-0250")]
		public void NewConfigurationOpensTheDialogOfTheDeviceAndSavesIt(string typeKey, string caption)
		{
			string path = TempHtml();
			bool shown = false;
			bool transmitDisabled = false;
			SaveNewConfiguration(typeKey, path, config =>
			{
				// Both values are taken inside the handler, because the dialog is closed before
				// the asserts run. The window was started without a port and never connected, and
				// Transmit is expected disabled.
				shown = MainFormDriver.Shows(config, caption);
				transmitDisabled = !ShownForm.Find<Button>(config, button => button.Text == "Transmit").Enabled;
			});

			Assert.True(shown);
			Assert.True(transmitDisabled);
			// A closing crc32 element shows that the save wrote the file through to its crc32
			// element.
			Assert.Contains("</crc32>", File.ReadAllText(path));
			File.Delete(path);
		}

		[Fact]
		public void UnitChangedOnTheExtendedMenuKeepsTheSwitchPoints()
		{
			string path = TempHtml();
			SaveNewConfiguration("EDS 3446-2-0250-000", path, config =>
			{
				// Index 1 is chosen in the menu box before the primary unit box, so the unit is
				// changed on the extended menu.
				MainFormDriver.Find<ComboBox>(config, "MenuSelectComboListBox").SelectedIndex = 1;
				MainFormDriver.Find<ComboBox>(config, "PrimaryUnitComboListBox").SelectedIndex = 1;
			});

			// The saved file is read back through the library classes, not the window, so the
			// check rests only on what was written; the device starts without device information
			// and is filled from the file.
			HtmlConfigurationFileClass file = new HtmlConfigurationFileClass();
			Assert.True(file.LoadFromFile(path));
			SupportedDeviceManagerClass supportedDevices = new SupportedDeviceManagerClass();
			supportedDevices.InitFromFiles();
			ConfigurableDeviceClass saved = new ConfigurableDeviceClass(supportedDevices, null, false, "");
			Assert.True(saved.UpdateFromConfigurationFile(file));
			// A range is asserted instead of one value, allowing for small differences in the
			// stored threshold.
			Assert.InRange(saved.PrimarySwitchPointData1.UpperThreshold, 8995, 9005);
			File.Delete(path);
		}

		/// <summary>Makes a new configuration of the device typeKey, does what configure says in its dialog and saves it to path.</summary>
		private static void SaveNewConfiguration(string typeKey, string path, Action<Form> configure)
		{
			// Handlers nest in the order the dialogs open: device selection, then the
			// configuration dialog, then its save dialog. Each inner handler is queued before the
			// click that opens its dialog.
			MainForm form = MainFormDriver.Start("en-US");
			ShownForm.Then(select =>
			{
				ComboBox devices = ShownForm.Find<ComboBox>(select, box => true);
				// The device is found by the prefix of its list text; if none matches, FindIndex
				// gives -1 and nothing is selected.
				devices.SelectedIndex = devices.Items.Cast<object>().ToList().FindIndex(item => item.ToString().StartsWith(typeKey));
				ShownForm.Then(config =>
				{
					configure(config);
					ShownForm.Then(save => MainFormDriver.ChooseFile(save, path, "Save"));
					ShownForm.Click(config, "Save");
					// The configuration dialog is closed from inside its handler, so the menu
					// click returns and the form can be closed.
					config.Close();
				});
				ShownForm.Click(select, "Ok");
			});
			MainFormDriver.Click(form, "newConfigurationToolStripMenuItem");
			form.Close();
		}

		/// <summary>
		/// Builds a configuration file for each kind the tests use: "EDS 4446-0250" goes through
		/// the Eds4k device and the LorsaRo file class; "unknown" is a device of unknown family
		/// with two raw sections; any other non-empty kind is looked up by TypeKey, where First
		/// throws if the key is missing; "" gives an HTML file with no configuration.
		/// </summary>
		private static string WriteConfigurationFile(string kind)
		{
			string path = TempHtml();
			SupportedDeviceManagerClass devices = new SupportedDeviceManagerClass();
			devices.InitFromFiles();
			if (kind == "EDS 4446-0250")
			{
				Eds4kDeviceClass eds4kDevice = new Eds4kDeviceClass(devices, false);
				eds4kDevice.MaterialNumber = 921234;
				eds4kDevice.RestoreDefaultParameter();
				Assert.True(new LorsaRoHtmlConfigFileClass().SaveToFile(path, "", eds4kDevice.GetHtmlBody(), eds4kDevice));
			}
			else if (kind == "unknown")
			{
				ConfigurableDeviceClass device = new ConfigurableDeviceClass(devices, new DeviceInformationClass(DeviceKindEnum.UnknownHpgConfigurableDevice, 906999, "",
					new AdditionalInformationClass(HpgConfigurableDeviceFamilyEnum.Unknown, 9, new[] { 1, 2 })), false, "");
				// Two sections, {1,2,3} and {4}, match the two section ids {1, 2} given above;
				// LoadedConfigurationFileIsSavedAgain checks that the second survives a save.
				device.AddSectionDataFromBuffer(new BufferReaderClass(new MemoryStream(new byte[] { 1, 2, 3 })));
				device.AddSectionDataFromBuffer(new BufferReaderClass(new MemoryStream(new byte[] { 4 })));
				Assert.True(new HtmlConfigurationFileClass().SaveToFile(path, "", device));
			}
			else if (kind != "")
			{
				ConfigurableDeviceClass device = new ConfigurableDeviceClass(devices, devices.DeviceInformationList.First(d => d.TypeKey == kind), false, "");
				device.RestoreDefaultParameter();
				device.CreateHpgParasetTexts();
				Assert.True(new HtmlConfigurationFileClass().SaveToFile(path, "", device));
			}
			else
			{
				File.WriteAllText(path, "<html><body>no configuration</body></html>");
			}
			return path;
		}

		[Theory]
		[InlineData("EDS 3446-2-0250-000", "906001")]
		[InlineData("EDS 4446-0250", "EDS 4446-0250")]
		[InlineData("unknown", "906999")]
		[InlineData("", "The configuration file could not be loaded.")]
		public void OpenedConfigurationFileShowsItsDialogOrIsRefused(string kind, string caption)
		{
			// The "" row expects the refusal message in the shown window, so the same handler
			// covers both a dialog and a refusal.
			string path = WriteConfigurationFile(kind);
			MainForm form = MainFormDriver.Start("en-US");
			bool shown = false;
			bool closed = false;
			ShownForm.Then(open =>
			{
				// The inner handler is queued before the file is chosen, because choosing it opens
				// the next window; closed records that this handler has run.
				ShownForm.Then(dialog => { shown = MainFormDriver.Shows(dialog, caption); dialog.Close(); closed = true; });
				MainFormDriver.ChooseFile(open, path, "Open");
			});
			MainFormDriver.Click(form, "loadConfigurationToolStripMenuItem");
			// Pumping until closed waits for the inner handler, since the menu click returning
			// doesn't by itself show that it ran.
			MainFormDriver.Pump(() => closed);
			form.Close();
			File.Delete(path);

			Assert.True(shown);
		}

		[Fact]
		public void LoadedConfigurationFileIsSavedAgain()
		{
			string path = WriteConfigurationFile("unknown");
			string copy = TempHtml();
			HtmlConfigurationFileClass file = new HtmlConfigurationFileClass();
			Assert.True(file.LoadFromFile(path));
			Assert.True(file.SaveToFile(copy));

			HtmlConfigurationFileClass again = new HtmlConfigurationFileClass();
			Assert.True(again.LoadFromFile(copy));
			Assert.Equal(new[] { 1, 2 }, again.SectionIds);
			Assert.Equal(new byte[] { 4 }, again.SectionDataList[1]);
			File.Delete(path);
			File.Delete(copy);
		}

		[Fact]
		public void AboutShowsTheProgramVersion()
		{
			MainForm form = MainFormDriver.Start("en-US");
			MainFormDriver.Click(form, "infoToolStripMenuItem");
			// The about box is taken as the last open form right after the click, so it is
			// expected to stay open once the click returns.
			Form about = Application.OpenForms.Cast<Form>().Last();
			Assert.True(MainFormDriver.Shows(about, "V01.00"));
			about.Close();
			form.Close();
		}

		[Theory]
		[InlineData("1.0.0.0", "is up to date")]
		[InlineData("1.0.1.0", "Version 1.0.1.0 is available.")]
		public void CheckForUpdatesComparesWithTheUpdateDescription(string version, string state)
		{
			string description = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.xml");
			File.WriteAllText(description, "<Update Version=\"" + version + "\" Package=\"update.zip\" />");
			MainForm form = MainFormDriver.Start("en-US");
			bool shown = false;
			ShownForm.Then(dialog =>
			{
				ShownForm.Click(dialog, "Check");
				Label label = ShownForm.Find<Label>(dialog, control => control.Text.Contains(state));
				// The label must also be as wide as its text needs and end inside its parent's
				// client area, so that the state text isn't cut off.
				shown = label != null && label.Width >= label.PreferredWidth && label.Right <= label.Parent.ClientSize.Width;
				dialog.Close();
			});
			MainFormDriver.Click(form, "checkForUpdatesToolStripMenuItem");
			form.Close();
			File.Delete(description);

			Assert.True(shown);
		}
	}
}
