/*
 * Sends the firmware update activation payload from the manager and checks the one-byte status
 * reply.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitFwActivateJobClass : JobClass
    {
        public TransmitFwActivateJobClass(DeviceClass device) : 
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.SendingFirmwareUpdateActivationCommand;
            connection.Prepare(device, MessageNumberEnum.FwuActivate);
            device.FirmwareUpdateManager.WriteActivationToBuffer(connection.Writer);
            connection.Transfer(1);
            byte result = connection.Reader.ReadByte();
            // Zero means success; any other status becomes a UserException whose detail text
            // includes the status value, leaving progress at 0.
            if (result != 0)
            {
                throw new UserException(new ResultClass(Texts.FirmwareUpdateActivationCommandError,
                    string.Format(Texts.StateDetailMask, result)));
            }
            progressValue = 1;
            progressText = Texts.FirmwareUpdateActivationCommandSent;
        }
    }
}
