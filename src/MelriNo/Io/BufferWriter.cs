/*
 * Writes integers, floats, booleans, strings and byte blocks to a writable stream in little-endian
 * order, or big-endian for the Swapped methods, in the layouts that BufferReaderClass reads back.
 * Multi-byte values are staged in a shared 8-byte buffer and sent by WriteInternalBuffer, while
 * single bytes go through WriteByte. Both add the bytes to a checksum while a section opened by
 * BeginCrc is active. WriteStartElement opens such a section and writes a 32-bit id computed from
 * the name. WriteEndElement closes the section and writes either the checksum or zero, so each
 * start must be closed by an end before the next start, or BeginCrc throws.
 */
using System;
using System.IO;
using System.Text;

namespace MelriNo.Io
{
	public class BufferWriterClass
	{
		private Stream stream;
		private bool useCrc;
		private byte[] buffer = new byte[sizeof(UInt64)];
		private Crc32Class crc = new Crc32Class();

		public BufferWriterClass(Stream stream)
		{
			if (!stream.CanWrite)
				throw new ArgumentException("the stream doesn't support writing.", "stream");
			this.stream = stream;
		}

		public bool IsCrcUsed
		{
			get
			{
				return useCrc;
			}
		}

		public void BeginCrc()
		{
			if (useCrc)
				throw new InvalidOperationException();
			useCrc = true;
			crc.Reset();
		}
		public uint GetCrc()
		{
			return crc.Value;
		}

		public void EndCrc(bool endCrc)
		{
			if (!useCrc)
				throw new InvalidOperationException();
			// The flag is cleared first, so the trailing value itself is not added to the
			// checksum. The reader does the same before comparing.
			useCrc = false;
			if (endCrc)
				WriteUInt32(crc.Value);
			else
				WriteUInt32(0);
		}

		public void CopyFrom(BufferReaderClass reader, int size)
		{
			for (int i = 0; i < size; i++)
				WriteByte(reader.ReadByte());
		}

		public void WriteByte(byte value)
		{
			if (useCrc)
				crc.UpdateByte(value);
			stream.WriteByte(value);
		}

		/// <summary>
		/// Only the first count bytes of the shared buffer are sent, so callers fill
		/// buffer[0..count-1] just before calling this.
		/// </summary>
		private void WriteInternalBuffer(int count)
		{
			if (useCrc)
			{
				for (int i = 0; i < count; i++)
					crc.UpdateByte(buffer[i]);
			}
			stream.Write(buffer, 0, count);
		}

		public void WriteUInt16(UInt16 value)
		{
			buffer[0] = (byte)value;
			buffer[1] = (byte)(value >> 8);
			WriteInternalBuffer(sizeof(UInt16));
		}

		public void WriteUInt16Swapped(UInt16 value)
		{
			buffer[0] = (byte)(value >> 8);
			buffer[1] = (byte)value;
			WriteInternalBuffer(sizeof(UInt16));
		}

		public void WriteUInt32(UInt32 value)
		{
			buffer[0] = (byte)value;
			buffer[1] = (byte)(value >> 8);
			buffer[2] = (byte)(value >> 16);
			buffer[3] = (byte)(value >> 24);
			WriteInternalBuffer(sizeof(UInt32));
		}

		public void WriteUInt32Swapped(UInt32 value)
		{
			buffer[0] = (byte)(value >> 24);
			buffer[1] = (byte)(value >> 16);
			buffer[2] = (byte)(value >> 8);
			buffer[3] = (byte)value;
			WriteInternalBuffer(sizeof(UInt32));
		}

		public void WriteUInt64(UInt64 value)
		{
			buffer[0] = (byte)value;
			buffer[1] = (byte)(value >> 8);
			buffer[2] = (byte)(value >> 16);
			buffer[3] = (byte)(value >> 24);
			buffer[4] = (byte)(value >> 32);
			buffer[5] = (byte)(value >> 40);
			buffer[6] = (byte)(value >> 48);
			buffer[7] = (byte)(value >> 56);
			WriteInternalBuffer(sizeof(UInt64));
		}

