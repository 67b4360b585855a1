/*
 * Reads the noise-optimisation word from EEPROM at the given I2C address through an embedded
 * word-read job. It stores the byte-swapped value in the calibration data of the supplied device
 * and reports progress from 0 to 1.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs.LorsaRo
{
    public class ReceiveNoiceOptimisiationJobClass : MultiJobClass
    {
        private byte i2cAddress;
        private Eds4kDeviceClass eds4kDevice;

        public ReceiveNoiceOptimisiationJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice) : base(device)
        {
            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.StartReceiveNoiseOptimisation;
            progressValue = 0;

            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.NoiseOptimisation);

            // Any exception from the read or the store is replaced by a UserException with a fixed
            // text. The original exception is not passed on, and progress stays at 0.
            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);

                eds4kDevice.InternalCalibrationData.NoiseOptimisation =
                    (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveNoiseOptimisation);
            }

            progressValue = 1;
            progressText = Texts.FinishReceiveNoiseOptimisation;
        }
    }
}
