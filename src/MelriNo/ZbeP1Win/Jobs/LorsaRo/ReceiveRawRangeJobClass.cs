/*
 * Reads the lower raw calibration value and then the upper one from EEPROM, each as a byte-swapped
 * word through an embedded word-read job. Both are stored in the supplied device's calibration
 * data. Progress goes 0, 0.5, 1, with the midpoint set only after the lower value is stored.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs.LorsaRo
{
    public class ReceiveRawRangeJobClass : MultiJobClass
    {
        private byte i2cAddress;
        private Eds4kDeviceClass eds4kDevice;

        public ReceiveRawRangeJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice) : base(device)
        {
            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.StartReceiveRawRanges;
            progressValue = 0;

            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.LowerRawValue);

            // Any exception here becomes a UserException naming the lower value. The upper read is
            // then never attempted.
            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);

                eds4kDevice.InternalCalibrationData.LowerRawValue =
                    (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveLowerRawValue);
            }
            
            progressValue = 0.5F;
            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.UpperRawValue);

            // A failure here leaves the lower value already stored while the upper value keeps its
            // previous content.
            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);

                eds4kDevice.InternalCalibrationData.UpperRawValue =
                    (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveUpperRawValue);
            }

            progressValue = 1F;
            progressText = Texts.FinishReceiveRawRanges;
        }
    }
}
