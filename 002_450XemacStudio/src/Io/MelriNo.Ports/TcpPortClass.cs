using System.Net;
using System.Net.Sockets;
namespace MelriNo.Ports
{
	public sealed partial class TcpPortClass : PortClass
	{
		
		private Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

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
			}
		}
	}
}
