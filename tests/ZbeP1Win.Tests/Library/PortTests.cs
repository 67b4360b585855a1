/*
 * Checks that PortManager makes the port class matching each settings kind. It also checks that a
 * TCP port built from loopback settings exchanges bytes with a local TcpListener and, with no
 * listener, fails to open with the library's message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelriNo;
using MelriNo.Ports;
using Xunit;

namespace ZbeP1Win.Tests.Library
{
	public class PortTests
	{
		private static PortSettingsClass TcpSettings(int portNumber)
		{
			return new PortSettingsClass { Kind = PortSettingsClass.KindEnum.TcpIp, IPAddress = IPAddress.Loopback, PortNumber = portNumber };
		}

		[Fact]
		public void PortsAreMadeAfterTheirSettings()
		{
			Assert.IsType<ComPortClass>(PortManager.CreatePort(new PortSettingsClass { Kind = PortSettingsClass.KindEnum.Com }));
			Assert.IsType<HartComPortClass>(PortManager.CreatePort(new PortSettingsClass { Kind = PortSettingsClass.KindEnum.HartModem }));
			// Only the class is checked here, and no port is opened, so the port number is
			// arbitrary.
			Assert.IsType<TcpPortClass>(PortManager.CreatePort(TcpSettings(1)));
		}

		[Fact]
		public void TcpPortExchangesBytesWithTheServerItsSettingsName()
		{
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Task<byte[]> server = Task.Run(() =>
			{
				using (Socket client = listener.AcceptSocket())
				{
					byte[] request = new byte[3];
					int read = 0;
					// Receive can return fewer bytes than asked for, so it loops until all three
					// are in.
					while (read < 3)
					{
						read += client.Receive(request, read, 3 - read, SocketFlags.None);
					}
					// The answer goes out in two sends, so ReceiveData has to gather the three
					// bytes across them.
					client.Send(new byte[] { 9, 8 });
					client.Send(new byte[] { 7 });
					return request;
				}
			});

			PortClass port = PortManager.CreatePort(TcpSettings(((IPEndPoint)listener.LocalEndpoint).Port));
			port.ReadWriteTimeout = 5000;
			Assert.True(port.Open(TcpSettings(((IPEndPoint)listener.LocalEndpoint).Port)));
			// Offset 1 and count 3 send the bytes 1, 2 and 3, which the server returns as its
			// request.
			port.TransmitData(new byte[] { 0, 1, 2, 3 }, 1, 3);
			byte[] answer = new byte[3];
			port.ReceiveData(answer, 0, 3);

			Assert.Equal(new byte[] { 1, 2, 3 }, server.Result);
			Assert.Equal(new byte[] { 9, 8, 7 }, answer);
			// the server has closed: no endless wait for more bytes
			Assert.Throws<IOException>(() => port.ReceiveData(answer, 0, 1));
			port.Close();
			listener.Stop();
		}

		[Fact]
		public void TcpPortWithNoServerReportsThatThePortDoesNotExist()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Starting and stopping a listener yields a port number on which nothing listens.
			int free = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			PortClass port = PortManager.CreatePort(TcpSettings(free));
			ResultClass result = port.Open(TcpSettings(free));
			Assert.False(result);
			Assert.False(port.IsOpen);
			Assert.Equal("Port doesn't exist", result.ErrorMessage);
		}
	}
}
