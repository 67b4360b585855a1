/*
 * Requests the current measured values of an HPG configurable device in one message and lets
 * MeasurementDataClass parse the reply from the connection's reader.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Reads the measured values and switch states of an HPG configurable device.
	/// </summary>
	public class ReceiveHpgMeasuredValuesJobClass : JobClass
	{
		private MeasurementDataClass measurementData;

		public ReceiveHpgMeasuredValuesJobClass(DeviceClass device, MeasurementDataClass measurementData) : base(device)
		{
			this.measurementData = measurementData;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.RhmvStartProgress;
			progressValue = 0;

			try
			{
				connection.Prepare(device, MessageNumberEnum.HpgMeasurementValues);
				connection.Transfer(2);
				// Parsing is inside the try, so a malformed reply is reported the same way as a
				// failed transfer.
				measurementData.ReadFromBuffer(connection.Reader);
			}
			catch (Exception ex)
			{
				// Every exception becomes a UserException with the original kept as inner
				// exception.
				throw new UserException(Texts.RhmvError, ex);
			}

			progressValue = 1;
			progressText = Texts.RhmvFinishProgress;
		}
	}
}
