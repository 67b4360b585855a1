/*
 * Sends the firmware update enable payload from the manager and checks the one-byte status reply.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitFwEnableJobClass : JobClass
    {
        public TransmitFwEnableJobClass(DeviceClass device) : 
            base(device)
        {
        }
        
        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressText = Texts.SendingFirmwareUpdateEnableCommand;
            progressValue = 0;
            connection.Prepare(device, MessageNumberEnum.FwuEnable);
            device.FirmwareUpdateManager.WriteEnableToBuffer(connection.Writer);
            connection.Transfer(1);
            byte result = connection.Reader.ReadByte();
            // A non-zero status aborts with a UserException whose detail includes the status;
            // progress then stays at 0.
            if (result != 0)
            {
                throw new UserException(new ResultClass(Texts.FirmwareUpdateEnableCommandError,
                    string.Format(Texts.StateDetailMask, result)));
            }
            progressValue = 1;
            progressText = Texts.FirmwareUpdateEnableCommandSent;
        }
    }
}
