/*
 * Drives device jobs one after another over a serial line to a DeviceStandIn started for a named
 * sensor, and checks what each job reads back or changes. Each test opens a Line, which builds the
 * DeviceStandIn, opens a COM port on its PortName and hands that port to the device through a
 * BpConnectionClass. Jobs take that device in their constructor and run through Run or Fail.
 * Expected error messages come from Text, which reads the library's own resource classes, so they
 * match whatever language those resources hold. Disposing the Line ends the jobs, closes the port
 * and disposes the DeviceStandIn, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using MelriNo;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.TestBench;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Ports;
using MelriNo.ZbeP1Win;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.ZbeP1Win.LorsaRo;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Library
{
	/// <summary>
	/// Device jobs of the library that nothing in the repository calls, against the stand-in.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class DeviceJobCallsTests
	{
		/// <summary>a device on the stand-in's line, reached by its jobs as they are</summary>
		internal sealed class Line : IDisposable
		{
			/// <summary>
			/// Serves the other end of the line for the sensor named in the constructor; the tests
			/// use "dranerel", "eds81x", "eds4000", "hpg" and "none".
			/// </summary>
			private readonly DeviceStandIn standIn;
			public readonly DeviceClass Device = new DeviceClass();

			public Line(string sensor)
			{
				standIn = new DeviceStandIn(sensor);
				SerialPortClass port = PortManager.CreatePort<ComPortClass>();
				port.Open(new PortSettingsClass { PortName = standIn.PortName, BaudRate = 38400, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One });
				// Device reaches the open port only through this BpConnectionClass, so it must be
				// set before any job built on Device is executed.
				Device.Connection = new BpConnectionClass(port);
			}

			public void Run(JobClass job)
			{
				// ResultClass converts to bool for Assert.True; on failure the message joins
				// ErrorMessage and Details, so the job's reason shows in the test output.
				ResultClass result = job.Execute();
				Assert.True(result, result.ErrorMessage + " " + result.Details);
			}

			public string Fail(JobClass job)
			{
				// Asserts that the job fails and hands back its ErrorMessage, which the tests
				// compare with a text fetched by Text.
				ResultClass result = job.Execute();
				Assert.False(result);
				return result.ErrorMessage;
			}

			public void Dispose()
			{
				// Pending jobs are let end before the port closes, and the port closes before the
				// DeviceStandIn is disposed.
				DeviceStandIn.LetJobsEnd();
				Device.Connection.Port.Close();
				standIn.Dispose();
			}
		}

		internal static string Text(string resources, string key)
		{
			// Reads the static property named key, public or not, from the type resources +
			// ".Texts" in the jobs' assembly; for example Text("MelriNo.Dranerel.Jobs",
			// "TestStateError") looks in MelriNo.Dranerel.Jobs.Texts.
			return (string)typeof(JobClass).Assembly.GetType(resources + ".Texts").GetProperty(key, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
		}

		[Fact]
		public void PassThroughInitialisationCountsThePortsOfTheDevice()
		{
			using (Line line = new Line("dranerel"))
			{
				InitializePassThroughJobClass init = new InitializePassThroughJobClass(line.Device);
				line.Run(init);
				Assert.Equal(2, init.PortCount);
				Assert.Equal(2, line.Device.SensorInfo.ChannelCount);
				// the HPG sensor behind port 1 has no ports; nothing answers behind port 2
				line.Run(new EnterPassThroughModeJobClass(line.Device, 1, false));
				// The same init job is executed again after each mode change, and each run sets
				// PortCount and the device's SensorInfo anew.
				line.Run(init);
				Assert.Equal(0, init.PortCount);
				line.Run(new EnterPassThroughModeJobClass(line.Device, 2, false));
				line.Run(init);
				// The run behind port 2 still succeeds, but it leaves SensorInfo null.
				Assert.Null(line.Device.SensorInfo);
			}
		}

		[Fact]
		public void BusAddressIsReadBackAfterItWasSet()
		{
			using (Line line = new Line("dranerel"))
			{
				ReceiveBusAddressJobClass address = new ReceiveBusAddressJobClass(line.Device);
				// Before any write the device reports '+'. The same receive job runs again after
				// the transmit, so 'b' can only come from the new read.
				line.Run(address);
				Assert.Equal('+', address.BusAddress);
				line.Run(new TransmitBusAddressJobClass(line.Device, 'b'));
				line.Run(address);
				Assert.Equal('b', address.BusAddress);
			}
		}

		[Fact]
		public void TestBenchOptionsTakeEffectOnTheInputData()
		{
			using (Line line = new Line("dranerel"))
			{
				// The dialog preparation job runs before the manager is built and loaded from
				// IoGroup-7.xml in the Data folder beside the test binaries.
				line.Run(new PrepareTestBenchDialogJobClass(line.Device));
				TestBenchManagerClass bench = new TestBenchManagerClass(line.Device);
				line.Device.TestBenchManager = bench;
				Assert.True(bench.LoadFromXmlFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ParaBase", "xml", "IoGroup-7.xml")));
				bench.GetOutputChannel("AnalogOut").Data = "400";
				bench.GetDisplay("Display").Data = "";
				// The output 400 and an empty display are sent first. Only after the Simulation
				// flag goes out with the options is the Pressure input expected to read back that
				// 400.
				line.Run(new TransferTestBenchDataJobClass(line.Device));
				bench.GetFlagBit("Flags", "Simulation").SetValue(true);
				line.Run(new TransmitTestBenchOptionsJobClass(line.Device));
				line.Run(new ReceiveTestBenchInputDataJobClass(line.Device));
				Assert.Equal(400, bench.GetInputChannelValue("Pressure"));
				// outside the test state the device refuses the options
				line.Run(new TransmitTestStateJobClass(line.Device, false));
				Assert.Equal(Text("MelriNo.Dranerel.Jobs", "TestStateError"), line.Fail(new TransmitTestBenchOptionsJobClass(line.Device)));
			}
		}

		[Fact]
		public void IoLinkDeviceInformationParametersAndEvents()
		{
			using (Line line = new Line("eds81x"))
			{
				// The IO-Link connection is made first; the information, parameter and event jobs
				// below run on it.
				line.Run(new ConnectIoLinkJobClass(line.Device));
				ReceiveIoLinkDeviceInformationJobClass information = new ReceiveIoLinkDeviceInformationJobClass(line.Device);
				line.Run(information);
				// DeviceName is raw bytes, so the trailing NUL is part of the expected string.
				Assert.Equal("EDS 810-250\0", Encoding.ASCII.GetString(information.DeviceName));
				Assert.Equal("Mn921950", information.MaterialNumber);
				Assert.Equal(0x5C, information.PageInfos[8]);
				ReceiveIoLinkEventInformationsJobClass events = new ReceiveIoLinkEventInformationsJobClass(line.Device);
				line.Run(events);
				Assert.False(events.EventsOccurs);

				byte[] sp1 = { 1, 0, 0x08, 0x98, 0x00, 0xFA, 0x08, 0x98, 0x00, 0xFA, 0, 0, 0, 0 };
				List<TransmitIoddRequestJobClass> requests = new List<TransmitIoddRequestJobClass> { new TransmitIoddRequestJobClass(line.Device, 0x40, 0, "SP1", sp1) };
				// The request list is sent as one parameter job under the given name. Reading 0x40
				// back must give exactly the bytes written.
				line.Run(new TransmitIoLinkParametersJobClass(line.Device, requests, "Switch point 1"));
				ReceiveIoddRequestJobClass read = new ReceiveIoddRequestJobClass(line.Device, 0x40, 0, "SP1");
				line.Run(read);
				Assert.Equal(sp1, read.ReceivedData);
				// the device reports the changed parameters with an event (DS_UPLOAD_REQ), once
				line.Run(events);
				Assert.True(events.EventsOccurs);
				Assert.Equal(0xFF91, events.Events.Single().Code);
				line.Run(events);
				Assert.False(events.EventsOccurs);
				// A three-byte write to 0x41 named SP2 fails with the receive-size error text.
				Assert.Equal(Text("MelriNo.Dranerel.Jobs.ZbeP1", "RipjReceiveDataSizeError"), line.Fail(new TransmitIoddRequestJobClass(line.Device, 0x41, 0, "SP2", new byte[3])));
			}
		}

		[Fact]
		public void Eds4000RamWordsAreCopiedToTheEepromAndTheProgrammingCounterIsKept()
		{
			using (Line line = new Line("eds4000"))
			{
				Eds4kDeviceClass eds4k = new Eds4kDeviceClass(new SupportedDeviceManagerClass(), true);
				byte asic = Commands.I2cAddress;
				// switch point 1 (word 16) changed in the RAM only
				line.Run(new TransferI2cTunnelJobClass(line.Device, asic, new List<byte> { Commands.WriteRam1, 0x80, 0x40 }, 0, 0));
				ReceiveRamWordJobClass ram = new ReceiveRamWordJobClass(line.Device, asic, EepromAddresses.SwitchingPoint1);
				line.Run(ram);
				Assert.Equal(0x8040, ram.ReceivedDataSwapped);
				// Reads the whole image into eds4k and verifies its CRC, so the switching point
				// compared next comes from an image whose CRC checks.
				line.Run(new ReceiveDataJobClass(line.Device, asic, eds4k, 0, Eds4kDeviceClass.CompleteDataSize));
				line.Run(new ReceiveCrcJobClass(line.Device, asic, eds4k));
				Assert.True(eds4k.VerifyCrc());
				// The expected word is 0x8040 >> 5 = 0x0402 (32832 / 32 = 1026). Before the copy
				// the image must not hold it yet.
				Assert.NotEqual(0x8040 >> 5, BitConverter.ToUInt16(eds4k.GetSwitchingPointData(0), 0));
				line.Run(new CopyRamToEepromJobClass(line.Device, asic));
				line.Run(new ReceiveDataJobClass(line.Device, asic, eds4k, 0, Eds4kDeviceClass.CompleteDataSize));
				Assert.Equal(0x8040 >> 5, BitConverter.ToUInt16(eds4k.GetSwitchingPointData(0), 0));

				// InternalCalibrationData is not public, so it is reached by reflection. The
				// counter is set to 0x0102, sent, then zeroed locally, so a 0x0102 after the
				// receive can only come from the device.
				InternalCalibrationDataClass calibration = (InternalCalibrationDataClass)typeof(Eds4kDeviceClass).GetProperty("InternalCalibrationData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(eds4k);
				calibration.ProgrammingCounter = 0x0102;
				line.Run(new TransmitProgrammingCounterJobClass(line.Device, asic, eds4k));
				calibration.ProgrammingCounter = 0;
				line.Run(new ReceiveProgrammingCounterJobClass(line.Device, asic, eds4k));
				Assert.Equal(0x0102, calibration.ProgrammingCounter);
			}
		}

		[Fact]
		public void HpgConfigurableDeviceIsConnectedThroughTheZbeP1AndDisconnected()
		{
			using (Line line = new Line("hpg"))
			{
				// Connecting through the ZbeP1 makes Id the HPG device's id. After disconnecting,
				// a new id request gets the ZbeP1's own id again.
				line.Run(new ConnectHpgConfigurableDeviceJobClass(line.Device));
				Assert.Equal("EDS3446 V02.10", line.Device.Id.Value);
				line.Run(new DisconnectHpgConfigurableDeviceJobClass(line.Device));
				line.Run(new ReceiveIdJobClass(line.Device));
				Assert.Equal("ZBE P1  V01.00", line.Device.Id.Value);
			}
			using (Line line = new Line("none"))
			{
				// With nothing behind the line, connecting fails with a message that begins with
				// the not-connected text. The ZbeP1 still answers an id request afterwards.
				Assert.StartsWith(Text("MelriNo.Dranerel.Jobs.ZbeP1", "ErrorDeviceNotConnectedToHpg3k"), line.Fail(new ConnectHpgConfigurableDeviceJobClass(line.Device)));
				line.Run(new ReceiveIdJobClass(line.Device));
				Assert.Equal("ZBE P1  V01.00", line.Device.Id.Value);
			}
		}
	}
}
