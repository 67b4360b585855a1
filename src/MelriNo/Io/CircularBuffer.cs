/*
 * Fixed-size byte ring buffer whose read and write indexes wrap to zero at the array end. One slot
 * is always left unused, so equal indexes mean empty, and a write index one step behind the read
 * index means full. A buffer of totalSize therefore holds at most totalSize-1 bytes.
 */
using System;
using System.IO;

namespace MelriNo.Io
{
	public class CircularBufferClass
	{
		private byte[] buffer;
		private int writePosition;
		private int readPosition;
		private int totalSize;
	
		public CircularBufferClass(int totalSize)
		{
			buffer = new byte[totalSize];
			this.totalSize = totalSize;
		}

		private int GetNextPosition(int position)
		{
			int i = position + 1;
			if (i >= totalSize)
				i = 0;
			return i;
		}

		public int TotalSize
		{
			get
			{
				return totalSize;
			}
		}

		public int UsedSize
		{
			get
			{
				int i = writePosition - readPosition;
				if (i < 0)
					i += totalSize;
				return i;
			}
		}

		/// <summary>
		/// This count includes the reserved slot, so an empty buffer reports totalSize. With size
		/// 8, read index 2 and write index 5, UsedSize is 3 and FreeSize is 5, of which 4 bytes can
		/// be written.
		/// </summary>
		public int FreeSize
		{
			get
			{
				int i = readPosition - writePosition;
				if (i <= 0)
					i += totalSize;
				return i;
			}
		}

		public bool IsFull
		{
			get
			{
				return (GetNextPosition(writePosition) == readPosition);
			}
		}

		public bool IsEmpty
		{
			get
			{
				return (readPosition == writePosition);
			}
		}

		public byte ReadUint8()
		{
			if (this.IsEmpty)
				throw new EndOfStreamException();

			byte result = buffer[readPosition];
			readPosition++;
			if (readPosition == buffer.Length)
				readPosition = 0;
			return result;
		}

		public sbyte ReadInt8()
		{
			return (sbyte)ReadUint8();
		}

		public void WriteUint8(byte value)
		{
			if (IsFull)
				throw new EndOfStreamException();
			buffer[writePosition] = value;
			writePosition++;
			if (writePosition == buffer.Length)
				writePosition = 0;
		}

		public void WriteInt8(sbyte value)
		{
			WriteUint8((byte)value); 
		}

		public int Read(byte[] data, int count)
		{
			// Copies into data starting at index 0 and returns how many bytes were available,
			// which may be fewer than count.
			int countRead = Math.Min(count, UsedSize);
			for (int i = 0; i < countRead; i++)
				data[i] = ReadUint8();
			return countRead;
		}

		public int Write(byte[] data, int count)
		{
			// Subtracts the reserved slot, so the loop never reaches the IsFull exception.
			int countWrite = Math.Min(count, FreeSize - 1);
			for (int i = 0; i < countWrite; i++)
				WriteUint8(data[i]);
			return countWrite;
		}

		/// <summary>
		/// Discards the contents by moving both indexes. The bytes themselves stay in the array.
		/// </summary>
		public void Reset()
		{
			writePosition = 0;
			readPosition = 0;
		}
	}
}