		public void WriteUInt64Swapped(UInt64 value)
		{
			buffer[0] = (byte)(value >> 56);
			buffer[1] = (byte)(value >> 48);
			buffer[2] = (byte)(value >> 40);
			buffer[3] = (byte)(value >> 32);
			buffer[4] = (byte)(value >> 24);
			buffer[5] = (byte)(value >> 16);
			buffer[6] = (byte)(value >> 8);
			buffer[7] = (byte)value;
			WriteInternalBuffer(sizeof(UInt64));
		}

		public void WriteSByte(SByte value)
		{
			WriteByte((byte)value);
		}

		public void WriteInt16(Int16 value)
		{
			WriteUInt16((ushort)value);
		}

		public void WriteInt16Swapped(Int16 value)
		{
			WriteUInt16Swapped((ushort)value);
		}

		public void WriteInt32(Int32 value)
		{
			WriteUInt32((uint)value);
		}

		public void WriteInt32Swapped(Int32 value)
		{
			WriteUInt32Swapped((uint)value);
		}

		public void WriteInt64(Int64 value)
		{
			WriteUInt64((ulong)value);
		}

		public void WriteInt64Swapped(Int64 value)
		{
			WriteUInt64Swapped((ulong)value);
		}

		public unsafe void WriteSingle(Single value)
		{
			// Writes the raw 32-bit pattern of the float, which ReadSingle reinterprets back.
			UInt32 temp = *(UInt32*)&value;
			WriteUInt32(temp);
		}

		public unsafe void WriteSingleSwapped(Single value)
		{
			UInt32 temp = *(UInt32*)&value;
			WriteUInt32Swapped(temp);
		}

		public unsafe void WriteDouble(Double value)
		{
            unchecked
            {
				// The bits are reinterpreted as Int64 and then cast to UInt64 inside unchecked, so
				// patterns with the sign bit set keep all 64 bits instead of overflowing.
				Int64 a = *(Int64*)&value;
    		    UInt64 temp = (UInt64)a;
            	WriteUInt64(temp);
            }
		}

		public unsafe void WriteDoubleSwapped(Double value)
		{
            unchecked
            {
				Int64 a = *(Int64*)&value;
            	UInt64 temp = (UInt64)a;
            	WriteUInt64Swapped(temp);
            }
		}

		public void WriteBoolean(bool value)
		{
			if (value)
				WriteByte(1);
			else
				WriteByte(0);
		}

		public void WriteBoolean32(bool value)
		{
			// Writes four bytes holding 1 or 0, which ReadBoolean32 reads back.
			if (value)
				WriteUInt32(1);
			else
				WriteUInt32(0);
		}

		public void WriteString(string value, StringStreamingEnum stringStreaming)
		{
			if (stringStreaming == StringStreamingEnum.TerminatedPadded8 || stringStreaming == StringStreamingEnum.UnterminatedPadded8 || stringStreaming == StringStreamingEnum.Fix16)
				throw new ArgumentException("Padding without length specification not allowed.", "stringStreaming");
			if (value == null)
				throw new ArgumentNullException("value");

			if (stringStreaming == StringStreamingEnum.Var8)
			{
				// Var8 writes the byte count as a 7-bit varint, then the UTF-8 bytes. An encoding
				// longer than 0x0FFFFFFF bytes makes Write7BitEncodedLength throw.
				byte[] buffer = new System.Text.UTF8Encoding().GetBytes(value);
				Write7BitEncodedLength(buffer.Length);
				WriteData(buffer, 0, buffer.Length);
			}
			else if (stringStreaming == StringStreamingEnum.Flex16)
			{
				// Flex16 writes a length prefix, the UTF-16 units and a zero terminator, plus one
				// zero padding unit when the count is even. This keeps the tail a multiple of four
				// bytes.
				int count = value.Length;
				this.WriteInt32(count);
				for (int i = 0; i < count; i++)
					this.WriteUInt16(value[i]);
				this.WriteUInt16(0); // terminating character
				if (count % 2 == 0)
					this.WriteUInt16(0); // paddingchar
			}
			else
			{
				// The 8-bit layouts keep only the low byte of each char. Unterminated8 writes
				// nothing after the characters, and Terminated8 gets its zero byte below.
				int count = value.Length;
				for (int i = 0; i < count; i++)
					this.WriteByte((byte)value[i]);
			}
	
			if (stringStreaming == StringStreamingEnum.Terminated8)
				this.WriteByte(0);
		}

