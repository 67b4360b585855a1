/*
 * Writes one memory area of the update file into the connection buffer and sends it as a
 * multipacket, reporting the connection's transfer progress.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitFwBinaryDataJobClass : JobClass
    {
        private ushort memoryAreaNumber;

        /// <summary>
        /// Assigned at the start of execution, so ProgressValue reports 0 before the job has run.
        /// </summary>
        private BpConnectionClass bpConnection;

        public TransmitFwBinaryDataJobClass(
            DeviceClass device,
            ushort memoryAreaNumber) : 
            base(device)
        {
            this.memoryAreaNumber = memoryAreaNumber;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressText = Texts.SendingFirmwareUpdateData;
            bpConnection = connection;
            connection.Prepare(device, MessageNumberEnum.FwuDataToSlave);
            // Only procedure 3 sets the connection's packet size from the update file; other
            // procedures keep the connection's current setting.
            if (device.FirmwareUpdateManager.ProcedureId == 3)
            {
                connection.SupportedPacketSize = device.FirmwareUpdateManager.FirmwareUpdateFile.PacketSize;
            }
            // The area index must address an existing entry in the update file's binary data list.
            device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinarayDataList()[memoryAreaNumber].WriteToBuffer(connection.Writer);
            connection.TransmitMultipacket();
            progressText = Texts.FirmwareUpdateDataSent;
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
