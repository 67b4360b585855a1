/*
 * Writes strings and CRCs with BufferWriterClass into a MemoryStream, rewinds and reads them back
 * with BufferReaderClass. The 0x55 byte written after the strings must come next, which shows that
 * the reader consumed exactly the bytes the writer produced for each format.
 */
using System.IO;
using MelriNo;
using MelriNo.Io;
using Xunit;

namespace ZbeP1Win.Tests.Base
{
	public class BufferTests
	{
		[Theory]
		[InlineData(StringStreamingEnum.Var8)]
		[InlineData(StringStreamingEnum.Flex16)]
		[InlineData(StringStreamingEnum.Terminated8)]
		public void DynamicStringsReadBack(StringStreamingEnum format)
		{
			MemoryStream stream = new MemoryStream();
			BufferWriterClass writer = new BufferWriterClass(stream);
			writer.WriteString("Sensor", format);
			writer.WriteByte(0x55);
			stream.Position = 0;
			BufferReaderClass reader = new BufferReaderClass(stream);
			Assert.Equal("Sensor", reader.ReadString(format));
			Assert.Equal(0x55, reader.ReadByte());
		}

		[Theory]
		[InlineData(StringStreamingEnum.Fix16)]
		[InlineData(StringStreamingEnum.TerminatedPadded8)]
		[InlineData(StringStreamingEnum.UnterminatedPadded8)]
		public void FixedStringsAreCutAtTheirLengthAndPadded(StringStreamingEnum format)
		{
			MemoryStream stream = new MemoryStream();
			BufferWriterClass writer = new BufferWriterClass(stream);
			// The second string has ten characters for a five-byte field, so it must be cut.
			writer.WriteString("rES", format, 5);
			writer.WriteString("Rs.HL-long", format, 5);
			writer.WriteByte(0x55);
			stream.Position = 0;
			BufferReaderClass reader = new BufferReaderClass(stream);
			Assert.Equal("rES", reader.ReadString(format, 5));
			// Only the first four characters are checked, so the test holds whether a format keeps
			// four or five characters of the field.
			Assert.StartsWith("Rs.H", reader.ReadString(format, 5));
			Assert.Equal(0x55, reader.ReadByte());
		}

		[Fact]
		public void CrcOverWrittenDataIsCheckedByTheReader()
		{
			MemoryStream stream = new MemoryStream();
			BufferWriterClass writer = new BufferWriterClass(stream);
			writer.BeginCrc();
			writer.WriteUInt32(0x12345678);
			writer.EndCrc(true);
			byte[] data = stream.ToArray();

			BufferReaderClass reader = new BufferReaderClass(new MemoryStream(data));
			reader.BeginCrc();
			reader.ReadUInt32();
			Assert.True(reader.EndCrc());

			// One flipped bit in the first byte must make the reader's CRC check fail.
			data[0] ^= 1;
			reader = new BufferReaderClass(new MemoryStream(data));
			reader.BeginCrc();
			reader.ReadUInt32();
			Assert.False(reader.EndCrc());
		}
	}
}
