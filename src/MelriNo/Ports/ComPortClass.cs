/*
 * Drives a physical serial port through the System.IO.Ports.SerialPort held in basePort, filling
 * in the open, close, read and write hooks that PortClass calls. InternalOpen copies the line
 * settings onto the port and reports open failures through a ResultClass. InternalReOpen reopens
 * with whatever settings basePort still holds, and subclasses change basePort directly.
 */
using System;
using System.IO;
using System.IO.Ports;
namespace MelriNo.Ports
{

	public class ComPortClass : SerialPortClass
	{
		/// <summary>
		/// Starts with COM1, 9600 baud, 8N1 values, which InternalOpen overwrites before the port
		/// is opened.
		/// </summary>
		protected System.IO.Ports.SerialPort basePort = new System.IO.Ports.SerialPort("COM1", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);

		public ComPortClass()
			: base()
		{
		}

		protected override void InternalReOpen()
		{
			this.basePort.Open();
		}

		protected override ResultClass InternalOpen(PortSettingsClass settings)
		{
			basePort.PortName = settings.PortName;

			basePort.BaudRate = settings.BaudRate;
			basePort.StopBits = settings.StopBits;
			basePort.Parity = settings.Parity;
			basePort.DataBits = settings.DataBits;
		    basePort.ReadBufferSize = 100000;

			this.ReadWriteTimeout = 2000; //[ms]

			ResultClass res = true;

			// Failures are sorted by exception type: IOException maps to the not-exist text,
			// InvalidOperationException to already-open, and anything else to the general error.
			try
			{
				basePort.Open();
			}
			catch (IOException ioEx)
			{
				res.AssignException(Texts.PortNotExistError, ioEx);
			}
			catch (InvalidOperationException ioEx)
			{
				res.AssignException(Texts.PortAlreadyOpenError, ioEx);
			}
			catch (Exception ex)
			{
				res.AssignException(Texts.PortError, ex);
			}

			return res;
		}

		protected override void InternalClose()
		{
			this.basePort.Close();
		}

		protected override void InternalTransmitData(byte[] data, int offset, int count)
		{
			this.basePort.Write(data, offset, count);
		}

		protected override int InternalReceiveData(byte[] data, int offset, int count)
		{
			return this.basePort.Read(data, offset, count);
		}

		public override double ByteTime
		{
			get
			{
				// Counts ten bit times per byte, whatever the parity or stop bits, so 9600 baud
				// gives 10 / 9600 ≈ 0.00104 s.
				return 10.0 / this.basePort.BaudRate;
			}
		}

		public override int UnreadBytes
		{
			get
			{
				return basePort.BytesToRead;
			}
		}

		public override int ReadWriteTimeout
		{
			get { return this.basePort.ReadTimeout; }
			set
			{
				basePort.ReadTimeout = value;
				basePort.WriteTimeout = value;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			this.basePort.Dispose();
		}

		public override void DiscardAll()
		{
			this.basePort.DiscardInBuffer();
			this.basePort.DiscardOutBuffer();
		}
	}

}
