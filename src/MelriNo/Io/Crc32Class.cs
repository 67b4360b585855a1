using System;

namespace MelriNo.Io
{
	/// <summary>
	/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) calculated byte by byte.
	/// </summary>
	public class Crc32Class
	{
		/// <summary>
		/// Built once and shared by all instances; each entry holds the CRC of one byte value after
		/// eight shift steps.
		/// </summary>
		private static readonly uint[] table = CreateTable();
		private uint register;

		public Crc32Class()
		{
			Reset();
		}

		/// <summary>
		/// the finished CRC of all bytes since the last reset
		/// </summary>
		public uint Value
		{
			// The complement is applied only on read, so Value can be read midway and updates can
			// still continue afterwards.
			get { return ~register; }
		}

		public void Reset()
		{
			register = 0xFFFFFFFF;
		}

		public void UpdateByte(byte value)
		{
			// The low byte of the register indexes the table, which handles eight bits per step,
			// LSB first.
			register = table[(register ^ value) & 0xFF] ^ (register >> 8);
		}

		/// <summary>
		/// CRC of the UTF-16 characters of a string, low byte first
		/// </summary>
		public static uint CalculateString16(string value)
		{
			Crc32Class crc = new Crc32Class();
			foreach (char c in value)
			{
				crc.UpdateByte((byte)c);
				crc.UpdateByte((byte)(c >> 8));
			}
			return crc.Value;
		}

		/// <summary>
		/// the CRC as hexadecimal text with "0x" prefix
		/// </summary>
		public override string ToString()
		{
			// X8 pads the value to eight digits, e.g. 0x0000ABCD.
			return "0x" + Value.ToString("X8");
		}

		private static uint[] CreateTable()
		{
			uint[] result = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				result[i] = c;
			}
			return result;
		}
	}
}
