/*
 * Opens a serial port fixed at 1200 baud with odd parity, ignoring the configured baud rate and
 * parity, and sends a run of 0xFF preamble bytes ahead of every transmitted block.
 */
using System.IO.Ports;
namespace MelriNo.Ports
{
	public sealed class HartComPortClass : ComPortClass
	{
		
		private int preambleByteCount;

		public HartComPortClass(int preambleByteCount)
			: base()
		{
			this.preambleByteCount = preambleByteCount;
		}

		protected override ResultClass InternalOpen(PortSettingsClass settings)
		{
			basePort.PortName = settings.PortName;

			basePort.BaudRate = 1200;
			basePort.StopBits = settings.StopBits;
			basePort.Parity = Parity.Odd;
			basePort.DataBits = settings.DataBits;

			this.ReadWriteTimeout = 2000; //[ms]

			// Unlike ComPortClass, failures from Open reach the caller as exceptions and are not
			// folded into the result.
			this.basePort.Open();

			return true;
		}

		private void TransmitPreamble()
		{
			byte[] preamble = new byte[this.preambleByteCount];
			for (int i = 0; i < this.preambleByteCount; i++) preamble[i] = 0xFF;
			this.basePort.Write(preamble, 0, this.preambleByteCount);
		}

		protected override void InternalTransmitData(byte[] data, int offset, int count)
		{
			TransmitPreamble();
			base.InternalTransmitData(data, offset, count);
		}

	}

}
