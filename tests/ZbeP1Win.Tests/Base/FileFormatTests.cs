/*
 * Round-trips a generated 100-byte image through Intel HEX and S-record files and checks a CRC
 * over part of it. It then exercises the CSV helpers, an INI file that is saved and loaded again,
 * an INI text without a section that is refused, and XML written to a stream and read back. Each
 * test instance gets its own temporary folder. The constructor creates it and Dispose deletes it
 * with its contents, so files from one test never meet another's.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MelriNo;
using MelriNo.Graphic;
using MelriNo.Io;
using Xunit;

namespace ZbeP1Win.Tests.Base
{
	public class FileFormatTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "zbetest-" + Guid.NewGuid().ToString("N"));

		public FileFormatTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private static BinaryDataClass CreateImage()
		{
			BinaryDataClass image = new BinaryDataClass();
			// Each byte is i*7 cut to a byte, so the values wrap: i 40 gives 280, stored as 24.
			// The data is placed at address 0x1000, which the loads and CRC ranges below rely on.
			image.FromBase64(Convert.ToBase64String(Enumerable.Range(0, 100).Select(i => (byte)(i * 7)).ToArray()), 0x1000);
			return image;
		}

		[Fact]
		public void IntelHexRoundTripKeepsDataAndCrc()
		{
			BinaryDataClass image = CreateImage();
			string path = Path.Combine(folder, "image.hex");
			Assert.True(image.SaveToIntelHex(path));

			BinaryDataClass loaded = new BinaryDataClass();
			// Reads 100 bytes from 0x1000 with 0xFF as the fill value, the same range the image
			// was created with, so the content comparison can succeed.
			Assert.True(loaded.LoadFromIntelHex(path, 0x1000, 100, 0xFF));
			Assert.True(loaded.IsContentEqual(image));
			Assert.Equal(image.CalcCrc(0x1000, 0x1010), loaded.CalcCrc(0x1000, 0x1010));
			// A range shifted by one byte must give another CRC, so the equal CRCs above cannot
			// come from a constant result.
			Assert.NotEqual(image.CalcCrc(0x1000, 0x1010), image.CalcCrc(0x1001, 0x1011));
		}

		[Fact]
		public void LoadingAMissingHexFileReportsIt()
		{
			ResultClass result = new BinaryDataClass().LoadFromIntelHex(Path.Combine(folder, "missing.hex"), 0, 10, 0xFF);
			Assert.False(result);
			// A missing file gives a false result whose message names the file.
			Assert.Contains("missing.hex", result.ErrorMessage);
		}

		[Fact]
		public void SRecordFileHasValidChecksums()
		{
			string path = Path.Combine(folder, "image.s19");
			Assert.True(CreateImage().SaveToSRecord(path));

			// Blank lines, such as one left by a trailing line break, are skipped; every other
			// line must pass the checks below, whatever its record type.
			string[] lines = File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
			Assert.Contains(lines, l => l.StartsWith("S1"));
			foreach (string line in lines)
			{
				// Drops the two-character record type and parses the rest as hex pairs: count,
				// address, data and checksum.
				byte[] bytes = Enumerable.Range(0, (line.Length - 2) / 2).Select(i => Convert.ToByte(line.Substring(2 + 2 * i, 2), 16)).ToArray();
				// The count byte covers all bytes after itself.
				Assert.Equal(bytes.Length - 1, bytes[0]);
				// An S-record checksum is the ones' complement of the low byte of the sum of
				// count, address and data, so adding it in makes the low byte 0xFF.
				Assert.Equal(0xFF, bytes.Aggregate(0, (sum, b) => sum + b) & 0xFF);
			}
		}

		[Fact]
		public void CsvParserSplitsAtTheDelimiter()
		{
			Assert.Equal(3, CsvParserClass.CountCsvValues(';', "a;b;c"));
			// Parts are counted from zero, so index 1 is the middle value.
			Assert.Equal("b", CsvParserClass.GetCsvPart(';', "a;b;c", 1));
		}

		[Fact]
		public void IniFileIsSavedAndLoadedAgain()
		{
			IniFileClass ini = new IniFileClass();
			ini.FilePath = Path.Combine(folder, "settings.ini");
			Assert.True(ini.SelectSection("UsedPorts"));
			ini.WriteString("P01PortName", "/dev/ttyS0");
			ini.WriteDouble("Factor", 2.5);
			Assert.True(ini.SaveToFile());

			IniFileClass loaded = new IniFileClass();
			loaded.FilePath = ini.FilePath;
			Assert.True(loaded.LoadFromFile());
			Assert.True(loaded.SelectSection("UsedPorts"));
			Assert.Equal("/dev/ttyS0", loaded.ReadString("P01PortName", ""));
			Assert.Equal(2.5, loaded.ReadDouble("Factor", 0));

			// After the selected section is deleted, writing a key must still succeed and be
			// readable again.
			loaded.DeleteSection("UsedPorts");
			Assert.True(loaded.WriteString("P01PortName", "/dev/ttyS1"));
			Assert.Equal("/dev/ttyS1", loaded.ReadString("P01PortName", ""));
		}

		[Fact]
		public void IniWithoutSectionIsRefusedWithItsMessage()
		{
			// A key line before any section header is refused, with a message that starts with
			// "Ini-File:".
			ResultClass result = new IniClass().LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("Name=1\r\n")));
			Assert.False(result);
			Assert.StartsWith("Ini-File:", result.ErrorMessage);
		}

		[Fact]
		public void XmlTextIsWrittenAndReadBack()
		{
			MemoryStream stream = new MemoryStream();
			Assert.True(XmlWriterClass.SaveToTextStream(stream, writer =>
			{
				writer.WriteStartElement("Root", false);
				// The angle brackets must be escaped on writing and restored on reading.
				writer.WriteStringElement("Name", "ZBE <P1>");
				writer.WriteInt32Element("Count", -42);
				writer.WriteRectangleElement("Area", new RectangleStruct(1, 2, 3.5f, 4));
				writer.WriteEndElement(false);
			}));

			string name = null;
			int count = 0;
			RectangleStruct area = new RectangleStruct();
			Assert.True(XmlReaderClass.LoadFromTextStream(new MemoryStream(stream.ToArray()), reader =>
			{
				reader.ReadStartElement("Root", false);
				name = reader.ReadStringElement("Name");
				count = reader.ReadInt32Element("Count");
				area = reader.ReadRectangleElement("Area");
				reader.ReadEndElement(false);
			}));
			Assert.Equal("ZBE <P1>", name);
			Assert.Equal(-42, count);
			// Width is the one fractional member of the rectangle, so it shows that float values
			// survive the text form.
			Assert.Equal(3.5f, area.Width);
		}

		[Fact]
		public void XmlTextReadsEmptyElementsWithAttributes()
		{
			int[] values = new int[2];
			// Self-closing Item elements must be read with the same start and end calls as
			// elements that have an end tag.
			Assert.True(XmlReaderClass.LoadFromTextStream(new MemoryStream(Encoding.UTF8.GetBytes("<Root><Item Value=\"1\"/><Item Value=\"2\"/></Root>")), reader =>
			{
				reader.ReadStartElement("Root", false);
				for (int i = 0; i < 2; i++)
				{
					reader.ReadStartElement("Item", false);
					values[i] = reader.ReadInt32Attribute("Value");
					reader.ReadEndElement(false);
				}
				reader.ReadEndElement(false);
			}));
			Assert.Equal(new[] { 1, 2 }, values);
		}
	}
}
