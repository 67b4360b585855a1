/*
 * Keeps a static list of ports made through the generic factory, and a second factory that picks a
 * port type from settings.
 */
using System.Collections.Generic;

namespace MelriNo.Ports
{
	public static class PortManager
	{

		private static List<PortClass> ports = new List<PortClass>();

		// ReSharper disable once UnusedMember.Global
		public static IList<PortClass> Ports
		{
			// Callers get a read-only view, and only CreatePort<T> and RemovePort change the list.
			get { return ports.AsReadOnly(); }
		}

		private static List<T> GetPorts<T>() where T : PortClass
		{
			List<T> res = new List<T>();
			foreach (PortClass p in ports)
			{
				T tp = p as T;
				if (tp != null)
				{
					res.Add(tp);
				}
			}

			return res;
		}

		public static T CreatePort<T>() where T : PortClass, new()
		{
			T port = new T();

			ports.Add(port);

			return port;
		}

		/// <summary>
		/// Unlike the generic overload, the port built here is neither added to the list nor
		/// opened. None and any unhandled kind return null.
		/// </summary>
		public static PortClass CreatePort(PortSettingsClass settings)
		{
			PortClass res;

			switch (settings.Kind)
			{
				case PortSettingsClass.KindEnum.Com:
					res = new ComPortClass();
					break;
				case PortSettingsClass.KindEnum.TcpIp:
					res = new TcpPortClass();
					break;
				case PortSettingsClass.KindEnum.HartModem:
					res = new HartComPortClass(settings.PreambleByteCount);
					break;
				default:
					res = null;
					break;
			}

			return res;
		}

		// ReSharper disable once UnusedMethodReturnValue.Global
		public static bool RemovePort(PortClass port)
		{
			return ports.Remove(port);
		}

	}

}
