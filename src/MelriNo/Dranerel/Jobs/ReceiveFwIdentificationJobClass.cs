/*
 * Requests firmware update identification and lets the firmware update manager parse the four-byte
 * reply.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveFwIdentificationJobClass : JobClass
    {
        public ReceiveFwIdentificationJobClass(
            DeviceClass device) :
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.ObtainingFirmwarupdateIdentification;
            connection.Prepare(device, MessageNumberEnum.FwuIdentify);
            // The 4 matches the length of the identification reply that
            // ReadIdentificationFromBuffer consumes.
            connection.Transfer(4);
            device.FirmwareUpdateManager.ReadIdentificationFromBuffer(connection.Reader);
            progressValue = 1;
            progressText = Texts.FirmwareupdateIdentificationObtained;
        }
    }
}
