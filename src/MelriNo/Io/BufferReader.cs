/*
 * Reads little-endian integers, floats, booleans, strings and raw byte blocks from a readable
 * stream, and reads big-endian values through the Swapped methods; it mirrors BufferWriterClass
 * byte for byte. Multi-byte values are filled into a shared 8-byte scratch buffer by
 * ReadInternalBuffer, and single bytes come through ReadByte or TryReadByte. All of these add each
 * byte they consume to a running checksum, but only while a section opened by BeginCrc is active.
 * ReadStartElement opens such a section and checks a 32-bit id derived from the element name.
 * ReadEndElement compares the four trailing bytes with the computed checksum or with zero.
 */
using System;
using System.IO;
using System.Text;

namespace MelriNo.Io
{
	public class BufferReaderClass
	{
		private Stream stream;
		private bool useCrc;
		/// <summary>
		/// Scratch space sized for the widest value, 8 bytes. Every multi-byte read overwrites it,
		/// so its contents hold only until the next read.
		/// </summary>
		private byte[] buffer = new byte[sizeof(UInt64)];
		private Crc32Class crc = new Crc32Class();
		/// <summary>
		/// Reused by the non-Var8 ReadString paths and cleared at the start of each call.
		/// </summary>
		private StringBuilder stringBuilder = new StringBuilder();

		public BufferReaderClass(Stream stream)
		{
			if (!stream.CanRead)
				throw new ArgumentException("the stream doesn't support reading.", "stream");
			this.stream = stream;
		}

		public int UnreadBytes
		{
			get
			{
				// Needs a stream that supports Length and Position. The difference between them is
				// truncated to int.
				return (int)(stream.Length - stream.Position);
			}
		}

		public bool IsCrcUsed
		{
			get
			{
				return useCrc;
			}
		}

		/// <summary>
		/// Only one checksum section can be open at a time, so a second BeginCrc before EndCrc
		/// throws. Reset starts the checksum afresh.
		/// </summary>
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

		public bool EndCrc()
		{
			if (!useCrc)
				throw new InvalidOperationException();
			// The flag is cleared before reading the stored value, so those four bytes are not
			// added to the checksum they are compared against.
			useCrc = false;
			return (crc.Value == ReadUInt32());
		}

		public byte ReadByte()
		{
			int b = stream.ReadByte();
			if (b == -1)
				throw new EndOfStreamException("End of stream reached");

			byte result = (byte)b;
			if (useCrc)
				crc.UpdateByte(result);
			return result;
		}

        /// <summary>
        /// Both bytes are read before either is checked. The checksum is updated only when both
        /// exist, and callers must ignore value when false is returned.
        /// </summary>
        private bool TryReadUInt16(out ushort value)
		{
			int p1 = stream.ReadByte();
			int p2 = stream.ReadByte();
			if (useCrc && p1 >= 0 && p2 >= 0)
			{
				crc.UpdateByte((byte)p1);
				crc.UpdateByte((byte)p2);
			}
            value = (ushort)((byte)p1 | (byte)p2 << 8);
			return (p1 >= 0 && p2 >= 0);
		}

		private bool TryReadByte(out byte value)
		{
			int b = stream.ReadByte();
			if (useCrc && b >= 0)
				crc.UpdateByte((byte)b);
			value = (byte)b;
			return (b >= 0);
		}

		private void ReadInternalBuffer(int count)
		{
			if (count <= 0)
				throw new ArgumentException("count must be greater then 0.", "count");
			
			int offset = 0, r = 0;
			// ReadByte already updates the checksum, so this path returns early and skips the
			// checksum loop below.
			if (count == 1)
			{
				buffer[0] = ReadByte();
				return;
			}
			// Stream.Read may return fewer bytes than asked, so this loops until count bytes are
			// in the buffer. A return of zero means the stream has ended.
			do
			{
				r = stream.Read(buffer, offset, count - offset);
				if (r == 0)
					throw new EndOfStreamException("End of stream reached");
				offset += r;
			}
			while (offset < count);
				
			// The checksum is updated only after the whole value has arrived, and in stream order.
			if (useCrc)
				for (int i = 0; i < count; i++)
					crc.UpdateByte(buffer[i]);
		}

		/// <summary>
		/// Copies byte by byte, so the checksums of both this reader and the writer see every
		/// copied byte.
		/// </summary>
		public void CopyTo(BufferWriterClass writer, int size)
		{
			for (int i = 0; i < size; i++)
				writer.WriteByte(ReadByte());
		}

		public UInt16 ReadUInt16()
		{
			ReadInternalBuffer(sizeof(UInt16));
			return (UInt16)(buffer[0] | buffer[1] << 8);
		}

		public UInt16 ReadUInt16Swapped()
		{
			ReadInternalBuffer(sizeof(UInt16));
			return (UInt16)(buffer[0] << 8 | buffer[1]);
		}

