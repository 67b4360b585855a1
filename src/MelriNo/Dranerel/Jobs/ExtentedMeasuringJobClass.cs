/*
 * Reads measured values and, while the device reports a size error, re-reads the device
 * information and then the measurement, giving up after three measurement reads.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class ExtentedMeasuringJobClass : MultiJobClass
    {
        public ExtentedMeasuringJobClass(
            DeviceClass device) : 
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            embeddedJob = new ReceiveMeasurementJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            // Counts measurement reads: the first read makes 1, retries raise it to 2 and 3, and a
            // size error after the third read raises it to 4 and throws.
            int count = 1;
            while (device.MeasuredValues.HasSizeError)
            {
                count++;
                if (count > 3)
                {
                    throw new UserException("Die Anzahl der gelesenen Datenbytes stimmt nicht mit der erwarteten Anzahl überein.");
                }
                embeddedJob = new ReceiveInformationJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
                embeddedJob = new ReceiveMeasurementJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
        }
    }
}
