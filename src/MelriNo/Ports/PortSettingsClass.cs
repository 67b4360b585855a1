/*
 * Describes one serial, HART modem or TCP/IP connection as plain properties. PortManager reads
 * them to pick a port type, and each port's InternalOpen reads them to configure itself. Serial
 * and HART settings round-trip through Ini under a caller-given section and key prefix. ToString
 * produces the text PortClass keeps.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Text;
using static MelriNo.Io.ApplicationSettings;
namespace MelriNo.Ports
{

	public class PortSettingsClass
	{

		#region Enums

		public enum KindEnum
		{
			None = 0,
			Com = 1,
			TcpIp = 2,
			HartModem = 3,
			/// <summary>
			/// Aliases share the values of Com and HartModem, so they compare equal, and ToString
			/// on such a value may return either name.
			/// </summary>
			Serial = Com,
			SerialHart = HartModem
		}

		#endregion

		public PortSettingsClass()
		{
			// New objects start with five preamble bytes, the same default used when reading HART
			// settings.
			this.PreambleByteCount = 5;
		}

		#region generals

		public KindEnum Kind { get; set; }

		#endregion

		#region serial related

		public Int32 BaudRate { get; set; }

		public String PortName { get; set; }

		public System.IO.Ports.Parity Parity { get; set; }

		public System.IO.Ports.StopBits StopBits { get; set; }

		public int DataBits { get; set; }

		public int PreambleByteCount { get; set; }

		#endregion

		#region tcpIp related

		public IPAddress IPAddress { get; set; }

		public int PortNumber { get; set; }
		
		#endregion

		// ReSharper disable once InconsistentNaming
		public void WriteToApplicationSettings(string sectionName, string prefix)
		{
			// Keys are the prefix plus a fixed name, so prefix "Main" gives "MainKind",
			// "MainBaudrate" and so on. Kinds other than Com and HartModem select the section and
			// write nothing.
			Ini.SelectSection(sectionName);

			if (this.Kind == KindEnum.Com)
			{
				Ini.WriteString(prefix + "Kind", "Serial");
				Ini.WriteString(prefix + "PortName", this.PortName);
				Ini.WriteInt32(prefix + "Baudrate", this.BaudRate);
				Ini.WriteString(prefix + "Parity", this.Parity.ToString());
				Ini.WriteInt32(prefix + "DataBits", this.DataBits);
				Ini.WriteString(prefix + "StopBits", this.StopBits.ToString());
			}
			else if (this.Kind == KindEnum.HartModem)
			{
				Ini.WriteString(prefix + "Kind", "Serial-HART");
				Ini.WriteString(prefix + "PortName", this.PortName);
				Ini.WriteInt32(prefix + "Baudrate", this.BaudRate);
				Ini.WriteString(prefix + "Parity", this.Parity.ToString());
				Ini.WriteInt32(prefix + "DataBits", this.DataBits);
				Ini.WriteString(prefix + "StopBits", this.StopBits.ToString());
				Ini.WriteInt32(prefix + "PreambleByteCount", this.PreambleByteCount);
			}
		}

		// ReSharper disable once InconsistentNaming
		public void ReadFromApplicationSettings(string sectionName, string prefix)
		{
			Ini.SelectSection(sectionName);

			// A missing Kind reads as "Serial", so an empty section yields COM defaults: empty
			// port name, 9600 baud, no parity, 8 data bits and one stop bit. Any other kind text
			// sets only Kind to None and leaves the other properties unchanged.
			string kind = Ini.ReadString(prefix + "Kind", "Serial");
			if (kind == "Serial")
			{
				this.Kind = KindEnum.Com;

				this.PortName = Ini.ReadString(prefix + "PortName", "");
				this.BaudRate = Ini.ReadInt32(prefix + "Baudrate", 9600);
				this.Parity = Ini.ReadEnum<Parity>(prefix + "Parity", Parity.None);
				this.DataBits = Ini.ReadInt32(prefix + "DataBits", 8);
				this.StopBits = Ini.ReadEnum<StopBits>(prefix + "StopBits", StopBits.One);
			}
			else if (kind == "Serial-HART")
			{
				this.Kind = KindEnum.HartModem;

				this.PortName = Ini.ReadString(prefix + "PortName", "");
				this.BaudRate = Ini.ReadInt32(prefix + "Baudrate", 1200);
				this.Parity = Ini.ReadEnum<Parity>(prefix + "Parity", Parity.Odd);
				this.DataBits = Ini.ReadInt32(prefix + "DataBits", 8);
				this.StopBits = Ini.ReadEnum<StopBits>(prefix + "StopBits", StopBits.One);
				this.PreambleByteCount = Ini.ReadInt32(prefix + "PreambleByteCount", 5);
			}
			else this.Kind = KindEnum.None;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (this.Kind == KindEnum.Com)
			{
				sb.Append(PortName);
				sb.Append(": ");
				sb.Append(BaudRate);
				sb.Append(" Baud");
				// Framing text is added only when it differs from 8N1. For example, COM3 at 19200
				// baud with even parity gives "COM3: 19200 Baud, Even Parity, 8 DataBits, One
				// StopBits". TcpIp and None give an empty string.
				if (Parity != Parity.None || DataBits != 8 || StopBits != StopBits.One)
				{
					sb.Append(", ");
					sb.Append(Parity.ToString());
					sb.Append(" Parity");
					sb.Append(", ");
					sb.Append(DataBits);
					sb.Append(" DataBits");
					sb.Append(", ");
					sb.Append(StopBits.ToString());
					sb.Append(" StopBits");
				}
			}
			else if (this.Kind == KindEnum.HartModem)
			{
				sb.Append("HART-Modem - ");
				sb.Append(PortName);
				sb.Append(": ");
				sb.Append(BaudRate);
				sb.Append(" Baud");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Kind is always Com, so the preamble count is stored but PortManager builds a plain
		/// ComPortClass from these settings.
		/// </summary>
		public static PortSettingsClass CreateSerialSettingsClass(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, int preambleByteCount)
		{
			return new PortSettingsClass
			{
				Kind = PortSettingsClass.KindEnum.Com,
				PortName = portName,
				BaudRate = baudRate,
				Parity = parity,
				DataBits = dataBits,
				StopBits = stopBits,
				PreambleByteCount = preambleByteCount
			};
		}

	}

}
