using System;

namespace MelriNo.Io
{
	/// <summary>
	/// CRC-16 (CCITT polynomial 0x1021, start value 0xFFFF) calculated byte by byte.
	/// </summary>
	public class Crc16Class
	{
		/// <summary>
		/// There is no reset and no final XOR, so Value returns the raw register.
		/// </summary>
		private ushort register = 0xFFFF;

		public ushort Value
		{
			get { return register; }
		}

		public void UpdateByte(byte value)
		{
			// The byte goes into the high half and bits are shifted out MSB first, so this variant
			// is not reflected.
			register ^= (ushort)(value << 8);
			for (int i = 0; i < 8; i++)
				register = ((register & 0x8000) != 0) ? (ushort)((register << 1) ^ 0x1021) : (ushort)(register << 1);
		}
	}
}
