/*
 * Sends a manually specified message: address, message number and raw bytes all come from the
 * entry data, and every reply byte is copied into a list supplied by the caller.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitManualEntryJobClass : JobClass
    {
        private ManualEntryDataClass manualEntryData;
        
        /// <summary>
        /// This list is owned by the caller and filled in place, so the caller reads the reply from
        /// it after the job has run.
        /// </summary>
        private List<byte> answer;

        public TransmitManualEntryJobClass(
            DeviceClass device,
            ManualEntryDataClass manualEntryData,
            List<byte> answer) :
            base(device)
        {
            this.manualEntryData = manualEntryData;
            this.answer = answer;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            // The device's address is overwritten by the entry's address and stays changed after
            // the job.
            device.Address = manualEntryData.Address;
            connection.Prepare(device,
                (MessageNumberEnum) manualEntryData.Number);
            for (int i = 0; i < manualEntryData.DataList.Count; i++)
            {
                connection.Writer.WriteByte(manualEntryData.DataList[i]);
            }
            // With a length of 0, the reply length is whatever the device returns.
            connection.Transfer(0);
            ReadManualEntryAnswer(connection.Reader);
        }

        private void ReadManualEntryAnswer(BufferReaderClass reader)
        {
            // Earlier contents are cleared first, so an empty reply leaves the list empty.
            answer.Clear();
            while (reader.UnreadBytes > 0)
            {
                answer.Add(reader.ReadByte());
            }
        }
    }
}
