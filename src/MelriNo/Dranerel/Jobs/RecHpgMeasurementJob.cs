/*
 * Requests the HPG measurement values in a single exchange and lets the device's HPG measurement
 * object parse the reply into itself.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job der die Messwerte vom Gerät abholt.
    /// </summary>
    public class ReceiveHpgMeasurementJobClass : JobClass
    {
        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        public ReceiveHpgMeasurementJobClass(DeviceClass device)
            : base(device) { }


        /// <summary>
        /// Abholen der Messwerte.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ReadingMeasuredValues;

            connection.Prepare(this.device, MessageNumberEnum.HpgMeasurementValues);
            connection.Transfer(2);

            try
            {
                // The measurement object is filled in place from the reply rather than replaced by
                // a new instance.
                device.HpgManager.Measurement.ReadFromBuffer(connection.Reader);
            }
            catch (Exception ex)
            {
                // Any parse exception becomes a UserException with the measured-value error text,
                // and the original is kept as the inner exception.
                throw new UserException(Texts.ReadingMeasuredValueError, ex);
            }
        }
    }
}
