/*
 * Adds byte timing, an unread-byte count and buffer discard to PortClass for serial ports.
 */
namespace MelriNo.Ports
{
	public abstract class SerialPortClass : PortClass
	{

		protected SerialPortClass()
			: base()
		{
		}

		public abstract double ByteTime { get; }

		public abstract int UnreadBytes { get; }

		public abstract void DiscardAll();

	}
}
