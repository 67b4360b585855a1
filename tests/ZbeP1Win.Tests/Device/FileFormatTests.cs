/*
 * Checks the device file formats. A two-column table is saved as CSV and loaded back. A firmware
 * update file is built from platform and firmware settings and read again. A device recording is
 * imported, saved and reloaded, and a damaged copy of it is rejected. Each test instance works in
 * its own temporary directory, which the constructor creates and Dispose removes with its
 * contents.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using MelriNo;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;
using MelriNo.Recording;
using Xunit;

namespace ZbeP1Win.Tests.Device
{
	public class FileFormatTests : IDisposable
	{
		readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public FileFormatTests()
		{
			Directory.CreateDirectory(directory);
		}

		public void Dispose()
		{
			Directory.Delete(directory, true);
		}

		/// <summary>
		/// Builds a table manager from three buffers in order: the table names, then the column
		/// layout, then the raw data. The layout has a 14-character caption chosen by the caller as
		/// Int16 and "Count" as Uint8. The data holds two rows: 125 and 3, then -20 and 4.
		/// </summary>
		static TableManagerClass CreateTable(string firstCaption)
		{
			TableManagerClass table = new TableManagerClass();
			BufferClass buffer = new BufferClass();
			// Two names separated by a semicolon, so TableCount is 2 below.
			buffer.Writer.WriteString("Limits;Offsets", StringStreamingEnum.Raw, 14);
			buffer.ResetPosition();
			table.InitFromBuffer(buffer.Reader);

			buffer = new BufferClass();
			buffer.Writer.WriteString(firstCaption, StringStreamingEnum.Raw, 14);
			buffer.Writer.WriteByte((byte)DialogElementEnum.Int16);
			buffer.Writer.WriteByte(1);
			buffer.Writer.WriteString("Count", StringStreamingEnum.Raw, 14);
			buffer.Writer.WriteByte((byte)DialogElementEnum.Uint8);
			buffer.Writer.WriteByte(0);
			buffer.ResetPosition();
			table.ReadTableInformationFromBuffer(buffer.Reader, 1);

			buffer = new BufferClass();
			buffer.Writer.WriteInt16(125);
			buffer.Writer.WriteByte(3);
			buffer.Writer.WriteInt16(-20);
			buffer.Writer.WriteByte(4);
			buffer.ResetPosition();
			table.ReadDataFromBuffer(buffer.Reader);
			return table;
		}

		[Fact]
		public void TableCsvIsLoadedBackOnlyIntoATableOfTheSameColumns()
		{
			TableManagerClass table = CreateTable("Pressure");
			Assert.Equal(2, table.TableCount);
			PathClass path = new PathClass(Path.Combine(directory, "table.csv"));
			Assert.True(table.SaveDataToFile(path));

			// Overwrites column 0 of both rows, so the load below has to restore them.
			table.SetValue(0, 0, 0);
			table.SetValue(0, 1, 1);
			Assert.True(table.LoadDataFromFile(path));
			// GetValue takes column then row. The raw Int16 125 reads back as 12.5 and -20 as
			// -2.0, while the Uint8 value 4 stays 4.0.
			Assert.Equal(12.5, table.GetValue(0, 0), 6);
			Assert.Equal(-2.0, table.GetValue(0, 1), 6);
			Assert.Equal(4.0, table.GetValue(1, 1), 6);

			// A table whose first column has a different caption refuses the file.
			Assert.False(CreateTable("Force").LoadDataFromFile(path));

			string file = Path.Combine(directory, "table.csv");
			string[] lines = File.ReadAllLines(file, Encoding.Default);
			// Cuts the third line down to its first field, splitting at the current culture's list
			// separator; a file with such a short line must be refused.
			lines[2] = lines[2].Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0])[0];
			File.WriteAllLines(file, lines, Encoding.Default);
			Assert.False(table.LoadDataFromFile(path));
		}

		[Fact]
		public void FirmwareUpdateFileIsLoadedBackWithItsDigest()
		{
			PlatformSettingsClass platform = PlatformSettingsClass.GetInstance();
			platform.Clear();
			platform.ProcedureId = 1;
			platform.PlatformId = 7;
			// Slot 0 starts at 0x1000; the file is named after platform 7, which the firmware
			// settings below refer to.
			platform.SetStartAddress(0, 0x1000);
			Assert.True(platform.SaveToFile(new PathClass(Path.Combine(directory, "Platform-7.xml"))));

			string binPath = Path.Combine(directory, "fw.bin");
			// A four-byte image whose byte 2 is 3, which is checked after loading.
			File.WriteAllBytes(binPath, new byte[] { 1, 2, 3, 4 });
			FirmwareSettingsClass settings = FirmwareSettingsClass.GetInstance();
			settings.Clear();
			settings.FirmwareName = "EDS810";
			settings.PlatformId = 7;
			settings.Version = 1;
			settings.Release = 2;
			settings.SetHexFile(0, new PathClass(binPath));
			settings.OutputPath = new PathClass(Path.Combine(directory, "out"));

			FirmwareUpdateFileClass file = new FirmwareUpdateFileClass();
			// The trailing separator marks the path as the directory that holds Platform-7.xml.
			Assert.True(file.LoadFromConfiguration(settings, new PathClass(directory + Path.DirectorySeparatorChar)));
			Assert.True(file.SaveToFile());

			// The file is expected in the test directory, with a name built from the firmware name
			// and from the version and release, each written with two digits.
			string path = Path.Combine(directory, "EDS810_V01_R02.hefwf");
			FirmwareUpdateFileClass loaded = new FirmwareUpdateFileClass();
			Assert.True(loaded.LoadFromFile(new PathClass(path)));
			// The device id is expected as the firmware name padded to eight characters, followed
			// by V01.02.
			Assert.Equal("EDS810  V01.02", loaded.DeviceId);
			Assert.Equal(7, loaded.PlatformId);
			Assert.Equal(1, loaded.GetBinaryDataCount());
			Assert.Equal(3, loaded.GetBinarayDataList()[0][2]);
			Assert.False(loaded.GetHasCrc(0));

			// Once the Platform attribute in the saved text is changed from 7 to 8, the file must
			// no longer load.
			File.WriteAllText(path, File.ReadAllText(path).Replace("Platform=\"7\"", "Platform=\"8\""));
			Assert.False(new FirmwareUpdateFileClass().LoadFromFile(new PathClass(path)));
		}

		[Fact]
		public void DeviceRecordingIsImportedAndADamagedOneOnlyWhenAccepted()
		{
			DranerelLogClass log = new DranerelLogClass { Name = "Rec", Number = 3, SensorId = "EDS810  V01.02" };
			// The header is read before any data.
			Assert.True(log.ReadHeaderFromBuffer(new BufferClass(new byte[] { 3, 0, 0, 0, 0x55 }).Reader));
			// Two zero bytes are refused as data; the three bytes below are accepted.
			Assert.False(log.ReadDataFromBuffer(new BufferClass(new byte[2]).Reader));
			Assert.True(log.ReadDataFromBuffer(new BufferClass(new byte[] { 9, 8, 7 }).Reader));
			MemoryStream stream = new MemoryStream();
			log.SaveToBinaryStream(stream);

			RecordingClass recording = new RecordingClass();
			recording.ImportBinary(stream);
			recording.FilePath = new PathClass(Path.Combine(directory, "Rec-00003.rec"));
			Assert.True(recording.SaveToFile());
			Assert.True(new RecordingClass { FilePath = recording.FilePath }.LoadFromFile());

			byte[] damaged = stream.ToArray();
			// Flips every bit of the middle byte.
			damaged[damaged.Length / 2] ^= 0xFF;
			string damage = null;
			// The handler keeps the message and returns false, which declines the damaged
			// recording, so the import must throw.
			recording.ImportedRecordingDamaged += (sender, message) => { damage = message; return false; };
			Assert.Throws<UserException>(() => recording.ImportBinary(new MemoryStream(damaged)));
			Assert.NotNull(damage);
		}
	}
}
