/*
 * Reads one firmware memory area back from the device into the manager's verify buffer and reports
 * connection-level progress while doing so.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveFwBinaryDataJobClass : JobClass
    {
        private ushort memoryAreaNumber;

        /// <summary>
        /// Assigned when execution starts; before that, ProgressValue reports 0.
        /// </summary>
        private BpConnectionClass bpConnection;

        public ReceiveFwBinaryDataJobClass(
            DeviceClass device,
            ushort memoryAreaNumber) : 
            base(device)
        {
            this.memoryAreaNumber = memoryAreaNumber;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressText = Texts.ReadingFirmwareupdateData;
            bpConnection = connection;
            connection.Prepare(device, MessageNumberEnum.FwuDataToMaster);
            BinaryDataClass binaryData;
            binaryData = device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinarayDataList()[memoryAreaNumber];
            // The verify block gets the start address of the area from the update file, so both
            // blocks carry the same address.
            device.FirmwareUpdateManager.BinaryDataForVerify.StartAddress = binaryData.StartAddress;
            // The expected byte count is the size of the same area in the update file.
            connection.ReceiveMultipacket(binaryData.Size);
            device.FirmwareUpdateManager.BinaryDataForVerify.ReadFromBuffer(connection.Reader);
            progressText = Texts.FirmwareupdateDataRead;
        }

        public override float ProgressValue
        {
            get
            {
                if (bpConnection == null)
                {
                    return 0;
                }
                else
                {
                    return bpConnection.ProgressValue;
                }
            }
        }
    }
}
