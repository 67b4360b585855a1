using System;
using System.IO;
using MelriNo.Io;

namespace MelriNo.Recording
{
	/// <summary>
	/// A recording file of a DRANEREL device: its header (starting with the Int32 size of the recording data) and its data.
	/// </summary>
	public class DranerelLogClass
	{
		/// <summary>Name of the element the binary stream holds the recording in</summary>
		public const string ElementName = "DranerelLog";

		private byte[] header = new byte[0];
		private byte[] data = new byte[0];

		/// <summary>Start of the recording</summary>
		public DateTime StartTime { get; set; }

		/// <summary>Name of the recording file</summary>
		public string Name { get; set; }

		/// <summary>Number of the recording file</summary>
		public int Number { get; set; }

		/// <summary>Id of the device that recorded</summary>
		public string SensorId { get; set; }

		/// <summary>Size of the recording data given in the header</summary>
		public int RecordingDataSize { get; private set; }

		/// <summary>
		/// Reads the header as sent by the device.
		/// </summary>
		public ResultClass ReadHeaderFromBuffer(BufferReaderClass reader)
		{
			if (reader.UnreadBytes < 4)
			{
				return new ResultClass("Recording header too short");
			}
			// Everything left in the reader becomes the header, so the reader must end where the
			// header ends. The data size comes from the header's first four bytes.
			header = reader.ReadData(reader.UnreadBytes);
			// BitConverter reads the Int32 in the machine's byte order.
			RecordingDataSize = BitConverter.ToInt32(header, 0);
			// A negative size is refused, so ReadDataFromBuffer never asks for a negative count. A
			// size of 0 gives empty data.
			return RecordingDataSize >= 0 ? true : new ResultClass("Invalid recording data size " + RecordingDataSize);
		}

		/// <summary>
		/// Reads the recording data as sent by the device.
		/// </summary>
		public ResultClass ReadDataFromBuffer(BufferReaderClass reader)
		{
			// Call this after ReadHeaderFromBuffer. Until then RecordingDataSize is 0 and no data
			// is read.
			if (reader.UnreadBytes < RecordingDataSize)
			{
				return new ResultClass("Recording data too short");
			}
			data = reader.ReadData(RecordingDataSize);
			return true;
		}

		/// <summary>
		/// Writes the recording as one element with check sum: name, number, sensor id, start time, header, data.
		/// </summary>
		public void SaveToBinaryStream(Stream stream)
		{
			BufferClass content = new BufferClass();
			content.Writer.WriteString(Name, StringStreamingEnum.Var8);
			content.Writer.WriteInt32(Number);
			content.Writer.WriteString(SensorId, StringStreamingEnum.Var8);
			content.Writer.WriteInt64(StartTime.Ticks);
			// The header goes before the data, so a reader of this element has to take the two
			// streams in this order.
			content.Writer.WriteMemoryStream(new MemoryStream(header));
			content.Writer.WriteMemoryStream(new MemoryStream(data));

			BufferWriterClass writer = new BufferWriterClass(stream);
			writer.WriteStartElement(ElementName);
			writer.WriteMemoryStream(content.Stream);
			writer.WriteEndElement(true);
		}
	}
}
