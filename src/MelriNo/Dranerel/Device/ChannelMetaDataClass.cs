using System;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Description of a measurement channel of a sensor.
	/// </summary>
	public class ChannelMetaDataClass
	{
		/// <summary>
		/// Creates a channel with empty texts.
		/// </summary>
		public ChannelMetaDataClass()
		{
			// The texts start empty rather than null. Number stays 0 until set, although channels
			// count from 1.
			Name = "";
			Unit = "";
			Path = "";
			Comment = "";
		}

		/// <summary>Name of the channel</summary>
		public string Name { get; set; }

		/// <summary>Unit of the values</summary>
		public string Unit { get; set; }

		/// <summary>Path of the channel</summary>
		public string Path { get; set; }

		/// <summary>Comment</summary>
		public string Comment { get; set; }

		/// <summary>Decimal places of the values</summary>
		public int Decimals { get; set; }

		/// <summary>Measuring range</summary>
		public RangeStruct Range { get; set; }

		/// <summary>Data type the values are sent in</summary>
		public ChannelDataTypeEnum DataType { get; set; }

		/// <summary>Whether the channel is active</summary>
		public bool Active { get; set; }

		/// <summary>Whether the device sends a minimum</summary>
		public bool HasMinimum { get; set; }

		/// <summary>Whether the device sends a maximum</summary>
		public bool HasMaximum { get; set; }

		/// <summary>Number of the channel, from 1</summary>
		public int Number { get; set; }
	}
}
