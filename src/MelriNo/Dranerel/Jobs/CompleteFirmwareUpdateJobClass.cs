/*
 * Drives a full firmware update as a fixed chain of embedded jobs on one connection: a 0xF0
 * sequence, identification and a feasibility check, an optional re-identification pass for
 * procedure 3, enable, then per memory area a select and a binary upload, an optional read-back
 * verify, and finally activation. The current step is held in the inherited embeddedJob field,
 * which the ProgressValue getter inspects to pick its progress source. Every failed check throws a
 * UserException, so the steps after it, activation included, never run.
 */
using System.Threading;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Service;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// This job-class represents a complete firmware update process.
    /// Needed steps are proceeded without taking care about the special meaning of single steps.
    /// After transmission of the update data it is possible to verify it with the aid of an optional command.
    /// In this case the update data are read back and compared with the original ones.
    /// </summary>
    public class CompleteFirmwareUpdateJobClass : MultiJobClass
    {
        // Members

        private bool withVerify;

        /// <summary>
        /// Assigned as the first thing in ExecuteEmbeddedBp, so ProgressValue reports 0 until the
        /// job has started.
        /// </summary>
        private BpConnectionClass bpConnection;

        public CompleteFirmwareUpdateJobClass(DeviceClass device, bool withVerify) :
            base(device)
        {
            this.withVerify = withVerify;
        }

        /// <summary>
        /// While a binary upload or read-back is the current embedded job, the connection's own
        /// transfer progress is shown, per memory area; otherwise the staged fraction in
        /// progressValue (0, 0.1, 0.2 … 1) is shown.
        /// </summary>
        public override float ProgressValue
        {
            get
            {
                if (bpConnection == null)
                {
                    return 0;
                }
                else if (embeddedJob is ReceiveFwBinaryDataJobClass ||
                    embeddedJob is TransmitFwBinaryDataJobClass)
                {
                    return bpConnection.ProgressValue;
                }
                else
                {
                    return progressValue;
                }
            }
        }

        public override string ProgressText
        {
            get
            {
                return progressText;
            }
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            bpConnection = connection;
            progressText = Texts.PrepareForFirmwareupdateTransmit;
            progressValue = 0;
            // The counts 30 and 50 go to the connection as the sequence's count and delay;
            // identification is read right after, and UpdateIsPosible is checked from that point.
            embeddedJob = new Transmit0xF0SequenceJobClass(
                device, 30, 50);
            embeddedJob.ExecuteEmbeddedBp(connection);
            progressValue = 0.1F;
            embeddedJob = new ReceiveFwIdentificationJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            progressValue = 0.2F;
            ResultClass result;
            result = device.FirmwareUpdateManager.UpdateIsPosible();
            // ResultClass converts to bool; false stops the job with the result itself as the user
            // message, before anything has been enabled on the device.
            if (!(bool)(result))
            {
                throw new UserException(result);
            }
            // Only for procedure 3 is the device state read; a device not already in boot loader
            // mode gets enable, a second 0xF0 sequence, a wait, then a fresh identification and
            // check.
            if (device.FirmwareUpdateManager.ProcedureId == 3)
            {
                embeddedJob = new ReceiveStateJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
                progressValue = 0.3F;
                if (device.State.DeviceMode != DeviceModeEnum.BootLoader)
                {
                    embeddedJob = new TransmitFwEnableJobClass(device);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                    embeddedJob = new Transmit0xF0SequenceJobClass(
                        device, 30, 50);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                    progressValue = 0.5F;
                    // Blocks the calling thread for 5000 ms, during which progress stays at 0.5.
                    Thread.Sleep(5000);
                    progressValue = 0.8F;
                    embeddedJob = new ReceiveFwIdentificationJobClass(device);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                    progressValue = 0.9F;
                    result = device.FirmwareUpdateManager.UpdateIsPosible();
                    if (!(bool)(result))
                    {
                        throw new UserException(result);
                    }
                }
            }
            // Enable is sent on every path here, including after the one inside the procedure-3
            // branch.
            embeddedJob = new TransmitFwEnableJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            progressValue = 1;
            progressText = Texts.TranmittingFirmawareupdate;
            // For each area index from 0 to GetBinaryDataCount()-1, a select with direction Upload
            // must come before that area's data; with three areas this makes six jobs. The count
            // is re-read on every pass.
            for (ushort i = 0; i < device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinaryDataCount(); i++)
            {
                embeddedJob = new TransmitFwSelectJobClass(
                    device, i, FirmwareUpdateManagerClass.DirectionEnum.Upload);
                embeddedJob.ExecuteEmbeddedBp(connection);
                embeddedJob = new TransmitFwBinaryDataJobClass(device, i);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            // Read-back happens only after all areas are written, and it stops at the first area
            // that VerifyData rejects.
            if (withVerify)
            {
                progressText = Texts.CheckingTheTransmittedUpdate;
                for (ushort i = 0; i < device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinaryDataCount(); i++)
                {
                    embeddedJob = new TransmitFwSelectJobClass(
                        device, i, FirmwareUpdateManagerClass.DirectionEnum.Download);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                    embeddedJob = new ReceiveFwBinaryDataJobClass(device, i);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                    result = device.FirmwareUpdateManager.VerifyData(i);
                    if (!(bool)(result))
                    {
                        throw new UserException(result);
                    }
                }
            }
            // Activation is the last step, so any earlier exception leaves the transmitted update
            // without activation.
            embeddedJob = new TransmitFwActivateJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            progressValue = 1;
            progressText = Texts.FirmwareupdateTransmitionSuccessful;
        }
    }
}
