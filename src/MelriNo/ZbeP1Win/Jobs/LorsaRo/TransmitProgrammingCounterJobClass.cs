/*
 * Writes the programming counter from the supplied device's calibration data back to EEPROM at the
 * given I2C address. The two bytes are swapped first so the stored order matches what the swapped
 * read expects.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs.LorsaRo
{
    public class TransmitProgrammingCounterJobClass : MultiJobClass
    {
        private byte i2cAddress;
        private Eds4kDeviceClass eds4kDevice;

        public TransmitProgrammingCounterJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice) : base(device)
        {
            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.StartTransmitProgrammingCounter;
            progressValue = 0;

            // Swaps the two bytes. For 0x1234, the right shift gives 0x12 and the left shift cut
            // to 16 bits gives 0x3400, so 0x3412 is sent.
            ushort swappedProgrammingCounter = (ushort)(eds4kDevice.InternalCalibrationData.ProgrammingCounter >> 8);
            swappedProgrammingCounter += (ushort)(eds4kDevice.InternalCalibrationData.ProgrammingCounter << 8);

            embeddedJob = new TransmitEepromWordJobClass(device, i2cAddress, EepromAddresses.ProgrammingCounter, swappedProgrammingCounter);

            // Any exception from the write becomes a UserException with a fixed text.
            try
            {
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            catch
            {
                throw new UserException(Texts.ErrorTransmitProgrammingCounter);
            }

            progressValue = 1;
            progressText = Texts.FinishTransmitProgrammingCounter;
        }
    }
}
