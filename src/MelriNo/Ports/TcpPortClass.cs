/*
 * Implements a port over a TCP stream socket to the address and port number in the settings, using
 * loopback when no address is given. A closed Socket cannot reconnect, so every open or reopen
 * builds a fresh socket, applies the stored timeout again and connects to the saved endpoint.
 * Socket timeouts are rethrown as TimeoutException, the same exception SerialPort uses.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
namespace MelriNo.Ports
{
	public sealed partial class TcpPortClass : PortClass
	{
		
		private Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

		/// <summary>
		/// Stays -1 until a timeout is set, and the socket treats -1 as no timeout.
		/// </summary>
		private int timeout = -1;

		private IPEndPoint ip = new IPEndPoint(IPAddress.Loopback, 8080);

		public override int ReadWriteTimeout
		{
			get
			{
				return this.timeout;
			}
			set
			{
				this.timeout = value;
				this.socket.SendTimeout = value;
				this.socket.ReceiveTimeout = value;
			}
		}

		protected override ResultClass InternalOpen(PortSettingsClass settings)
		{
			this.ip = new IPEndPoint(settings.IPAddress ?? IPAddress.Loopback, settings.PortNumber);
			ResultClass res = true;
			try
			{
				InternalReOpen();
			}
			catch (SocketException ex)
			{
				res.AssignException(Texts.PortNotExistError, ex);
			}
			catch (InvalidOperationException ex)
			{
				res.AssignException(Texts.PortAlreadyOpenError, ex);
			}
			catch (Exception ex)
			{
				res.AssignException(Texts.PortError, ex);
			}
			return res;
		}

		protected override void InternalClose()
		{
			if (this.socket.Connected)
				this.socket.Shutdown(SocketShutdown.Both);
			this.socket.Close();
		}

		protected override void InternalReOpen()
		{
			// a closed socket can not connect again
			this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			this.ReadWriteTimeout = this.timeout;
			this.socket.Connect(this.ip);
		}

		protected override void InternalTransmitData(byte[] data, int offset, int count)
		{
			try
			{
				this.socket.Send(data, offset, count, SocketFlags.None);
			}
			catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
			{
				throw new TimeoutException(ex.Message, ex);
			}
		}

		protected override int InternalReceiveData(byte[] data, int offset, int count)
		{
			int received;
			try
			{
				received = this.socket.Receive(data, offset, count, SocketFlags.None);
			}
			catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
			{
				throw new TimeoutException(ex.Message, ex);
			}
			// Zero bytes for a nonzero request means the peer closed the connection. Throwing here
			// keeps PortClass.ReceiveData from looping forever.
			if (received == 0 && count > 0)
				throw new IOException(Texts.PortError);
			return received;
		}
	}
}
