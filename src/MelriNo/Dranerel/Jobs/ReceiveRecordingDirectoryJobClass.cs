/*
 * Replaces the device's recording directory with a list read in two steps: a request whose reply
 * gives the entry count, then a multipacket of fixed-size entries parsed one by one.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveRecordingDirectoryJobClass : JobClass
    {
        /// <summary>
        /// Assigned only after the entry count has been read, so progress comes from progressValue
        /// during the first request and from the connection afterwards.
        /// </summary>
        private BpConnectionClass bpConnection;

        public ReceiveRecordingDirectoryJobClass(
            DeviceClass device) : 
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            // A fresh list is set before any transfer, so a failure partway through leaves the
            // device with an empty or partial list.
            device.RecordingDirectoryEntries = new List<FileEntryClass>();
            progressValue = 0;
            progressText = Texts.ReadingRecordingDirectory;
            connection.Prepare(device, MessageNumberEnum.CreateDirectory);
            connection.Writer.WriteUInt32(1);
            // The two-byte reply is the entry count, read as UInt16 next.
            connection.Transfer(2);
            int entryCount = connection.Reader.ReadUInt16();
            bpConnection = connection;
            connection.Prepare(device, MessageNumberEnum.DirectoryEntry);
            // Each entry is 44 bytes: tag 2, reserved 2, name 32, number 4 and timestamp 4; 10
            // entries need 440 bytes. A count of 0 still runs the receive with size 0.
            connection.ReceiveMultipacket(44 * entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                FileEntryClass fileEntry = new FileEntryClass();
                fileEntry.Tag = connection.Reader.ReadInt16();
                connection.Reader.ReadInt16(); // reserved
                fileEntry.Name = connection.Reader.ReadString(StringStreamingEnum.ReadNoneZeroCharsAtEnd, 32);
                fileEntry.Number = connection.Reader.ReadInt32();
                // The timestamp arrives as a UInt32 and is turned into a DateTime by the
                // ToDateTime extension.
                fileEntry.Timestamp = connection.Reader.ReadUInt32().ToDateTime();
                device.RecordingDirectoryEntries.Add(fileEntry);
            }
            progressValue = 1;
            progressText = Texts.FinishedReadingRecoringDirectory;
        }

        public override float ProgressValue
        {
            get
            {
                if (bpConnection != null)
                {
                    return bpConnection.ProgressValue;
                }
                else
                {
                    return progressValue;
                }
            }
        }
    }
}
