/*
 * Reads minimum and maximum values by requesting menu items one at a time, alternating a min entry
 * and its max entry. Each reply goes to MeasurementDataClass before the next request.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Reads the minimum and maximum values of an HPG configurable device from its menu items "Lo.x" and "Hi.x".
	/// </summary>
	public class ReceiveHpgMinMaxValuesJobClass : JobClass
	{
		private MeasurementDataClass measurementData;
		/// <summary>
		/// Paired by index with minEntryIds, so it needs at least as many entries.
		/// </summary>
		private int[] minEntryIds;
		private int[] maxEntryIds;

		public ReceiveHpgMinMaxValuesJobClass(DeviceClass device, MeasurementDataClass measurementData, int[] minEntryIds, int[] maxEntryIds) : base(device)
		{
			this.measurementData = measurementData;
			this.minEntryIds = minEntryIds;
			this.maxEntryIds = maxEntryIds;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.RhmmvStartProgress;
			progressValue = 0;

			try
			{
				// Empty arrays send no request.
				for (int i = 0; i < minEntryIds.Length; i++)
				{
					ReadMenuItem(connection, minEntryIds[i]);
					// The reply must be consumed before ReadMenuItem prepares the next message.
					measurementData.ReadMinValueFromBuffer(connection.Reader);
					ReadMenuItem(connection, maxEntryIds[i]);
					measurementData.ReadMaxValueFromBuffer(connection.Reader);
				}
			}
			catch (Exception ex)
			{
				throw new UserException(Texts.RhmmvError, ex);
			}

			progressValue = 1;
			progressText = Texts.RhmmvFinishProgress;
		}

		private void ReadMenuItem(BpConnectionClass connection, int entryId)
		{
			connection.Prepare(device, MessageNumberEnum.HpgMenuItem);
			// The entry id is sent as one byte, so ids above 255 keep only their low byte.
			connection.Writer.WriteByte((byte)entryId);
			connection.Transfer(2);
		}
	}
}
