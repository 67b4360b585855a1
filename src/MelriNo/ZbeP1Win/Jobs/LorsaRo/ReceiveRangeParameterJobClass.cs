/*
 * Reads four calibration words from EEPROM in a fixed order: range span, range offset, range step
 * and decimal point. Each word comes through its own embedded word-read job and is stored
 * byte-swapped in the supplied device's calibration data. Each read has its own error text. A
 * failure therefore stops the sequence at that step, leaving the later values unread and the
 * earlier ones already stored.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs.LorsaRo
{
    public class ReceiveRangeParameterJobClass : MultiJobClass
    {
        private byte i2cAddress;
        private Eds4kDeviceClass eds4kDevice;

        public ReceiveRangeParameterJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice) : base(device)
        {
            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.StartReceiveRangeParameter;
            progressValue = 0;

            // embeddedJob is replaced for each word, so after a failure it still refers to the
            // read that failed.
            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.RangeSpan);

            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);

                eds4kDevice.InternalCalibrationData.RangeSpan =
                    (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveRangeSpan);
            }

            progressValue += 0.25F;
            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.RangeOffset);

            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);

                // The swapped word is reinterpreted as a signed 16-bit value, so a negative offset
                // arrives in two's complement. For example, 0xFFFE becomes -2.
                eds4kDevice.InternalCalibrationData.RangeOffset =
                    (short)(embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveRangeOffset);
            }

            progressValue += 0.5F;
            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.RangeStep);

            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);
                eds4kDevice.InternalCalibrationData.RangeStep =
                    (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveRangeSteps);
            }

            progressValue += 0.75F;
            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.RangePoint);

            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);
                // Only the low byte of the swapped word is kept as the decimal point value.
                eds4kDevice.InternalCalibrationData.RangePoint =
                    (byte)(embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
            catch
            {
                throw new UserException(Texts.ErrorReceiveDecimals);
            }

            progressValue = 1F;
            progressText = Texts.FinishReceiveRangeParameter;
        }
    }
}
