using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Dranerel.Device.TestBench;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// A DRANEREL device: its connection, the data the jobs read from it and the managers of its parts.
	/// </summary>
	public class DeviceClass
	{
		/// <summary>
		/// Creates an unconnected device.
		/// </summary>
		public DeviceClass()
		{
			// Only the id and the text, section and password managers are created here.
			// InternalId, BootloaderId, State, SensorInfo, HpgManager and the remaining managers
			// stay null until set.
			Address = '+';
			ClassNumber = -1;
			Features = FeaturesEnum.None;
			Id = new IdClass();
			TextManager = new TextManagerClass();
			// The section manager keeps a reference back to this device.
			SectionManager = new SectionManagerClass(this);
			PasswordManager = new PasswordManagerClass();
		}

		/// <summary>Connection the jobs use, null if not connected</summary>
		public ConnectionClass Connection { get; set; }

		/// <summary>Bus address sent in every request</summary>
		public char Address { get; set; }

		/// <summary>Maximum packet size of the device, 0 if unknown</summary>
		public int SupportedPacketSize { get; set; }

		/// <summary>Device id</summary>
		public IdClass Id { get; set; }

		/// <summary>Internal device id</summary>
		public IdClass InternalId { get; set; }

		/// <summary>Id of the boot loader</summary>
		public IdClass BootloaderId { get; set; }

		/// <summary>Device class from the signature (see DeviceClassEnum), -1 if unknown</summary>
		public int ClassNumber { get; set; }

		/// <summary>Features of the device</summary>
		public FeaturesEnum Features { get; set; }

		/// <summary>Sensor type from the signature</summary>
		public byte SensorType { get; set; }

		/// <summary>Material number from the signature</summary>
		public uint MaterialNumber { get; set; }

		/// <summary>Serial number from the signature</summary>
		public uint SerialNumber { get; set; }

		/// <summary>Serial number addition from the signature</summary>
		public string SerialAddition { get; set; }

		/// <summary>Last read device state</summary>
		public StateClass State { get; set; }

		/// <summary>Sensor information (channels), null if the device has none</summary>
		public SensorInfoClass SensorInfo { get; set; }

		/// <summary>Last read measured values</summary>
		public MeasurementClass MeasuredValues { get; set; }

		/// <summary>Texts of the device</summary>
		public TextManagerClass TextManager { get; private set; }

		/// <summary>HPG menus and measurement, null if the device is no HPG device</summary>
		public HpgManagerClass HpgManager { get; set; }

		/// <summary>Configuration sections and groups</summary>
		public SectionManagerClass SectionManager { get; private set; }

		/// <summary>Test bench</summary>
		public TestBenchManagerClass TestBenchManager { get; set; }

		/// <summary>Firmware update</summary>
		public FirmwareUpdateManagerClass FirmwareUpdateManager { get; set; }

		/// <summary>Internal tables</summary>
		public TableManagerClass TableManager { get; set; }

		/// <summary>Password handling</summary>
		public PasswordManagerClass PasswordManager { get; private set; }

		/// <summary>Entries of the recording directory</summary>
		public List<FileEntryClass> RecordingDirectoryEntries { get; set; }

		/// <summary>
		/// Whether the device has all of the given features.
		/// </summary>
		public bool HasFeatures(FeaturesEnum features)
		{
			// Every requested bit must be set. With Features = A | B, HasFeatures(A) is true but
			// HasFeatures(A | C) is false.
			return (Features & features) == features;
		}

		/// <summary>
		/// The signature as one line.
		/// </summary>
		public string GetSignature()
		{
			// With class 3, sensor type 7, material 1234, serial 56 and addition "B", this gives
			// "3/7 1234 56B". A null addition is formatted as empty, and an unread device gives
			// "-1/0 0 0".
			return String.Format("{0}/{1} {2} {3}{4}", ClassNumber, SensorType, MaterialNumber, SerialNumber, SerialAddition);
		}
	}
}
