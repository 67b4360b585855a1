/*
 * Prepares the HPG dialog: it reads the text table first, then measurement ranges, the current
 * measurement and the menu, each step as an embedded job on the same connection.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using System;

namespace MelriNo.Dranerel.Jobs
{
    public class InitializeHpgDialogJobClass : MultiJobClass
    {
        public InitializeHpgDialogJobClass(DeviceClass device) : 
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;

            // Read all Texts
            progressText = Texts.ReadingTexts;
            // Only the text step updates progressText; the following embedded jobs run without
            // progressValue being changed here.
            ReceiveTexts(connection);

            // Read Device-Informations
            embeddedJob = new ReceiveHpgMeasurementRangesJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            embeddedJob = new ReceiveHpgMeasurementJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            embeddedJob = new ReceiveHpgMenuJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
        }

        private void ReceiveTexts(BpConnectionClass connection)
        {
            connection.Prepare(device, MessageNumberEnum.HpgSegmentText);
            // Failures in Prepare or the multipacket receive propagate unchanged; only parsing of
            // the received buffer is wrapped below.
            connection.ReceiveMultipacket(0);
            try 
            {
                device.HpgManager.Texts.ReadFromBuffer(connection.Reader);
            }
            catch (Exception ex) 
            {
                // Any parse failure becomes a UserException with the text read error message,
                // keeping the original exception as the inner exception.
                throw new UserException(Texts.IhdTextReadError, ex);
            }
        }
    }
}