		public UInt32 ReadUInt32()
		{
			ReadInternalBuffer(sizeof(UInt32));
			return (UInt32)(buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24);
		}

		public UInt32 ReadUInt32Swapped()
		{
			ReadInternalBuffer(sizeof(UInt32));
			return (UInt32)(buffer[0] << 24 | buffer[1] << 16 | buffer[2] << 8 | buffer[3]);
		}

		public UInt64 ReadUInt64()
		{
			ReadInternalBuffer(sizeof(UInt64));
			// The low word comes first: bytes 01 00 00 00 02 00 00 00 give 0x0000000200000001.
			UInt32 lsb = (UInt32)(buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24);
			UInt32 msb = (UInt32)(buffer[4] | buffer[5] << 8 | buffer[6] << 16 | buffer[7] << 24);
			return ((UInt64)msb << 32 | (UInt64)lsb);
		}

		public UInt64 ReadUInt64Swapped()
		{
			ReadInternalBuffer(sizeof(UInt64));
			UInt32 msb = (UInt32)(buffer[0] << 24 | buffer[1] << 16 | buffer[2] << 8 | buffer[3]);
			UInt32 lsb = (UInt32)(buffer[4] << 24 | buffer[5] << 16 | buffer[6] << 8 | buffer[7]);
			return ((UInt64)msb << 32 | (UInt64)lsb);
		}

		public SByte ReadSByte()
		{
			return (SByte)ReadByte();
		}

		public Int16 ReadInt16()
		{
			return (Int16)ReadUInt16();
		}

		public Int16 ReadInt16Swapped()
		{
			return (Int16)ReadUInt16Swapped();
		}

		public Int32 ReadInt32()
		{
			return (Int32)ReadUInt32();
		}

		public Int32 ReadInt32Swapped()
		{
			return (Int32)ReadUInt32Swapped();
		}

		public Int64 ReadInt64()
		{
			return (Int64)ReadUInt64();
		}

		public Int64 ReadInt64Swapped()
		{
			return (Int64)ReadUInt64Swapped();
		}

		/// <summary>
		/// Reinterprets the 32 bits as a float without any numeric conversion, reversing
		/// BufferWriterClass.WriteSingle.
		/// </summary>
		public unsafe Single ReadSingle()
		{
			UInt32 temp = ReadUInt32();
			return *(Single*)&temp;
		}

		public unsafe Single ReadSingleSwapped()
		{
			UInt32 temp = ReadUInt32Swapped();
			return *(Single*)&temp;
		}

		public unsafe Double ReadDouble()
		{
			UInt64 temp = ReadUInt64();
			return *(Double*)&temp;
		}

		public unsafe Double ReadDoubleSwapped()
		{
			UInt64 temp = ReadUInt64Swapped();
			return *(Double*)&temp;
		}

		public bool ReadBoolean()
		{
			return (ReadByte() != 0);
		}

		/// <summary>
		/// Consumes four bytes, and any non-zero value counts as true.
		/// </summary>
		public bool ReadBoolean32()
		{
			return (ReadInt32() != 0);
		}

