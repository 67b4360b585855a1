using System;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Measured values (with minimum and maximum) of the active channels of a device.
	/// </summary>
	public class MeasurementClass
	{
		private DeviceClass device;
		private List<ChannelMetaDataClass> channels = new List<ChannelMetaDataClass>();
		/// <summary>
		/// Empty arrays keep Count and the indexers consistent before the first Update.
		/// </summary>
		private double[] values = new double[0];
		private double[] minimums = new double[0];
		private double[] maximums = new double[0];

		/// <summary>
		/// Creates the measurement for the active channels of the device.
		/// </summary>
		public MeasurementClass(DeviceClass device)
		{
			this.device = device;
			// Allocates the arrays for the channels active now.
			Update();
		}

		/// <summary>Number of channels</summary>
		public int Count
		{
			get { return channels.Count; }
		}

		/// <summary>Whether the device sent another number of bytes than the channels need</summary>
		public bool HasSizeError { get; set; }

		/// <summary>Whether minimum and maximum are to be reset with the next request</summary>
		public bool ResetMinMaxRequest { get; set; }

		/// <summary>
		/// Takes over the active channels of the device, if they changed.
		/// </summary>
		public void Update()
		{
			List<ChannelMetaDataClass> active = new List<ChannelMetaDataClass>();
			// Without sensor info the measurement has zero channels.
			if (device.SensorInfo != null)
			{
				active.AddRange(device.SensorInfo.GetActiveChannelList());
			}
			// The same count with every active channel already present counts as unchanged, so the
			// old order and values are kept. A reordering of the same channels is not treated as a
			// change.
			if (active.Count != channels.Count || !active.TrueForAll(channels.Contains))
			{
				channels = active;
				values = new double[active.Count];
				minimums = new double[active.Count];
				maximums = new double[active.Count];
				// New arrays hold zeros, so Clear must mark them unknown.
				Clear();
			}
		}

		/// <summary>
		/// Sets all values to unknown.
		/// </summary>
		public void Clear()
		{
			for (int index = 0; index < channels.Count; index++)
			{
				// NaN means unknown, and Format turns it into "".
				values[index] = minimums[index] = maximums[index] = double.NaN;
			}
		}

		/// <summary>Channel of a value</summary>
		public ChannelMetaDataClass GetMetaData(int index)
		{
			// Indices follow the order of the channel list; an index out of range throws.
			return channels[index];
		}

		/// <summary>Sets a value</summary>
		public void SetValue(int index, double value)
		{
			values[index] = value;
		}

		/// <summary>Sets a minimum</summary>
		public void SetMinimum(int index, double value)
		{
			minimums[index] = value;
		}

		/// <summary>Sets a maximum</summary>
		public void SetMaximum(int index, double value)
		{
			maximums[index] = value;
		}

		/// <summary>Gets a value</summary>
		public double GetValue(int index)
		{
			return values[index];
		}

		/// <summary>Gets a minimum</summary>
		public double GetMinimum(int index)
		{
			return minimums[index];
		}

		/// <summary>Gets a maximum</summary>
		public double GetMaximum(int index)
		{
			return maximums[index];
		}

		/// <summary>A value with the decimals of its channel, "" if unknown</summary>
		public string GetFormattedValue(int index)
		{
			return Format(values[index], index);
		}

		/// <summary>A minimum with the decimals of its channel, "" if unknown</summary>
		public string GetFormattedMinimum(int index)
		{
			return Format(minimums[index], index);
		}

		/// <summary>A maximum with the decimals of its channel, "" if unknown</summary>
		public string GetFormattedMaximum(int index)
		{
			return Format(maximums[index], index);
		}

		/// <summary>Whether a channel has a minimum</summary>
		public bool HasMinimums()
		{
			return channels.Exists(channel => channel.HasMinimum);
		}

		/// <summary>Whether a channel has a maximum</summary>
		public bool HasMaximums()
		{
			return channels.Exists(channel => channel.HasMaximum);
		}

		/// <summary>
		/// Whether there is no measurement or it has no channels.
		/// </summary>
		public static bool IsNullOrEmpty(MeasurementClass measurement)
		{
			// Accepts null, so callers need no separate check.
			return measurement == null || measurement.Count == 0;
		}

		private string Format(double value, int index)
		{
			// Each value is formatted with the decimals of its own channel.
			return double.IsNaN(value) ? "" : value.Format(channels[index].Decimals);
		}
	}
}
