using System;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Channels of a smart sensor.
	/// </summary>
	public class SensorInfoClass
	{
		private List<ChannelMetaDataClass> channels = new List<ChannelMetaDataClass>();

		/// <summary>Number of channels</summary>
		public int ChannelCount
		{
			get { return channels.Count; }
		}

		/// <summary>The channels</summary>
		public IList<ChannelMetaDataClass> Channels
		{
			// This is the live list, so callers can add or remove channels without going through
			// AddChannel.
			get { return channels; }
		}

		/// <summary>
		/// Adds a channel.
		/// </summary>
		public void AddChannel(ChannelMetaDataClass channel)
		{
			channels.Add(channel);
		}

		/// <summary>
		/// The active channels.
		/// </summary>
		public IEnumerable<ChannelMetaDataClass> GetActiveChannelList()
		{
			// FindAll returns a copy. Later changes to Active or to the channel list do not show
			// in it.
			return channels.FindAll(channel => channel.Active);
		}
	}
}
