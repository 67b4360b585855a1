using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using MelriNo;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Device.Sections.Forms;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Dranerel.Device.TestBench;
using MelriNo.Dranerel.Jobs;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Ports;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Demo
{
	/// <summary>
	/// The jobs of the DRANEREL service window (DemoDialogClass) against the stand-in's DRANEREL device.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class DemoJobsTests
	{
		/// <summary>the shipped example files (Data) next to the program</summary>
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data") + "/";

		/// <summary>
		/// The stand-in's DRANEREL device on the line, initialised as the demo window's connect does.
		/// </summary>
		private static Library.DeviceJobCallsTests.Line Connected()
		{
			Library.DeviceJobCallsTests.Line line = new Library.DeviceJobCallsTests.Line("dranerel");
			line.Run(new InitializeJobClass(line.Device));
			return line;
		}

		[Fact]
		public void ConnectReadsTheDeviceAndItsCrc16()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				// These values are filled by the initialise job alone; the CRC16 after them needs
				// its own job and is only checked to be non-zero.
				Assert.Equal("DEMO-DRNV01.00", c.Device.Id.Value);
				Assert.Equal("2/1 923000 20240001A001", c.Device.GetSignature());
				Assert.True(c.Device.HasFeatures(FeaturesEnum.SectionForms | FeaturesEnum.Command | FeaturesEnum.FirmwareUpdate));
				Assert.Equal(new[] { "English", "Deutsch" }, c.Device.TextManager.GetLanguageNames());
				Assert.Equal("Temperature", c.Device.SensorInfo.Channels[1].Name);
				Assert.Equal("Ready 0000 Ready 00000000", c.Device.State.Format());
				ReceiveCrc16JobClass crc = new ReceiveCrc16JobClass(c.Device);
				c.Run(crc);
				Assert.NotEqual(0, crc.Crc16);
			}
		}

		[Fact]
		public void FirmwareUpdateTransmitsVerifiesAndActivatesThePackage()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				// The test sets a new update manager on the device before loading the package file
				// into it.
				c.Device.FirmwareUpdateManager = new FirmwareUpdateManagerClass();
				FirmwareUpdateFileClass package = c.Device.FirmwareUpdateManager.FirmwareUpdateFile;
				Assert.True(package.LoadFromFile(Data + "Firmware/DEMO-DRN_V01_R01.hefwf"));
				c.Run(new CompleteFirmwareUpdateJobClass(c.Device, true));
				ReceiveCrc16JobClass crc = new ReceiveCrc16JobClass(c.Device);
				c.Run(crc);
				BinaryDataClass image = package.GetBinarayDataList()[0];
				// The device's CRC16 after the update must match the CRC computed over the
				// package's first image from its start to its end address, so the image arrived
				// unchanged.
				Assert.Equal(image.CalcCrc(image.StartAddress, image.EndAddress), crc.Crc16);
				c.Run(new ReceiveBootloaderInformationJobClass(c.Device));
				Assert.Equal("BOOTLDR V02.01", c.Device.BootloaderId.Value);
				Assert.Equal("Platform 5", c.Device.FirmwareUpdateManager.AdditionalBootloaderInformations);
				// without the enable command the device refuses the transmission
				Assert.Equal(Texts("MemoryAreaError"), c.Fail(new TransmitFwSelectJobClass(c.Device, 0, FirmwareUpdateManagerClass.DirectionEnum.ForTransmit)));
			}
		}

		[Fact]
		public void FirmwareUpdateRefusesATextFileAsItRefusesOtherFilesThatAreNoPackage()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "no package");
			// One file starts without '<' and one with it; both must be refused with the same
			// message.
			ResultClass text = new FirmwareUpdateManagerClass().FirmwareUpdateFile.LoadFromFile(file);
			File.WriteAllText(file, "<no package");
			ResultClass other = new FirmwareUpdateManagerClass().FirmwareUpdateFile.LoadFromFile(file);
			File.Delete(file);
			Assert.False(text);
			Assert.Equal(other.ErrorMessage, text.ErrorMessage);
		}

		private static string Texts(string key)
		{
			// The expected messages are read from the library's own resource class, public or
			// non-public, so they aren't written out here.
			return (string)typeof(JobClass).Assembly.GetType("MelriNo.Dranerel.Jobs.Texts").GetProperty(key, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null);
		}

		[Fact]
		public void SectionsAreReceivedTransmittedRefusedAndKeptInHtml()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				SectionManagerClass sections = c.Device.SectionManager;
				c.Run(new ReceiveGroupsJobClass(c.Device));
				GroupClass group = sections.GetGroupById(21);
				Assert.Equal("Switch points", group.Text);
				// The sections of group 21 must be received before their elements or dialogs can
				// be used.
				c.Run(new ReceiveSectionJobClass(c.Device, group.GetSectionIds()));
				SectionClass sp1 = sections.GetSectionById(1);
				// Posting the dialog of section 1 fills the link element 2 of section 0, which is
				// then expected to point at section 2.
				c.Run(new PostSectionDialogJobClass(c.Device, 1, 0));
				Assert.Equal(2, ((LinkElementClass)sections.GetSectionById(0).GetElement(2)).LinkedSectionId);
				Assert.Equal("Switch point", sp1.GetElement(1).Caption);
				Assert.Equal("100", sp1.GetElement(1).Data);
				// The HTML is saved while the switch point is still "100", so loading it later
				// restores that value.
				string html = Path.GetTempFileName();
				Assert.True(HtmlWriter.SaveToFile(html, sections, group, "demo"));
				sp1.GetElement(1).Data = "120.5";
				c.Run(new TransmitSectionDataJobClass(c.Device, 1));
				// The local value is overwritten with "0" before receiving, so "120.5" can only
				// come from the device.
				sp1.GetElement(1).Data = "0";
				c.Run(new ReceiveSectionDataJobClass(c.Device, 1));
				Assert.Equal("120.5", sp1.GetElement(1).Data);
				// the device refuses a reset point above the switch point and says why
				sp1.GetElement(2).Data = "130";
				Assert.Contains("Reset point above switch point", c.Fail(new TransmitSectionDataJobClass(c.Device, 1)));
				// Loading the HTML changes only the local sections and doesn't contact the device.
				Assert.True(HtmlReader.LoadFromFile(html, sections, group));
				Assert.Equal("100", sp1.GetElement(1).Data);
				Assert.True(HtmlReader.LoadFromFile(Data + "ParaBase/html/923000-21.html", sections, group));
				File.Delete(html);
				// Language index 1 is the second name from GetLanguageNames, "Deutsch", so the
				// group text comes back in German.
				c.Device.TextManager.CurrentLanguageIndex = 1;
				c.Run(new ReceiveTextJobClass(c.Device, sections));
				Assert.Equal("Schaltpunkte", group.Text);
			}
		}

		[Fact]
		public void GroupDialogSavesItsGroupToHtmlAndOpensItAgain()
		{
			string html = Path.Combine(Path.GetTempPath(), "group-" + Guid.NewGuid().ToString("N") + ".html");
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				c.Run(new ReceiveGroupsJobClass(c.Device));
				GroupClass group = c.Device.SectionManager.GetGroupById(21);
				c.Run(new ReceiveSectionJobClass(c.Device, group.GetSectionIds()));
				GroupDialogClass dialog = new GroupDialogClass("Group", c.Device, group, false);
				dialog.Show();
				// The dialog is shown without blocking, so it is found as the last visible form;
				// its text boxes are named by element Id.
				Form form = Application.OpenForms.Cast<Form>().Last(f => f.Visible);
				TextBox switchPoint = MainFormDriver.Find<TextBox>(form, c.Device.SectionManager.GetSectionById(1).GetElement(1).Id);
				// The save dialog's handler is queued before Save is pressed; after the box is
				// cleared to "0", opening the file must bring "100" back.
				ShownForm.Then(save => MainFormDriver.ChooseFile(save, html, "Save"));
				Library.DeviceDialogsTests.Press(form, FooterButtonEnum.Save);
				switchPoint.Text = "0";
				ShownForm.Then(open => MainFormDriver.ChooseFile(open, html, "Open"));
				Library.DeviceDialogsTests.Press(form, FooterButtonEnum.Open);
				Assert.Equal("100", switchPoint.Text);
				dialog.Close();
			}
			File.Delete(html);
		}

		[Fact]
		public void DeviceConfigurationReadsTheSectionsOfItsGroupsFromXml()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				ReceiveTestBenchGroupIdsJobClass ids = new ReceiveTestBenchGroupIdsJobClass(c.Device);
				c.Run(ids);
				Assert.Equal(new[] { 21, 22 }, ids.GetConfigGroupIds());
				// The XML definitions are read for the first config group id; group 22 is looked
				// up afterwards, so it is expected to exist after that read.
				ResultClass read = c.Device.SectionManager.ReadFromXmlFile(ids.GetConfigGroupIds()[0], Data + "ParaBase/xml/");
				Assert.True(read, read.ErrorMessage);
				GroupClass group = c.Device.SectionManager.GetGroupById(22);
				c.Run(new ReceiveSectionDataJobClass(c.Device, group.GetSectionIds()));
				SectionClass display = c.Device.SectionManager.GetSectionById(3);
				Assert.Equal("Tag", display.GetElementByName("Tag").Caption);
				Assert.Equal("PT-100", display.GetElementByName("Tag").Data);
			}
		}

		[Fact]
		public void TestBenchDrivesOutputsReadsInputsAndRunsFunctions()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				PrepareTestBenchDialogJobClass prepare = new PrepareTestBenchDialogJobClass(c.Device);
				c.Run(prepare);
				Assert.False(prepare.TestStateWasSet);
				TestBenchManagerClass bench = new TestBenchManagerClass(c.Device);
				c.Device.TestBenchManager = bench;
				// The prepare job reports the IoGroupId, which picks the XML file that defines the
				// bench's channels.
				ResultClass read = bench.LoadFromXmlFile(Data + "ParaBase/xml/IoGroup-" + prepare.IoGroupId + ".xml");
				Assert.True(read, read.ErrorMessage);
				bench.GetOutputChannel("AnalogOut").Data = "500";
				bench.GetOutputBit("Relays", "Relay2").SetValue(true);
				bench.GetDisplay("Display").Data = "HELLO";
				c.Run(new ExecuteTestFunctionJobClass(c.Device, 2, null));
				c.Run(new TransferTestBenchDataJobClass(c.Device));
				c.Run(new TransferTestBenchDataJobClass(c.Device)); // inputs are read before outputs are written
				// The asserted inputs follow the outputs set above: 500 on AnalogOut and Relay2
				// switched on.
				Assert.Equal(500, bench.GetInputChannelValue("AnalogIn"));
				Assert.True(bench.GetInputBitValue("Inputs", "In2"));
				Assert.Equal(1, bench.GetButtonValue("Buttons"));
				ExecuteTestFunctionJobClass function = new ExecuteTestFunctionJobClass(c.Device, 3, null);
				c.Run(function);
				// Test function 3 returns the display text "HELLO" set before the transfer.
				Assert.Equal("HELLO", function.FunctionResult);
				bench.CreatInputStatisticDataIfNotExist();
				bench.UpdateStatistic();
				bench.StartLog();
				bench.UpdateLog();
				string log = Path.GetTempFileName();
				Assert.True(bench.SaveLog(log));
				// StartLog followed by one UpdateLog gives a two-line file.
				Assert.Equal(2, File.ReadAllLines(log).Length);
				File.Delete(log);
				// outside the test state the device refuses outputs
				c.Run(new TransmitTestStateJobClass(c.Device, false));
				Assert.Equal(Texts("TestStateError"), c.Fail(new TransferTestBenchDataJobClass(c.Device)));
			}
		}

		[Fact]
		public void MeasuredValuesComeWithMinimumAndMaximumUntilReset()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				c.Run(new ExtentedMeasuringJobClass(c.Device));
				MeasurementClass values = c.Device.MeasuredValues;
				Assert.Equal(2, values.Count);
				Assert.InRange(values.GetValue(1), 20, 27);
				System.Threading.Thread.Sleep(1000); // the pressure moves by about a bar in a second
				c.Run(new ExtentedMeasuringJobClass(c.Device));
				Assert.True(values.GetMinimum(0) < values.GetMaximum(0));
				// With the reset request, the next measuring job restarts minimum and maximum, so
				// the maximum equals the current value.
				values.ResetMinMaxRequest = true;
				c.Run(new ExtentedMeasuringJobClass(c.Device));
				Assert.Equal(values.GetValue(0), values.GetMaximum(0));
			}
		}

		[Fact]
		public void InternalValuesAreReadAndTheWriteValuesTakeEffect()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				InternalValuesClass internals = new InternalValuesClass();
				c.Run(new InitializeInternalValuesJobClass(c.Device, internals));
				Assert.Equal(new[] { "Temperature", "OpHours", "Supply" }, internals.ReadValuesList.Select(v => v.Caption));
				Assert.Equal(24.1, internals.ReadValuesList[2].Value);
				// The effect of writing 100 to the first write value is checked through the first
				// measured value, read by a separate measuring job.
				internals.WriteValuesList[0].Value = 100;
				c.Run(new TransmitInternalWriteValuesJobClass(c.Device, internals));
				c.Run(new ExtentedMeasuringJobClass(c.Device));
				Assert.InRange(c.Device.MeasuredValues.GetValue(0), 195, 205);
			}
		}

		[Fact]
		public void PasswordProtectionRefusesAWrongPasswordAndLockedWrites()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				PasswordManagerClass password = c.Device.PasswordManager;
				// Sets the mode, lets SetCommand build the command and appends the words with
				// spaces; ChangePassword with "abcd" and "wxyz" sends the command followed by
				// "abcd wxyz". It returns the device's result text.
				Func<PasswordModeEnum, string[], string> send = (mode, words) =>
				{
					password.Mode = mode;
					password.SetCommand();
					password.CommandData.Command = string.Join(" ", new[] { password.CommandData.Command }.Concat(words));
					c.Run(new TransmitCommandJobClass(c.Device, password.CommandData));
					return password.CommandData.ResultText;
				};
				Assert.Equal("Free", send(PasswordModeEnum.UserLeftResetRight, new string[0]));
				Assert.Equal("OK", send(PasswordModeEnum.ActivatePasswordProtection, new[] { "abcd" }));
				Assert.Equal("Lock", send(PasswordModeEnum.UserLeftResetRight, new string[0]));
				// Section 3 is received before the locked write, so the refusal comes from the
				// lock and not from a missing section.
				c.Run(new ReceiveSectionJobClass(c.Device, 3));
				Assert.Contains("Device is locked", c.Fail(new TransmitSectionDataJobClass(c.Device, 3)));
				Assert.Equal("Wrong password", send(PasswordModeEnum.Login, new[] { "dcba" }));
				Assert.Equal("OK", send(PasswordModeEnum.Login, new[] { "abcd" }));
				// After the right login the same write is accepted.
				c.Run(new TransmitSectionDataJobClass(c.Device, 3));
				Assert.Equal("OK", send(PasswordModeEnum.ChangePassword, new[] { "abcd", "wxyz" }));
				Assert.Equal("OK", send(PasswordModeEnum.DeactivatePasswordProtection, new[] { "wxyz" }));
				// An unknown command isn't a failed job: Run succeeds and the device answers in
				// ResultText.
				password.CommandData.Command = "Reboot";
				c.Run(new TransmitCommandJobClass(c.Device, password.CommandData));
				Assert.Equal("Unknown command", password.CommandData.ResultText);
			}
		}

		[Fact]
		public void TablesAreReceivedEditedSentAndKeptInCsv()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				c.Run(new InitializeTableJobClass(c.Device));
				TableManagerClass tables = c.Device.TableManager;
				Assert.Equal(new[] { "Linearization", "Limits" }, tables.TableList);
				c.Run(new ReceiveCompleteTableJobClass(c.Device, 0));
				Assert.Equal(6, tables.RowCount);
				Assert.Equal(100.3, tables.GetValue(1, 2));
				// The CSV is saved while cell (1, 2) holds 100.3; loading it after the device has
				// taken 100 restores 100.3 locally.
				string csv = Path.GetTempFileName();
				Assert.True(tables.SaveDataToFile(csv));
				tables.SetValue(100, 1, 2);
				c.Run(new TransmitTableDataJobClass(c.Device));
				c.Run(new ReceiveCompleteTableJobClass(c.Device, 0));
				Assert.Equal(100, tables.GetValue(1, 2));
				Assert.True(tables.LoadDataFromFile(csv));
				Assert.Equal(100.3, tables.GetValue(1, 2));
				File.Delete(csv);
			}
		}

		[Fact]
		public void I2cTunnelAndPassThroughReachTheDevicesBehind()
		{
			using (Library.DeviceJobCallsTests.Line c = Connected())
			{
				// A read through the I2C tunnel expects two bytes back, and both are checked.
				TransferI2cTunnelJobClass i2c = new TransferI2cTunnelJobClass(c.Device, Commands.I2cAddress, new List<byte> { Commands.ReadEeWord, EepromAddresses.MaterialNumberLow }, 2, 0);
				c.Run(i2c);
				Assert.Equal(new byte[] { 0x0E, 0x92 }, i2c.ReceivedData);
				ReceivePassThroughModePortCountJobClass ports = new ReceivePassThroughModePortCountJobClass(c.Device);
				c.Run(ports);
				Assert.Equal(2, ports.PortCount);
				// While pass-through mode on port 1 is active, the id comes from the device behind
				// that port; after exiting, the demo device answers again.
				c.Run(new EnterPassThroughModeJobClass(c.Device, 1, false));
				c.Run(new ReceiveIdJobClass(c.Device));
				Assert.Equal("EDS3446 V02.10", c.Device.Id.Value);
				c.Run(new ExitPassThroughModeJobClass(c.Device));
				c.Run(new ReceiveIdJobClass(c.Device));
				Assert.Equal("DEMO-DRNV01.00", c.Device.Id.Value);
			}
		}
	}
}