		public void WriteString(string value, StringStreamingEnum stringStreaming, int length)
		{
			if (stringStreaming == StringStreamingEnum.Var8 || stringStreaming == StringStreamingEnum.Flex16)
				throw new FormatException("Dynamic string with length not allowed.");
			if (value == null)
				throw new ArgumentNullException("value");
			if (length < 0)
				throw new ArgumentException("length must be greater or equal 0", "length");

			if (stringStreaming == StringStreamingEnum.Fix16)
			{
				// Writes at most length chars, then a zero, then zeros up to length, so the field
				// always takes length+1 units. For example, "ab" with length 4 gives a b 0 0 0.
				int count = Math.Min(value.Length, length);
				for (int i = 0; i < count; i++)
					WriteUInt16(value[i]);
				WriteUInt16(0);
				for (; count < length; count++)
					WriteUInt16(0);
				return;
			}
			
			bool zeroTerminated = (stringStreaming == StringStreamingEnum.Terminated8 || stringStreaming == StringStreamingEnum.TerminatedPadded8);
			bool hasPadding = (stringStreaming == StringStreamingEnum.TerminatedPadded8 || stringStreaming == StringStreamingEnum.UnterminatedPadded8);

			int countCharacter;
			// Terminated layouts reserve one byte of length for the zero. TerminatedPadded8 with
			// "hello" and length 4 writes h e l 0, and with "hi" and length 8 it writes h i 0 plus
			// five zero padding bytes.
			if (zeroTerminated)
				countCharacter = Math.Min(value.Length, length-1);
			else
				countCharacter = Math.Min(value.Length, length);

			for (int i = 0; i < countCharacter; i++)
				WriteByte((byte)value[i]);

			if (zeroTerminated)
			{
				WriteByte(0);
				countCharacter++;
			}
			
			// Unpadded layouts stop here, so Terminated8 and Unterminated8 may write fewer than
			// length bytes.
			if (hasPadding)
			{
				for (;countCharacter < length; countCharacter++)
					WriteByte(0);
			}
		}

        public void WriteData(byte[] data, int offset, int count)
		{
			if (count < 0)
				throw new ArgumentException("count must be greater or equal 0.", "count");
			// The checksum covers data[offset..offset+count-1], the same range that is sent to the
			// stream.
			if (useCrc)
			{
				for (int i = 0; i < count; i++)
					crc.UpdateByte(data[i+offset]);
			}
			stream.Write(data, offset, count);
		}
		
		public void WriteDataSwapped(byte[] data, int count)
		{
			if (count < 0)
				throw new ArgumentException("count must be greater or equal 0.", "count");
			// Writes data[count-1] down to data[0] one byte at a time, so the checksum sees the
			// reversed order that is actually stored.
			for (int i = count-1; i >= 0; i--)
			{
				WriteByte(data[i]);
			}
		}

		public void WriteMemoryStream(MemoryStream memoryStream)
		{
			if (memoryStream == null)
				throw new ArgumentNullException("memoryStream");
			
			// Always writes the whole stream from position 0, whatever its current position. The
			// caller's position is restored afterwards.
			int length = (int)memoryStream.Length;
			WriteInt32(length);

			long oldPosition = memoryStream.Position;
			memoryStream.Position = 0;

			for (int i = 0; i < length; i++)
				WriteByte((byte)memoryStream.ReadByte());
			memoryStream.Position = oldPosition;
		}
		
		protected void Write7BitEncodedLength(int value)
		{
			const int kMaxBytes = 4;
			if (value < 0 || value > ((1 << 7 * kMaxBytes) - 1))
				throw new ArgumentOutOfRangeException("value", "Out of Range 0..0x0FFFFFFF");

			// Writes the low seven bits first, with the high bit set on every byte except the
			// last, so 300 is written as AC 02. The range check keeps the output to at most four
			// bytes.
			while (value >= 0x80)
			{
				WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			WriteByte((byte)value);
		}

		public void WriteStartElement(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			BeginCrc();
			// The id is written after BeginCrc, so it is part of the checksummed section, matching
			// ReadStartElement.
			uint nameId = Crc32Class.CalculateString16(name);
			WriteUInt32(nameId);
		}
		
		public void WriteEndElement(bool endCrc)
		{
			EndCrc(endCrc);
		}
	}
}
