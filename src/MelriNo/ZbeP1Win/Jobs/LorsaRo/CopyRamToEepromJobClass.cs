/*
 * Sends the single CopyRam command byte to the device at the stored I2C address through a
 * tunnelled transfer, pauses, and turns any failure into a UserException. Progress moves from 0 to
 * 1 only when both the transfer and its bus-level result succeed.
 */
using System.Collections.Generic;
using System.Threading;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    public class CopyRamToEepromJobClass : JobClass {

        byte i2cAddress;

        public CopyRamToEepromJobClass(DeviceClass device, byte i2cAddress)
            : base(device) {
            this.i2cAddress = i2cAddress;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            ResultClass result;

            progressText = Texts.StartStartCalibMode;
            progressValue = 0;

            var sendData = new List<byte>();
            sendData.Add(Commands.CopyRam);

            var job = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 100);
            result = job.Execute();

            // Execute reports whether the tunnel transfer itself worked, and only then is the
            // transfer's I2C result consulted, so a transport failure keeps its own error.
            if (result) {
                result = job.I2cResult;
            }

            // The pause comes before the result is checked, so it also happens when the transfer
            // failed.
            Thread.Sleep(120); // DO NOT REMOVE

            if (!result) {
                throw new UserException(Texts.ErrorCopyRam, result.ErrorMessage);
            }

            progressValue = 1;
            progressText = Texts.FinishStartCalibMode;
        }
    }

    //##########################################################################

}
