/*
 * Selects one memory area for upload or download by sending the manager's selection payload with a
 * ten-second timeout, then checks the one-byte status reply.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Firmware;
using System;


namespace MelriNo.Dranerel.Jobs
{
    public class TransmitFwSelectJobClass : JobClass
    {
        private ushort memoryAreaNumber;

        private FirmwareUpdateManagerClass.DirectionEnum direction;
        
        public TransmitFwSelectJobClass(
            DeviceClass device,
            ushort memoryAreaNumber,
            FirmwareUpdateManagerClass.DirectionEnum direction) : 
            base(device)
        {
            this.memoryAreaNumber = memoryAreaNumber;
            this.direction = direction;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.SelectingMemoryArea;
            // The TimeSpan of 0 h, 0 min, 10 s is the timeout passed to Prepare for this message.
            connection.Prepare(device, MessageNumberEnum.FwuSelect, new TimeSpan(0, 0, 10));
            uint size = 0;
            // Upload sends the area's size from the update file; download sends 0, since the size
            // is taken from the file only on upload.
            if (direction == FirmwareUpdateManagerClass.DirectionEnum.Upload)
            {
                size = (uint)device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinarayDataList()[memoryAreaNumber].Size;
            }
            device.FirmwareUpdateManager.WriteMemoryAreaSelectionToBuffer(
                connection.Writer,
                memoryAreaNumber,
                direction,
                size);
            connection.Transfer(1);
            byte result = connection.Reader.ReadByte();
            // Any non-zero status ends the job with the memory area error, which includes the
            // status value.
            if (result != 0)
            {
                throw new UserException(new ResultClass(Texts.MemoryAreaError, String.Format(Texts.StateDetailMask, result)));
            }
            progressValue = 1;
            progressText = Texts.MemoryAreaSelected;
        }
    }
}
