using System;

namespace MelriNo.Dranerel.Device.ZbeP1
{
	/// <summary>
	/// IO-Link event reported by the ZBE P1: qualifier and event code.
	/// </summary>
	public class EventDataClass
	{
		/// <summary>
		/// Creates the event from its 3 bytes: qualifier, code (big endian).
		/// </summary>
		public EventDataClass(byte[] eventData)
		{
			Qualifier = eventData[0];
			// The code is big endian. For bytes { q, 0x18, 0x02 } the Code is 0x1802. Fewer than 3
			// bytes throws, and extra bytes are ignored.
			Code = (ushort)((eventData[1] << 8) | eventData[2]);
		}

		/// <summary>Event qualifier</summary>
		public byte Qualifier { get; private set; }

		/// <summary>Event code</summary>
		public ushort Code { get; private set; }
	}
}