		public string ReadString(StringStreamingEnum stringStreaming)
		{
			// Padded and Fix16 layouts need a length, so only the overload that takes a length
			// accepts them.
			if (stringStreaming == StringStreamingEnum.TerminatedPadded8 || stringStreaming == StringStreamingEnum.UnterminatedPadded8 || stringStreaming == StringStreamingEnum.Fix16)
				throw new ArgumentException("Padding without length specification not allowed.", "stringStreaming");
			if (stringStreaming == StringStreamingEnum.Var8)
			{
				// The Var8 layout is a 7-bit varint byte count followed by that many UTF-8 bytes.
				int count = Read7BitEncodedLength();
				byte[] buffer = ReadData(count);
				return new System.Text.UTF8Encoding().GetString(buffer);
			}
			
			stringBuilder.Length = 0;
			if (stringStreaming == StringStreamingEnum.Flex16)
			{
				// The Flex16 layout is an Int32 char count, that many UTF-16 code units, one
				// terminator unit, and an extra padding unit when the count is even. The tail is
				// therefore always a multiple of four bytes: a count of 3 gives 3+1 = 4 units, and
				// a count of 2 gives 2+1+1 = 4 units.
				int count = ReadInt32();
				for (int i = 0; i < count; i++)
					stringBuilder.Append((char)ReadUInt16());
				ReadUInt16(); // terminating character;
				if (count % 2 == 0)
					ReadUInt16(); // paddingchar
				return stringBuilder.ToString();
			}

			if (stringStreaming == StringStreamingEnum.Terminated8 || stringStreaming == StringStreamingEnum.Unterminated8)
			{
				// Reads until a zero byte, which is consumed but not returned, or until the stream
				// ends. Each byte becomes the char with the same code, so the bytes are not
				// decoded as UTF-8.
				for (;;)
				{
					byte c;
					if (!TryReadByte(out c) || c == 0)
						break;
					stringBuilder.Append((char)c);
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		public string ReadString(StringStreamingEnum stringStreaming, int length)
		{
			if (stringStreaming == StringStreamingEnum.Var8 || stringStreaming == StringStreamingEnum.Flex16)
				throw new FormatException("Dynamic string length with length parameter not allowed.");
			if (length < 0)
				throw new ArgumentException("maxLength must be greater or equal 0", "maxLength");

			bool fix = (stringStreaming == StringStreamingEnum.TerminatedPadded8 || stringStreaming == StringStreamingEnum.UnterminatedPadded8 || stringStreaming == StringStreamingEnum.Fix16);

			stringBuilder.Length = 0;
			// Fix16 reads exactly length code units and keeps those before the first zero, then
			// reads one more padding unit. The writer emits length+1 units for this layout, so
			// "ab" with length 4 is stored as a b 0 0 0.
			if (stringStreaming == StringStreamingEnum.Fix16)
			{
				ushort c;
				bool beforeTerminator = true;
				for (int i = 0; i < length; i++)
				{
					if (!TryReadUInt16(out c))
						throw new EndOfStreamException("Error during read string");

					if (c == 0)
						beforeTerminator = false;
					if (beforeTerminator)
						stringBuilder.Append((char)c);
				}
				ReadUInt16(); // padding character
			}
			else
			{
				byte c;
				bool beforeTerminator = true;
				for (int i = 0; i < length; i++)
				{
					if (!TryReadByte(out c))
						throw new EndOfStreamException("Error during read string");

					// Padded layouts keep consuming all length bytes after the first zero, while
					// unpadded ones stop right after it. For example, a padded field of length 5
					// holding h i 0 0 0 yields "hi" with all 5 bytes consumed.
					if (c == 0)
					{
						beforeTerminator = false;
						if (!fix)
							break;
					}
					if (beforeTerminator)
						stringBuilder.Append((char)c);					
				}
			}
			return stringBuilder.ToString();
		}

		public byte[] ReadData(int count)
		{
			if (count < 0)
				throw new ArgumentException("count must be greater or equal 0.", "count");
			// On a seekable stream, input that is too short is rejected before any byte is
			// consumed or added to the checksum.
			if (stream.CanSeek && count > stream.Length - stream.Position)
				throw new EndOfStreamException("End of stream reached");
			// Without Length the size cannot be checked up front, so bytes are gathered one at a
			// time. On a short stream, ReadByte throws partway through.
			if (!stream.CanSeek)
			{
				MemoryStream data = new MemoryStream();
				for (int i = 0; i < count; i++)
					data.WriteByte(ReadByte());
				return data.ToArray();
			}
			
			byte[] buffer = new byte[count];
			for (int i = 0; i < count; i++)
				buffer[i] = ReadByte();
			return buffer;
		}

		public byte[] ReadDataSwapped(int count)
		{
			if (count < 0)
				throw new ArgumentException("count must be greater or equal 0.", "count");
			
			byte[] buffer = ReadData(count);
			// Returns the same bytes in reverse order, undoing BufferWriterClass.WriteDataSwapped.
			Array.Reverse(buffer);
			return buffer;
		}

        public MemoryStream ReadMemoryStream()
		{
			int length = ReadInt32();
            // Reads the Int32 length prefix written by WriteMemoryStream. The returned stream
            // wraps the bytes read and is not writable.
            return new MemoryStream(ReadData(length), false);
		}

		private int Read7BitEncodedLength()
		{
			int result = 0, shift = 0;
			byte b;

			do
			{
				// Accepts at most four bytes (28 bits), matching the writer's 0x0FFFFFFF limit, so
				// a fifth continuation byte throws. For example, AC 02 decodes to 0x2C + (2 << 7)
				// = 300.
				if (shift == 28) 
					throw new FormatException("Bad 7 Bit-Length");
				b = ReadByte();
				result |= (b & 0x7f) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);
			return result;
		}

		public void ReadStartElement(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			// The checksum starts before the name id is read, so the element's checksum covers the
			// id bytes.
			BeginCrc();
			uint nameId = Crc32Class.CalculateString16(name);
			if (ReadUInt32() != nameId)
				throw new InvalidDataException("Invalid Starttag: " + name);
		}

		public void ReadEndElement(bool endCrc)
		{
			// When endCrc is true, the trailing four bytes must equal the checksum computed since
			// ReadStartElement. Otherwise they must be zero, which is what
			// BufferWriterClass.EndCrc(false) writes.
			if (endCrc)
			{
				if (!EndCrc())
					throw new InvalidDataException("Invalid End-Crc");
			}
			else
			{
				if (ReadUInt32() != 0)
					throw new InvalidDataException("Invalid End-Crc");
			}
		}
	}
}
