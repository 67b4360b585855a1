/*
 * Sends a single start-calibration command byte to the device at an I2C address through an I2C
 * tunnel job. It throws a UserException when either the tunnel job or the I2C transfer reports
 * failure.
 */
using System.Collections.Generic;

using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs.LorsaRo
{
    public class TransmitStartCalibrationJobClass : JobClass
    {
        private byte i2cAddress;

        public TransmitStartCalibrationJobClass(DeviceClass device, byte i2cAddress) : base(device)
        {
            this.i2cAddress = i2cAddress;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.StartStartCalibMode;
            progressValue = 0;

            List<byte> dataList = new List<byte>();
            dataList.Add(Commands.StartCalibration);

            TransferI2cTunnelJobClass execJob = new TransferI2cTunnelJobClass(device, i2cAddress, dataList, 0, 100);
            // The tunnel job runs through Execute, not on the supplied connection, and ResultClass
            // is tested as a boolean. The I2C result is checked only after the job itself
            // succeeded, so the error message comes from the first failure.
            ResultClass result = execJob.Execute();
            if (result)
                result = execJob.I2cResult;

            if (!result)
                throw new UserException(Texts.ErrorStartCalibMode, result.ErrorMessage);

            progressValue = 1;
            progressText = Texts.FinishStartCalibMode;
        }
    }
}
