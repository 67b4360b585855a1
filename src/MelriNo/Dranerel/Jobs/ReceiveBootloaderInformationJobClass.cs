/*
 * Reads boot loader information with two FwuBootloaderInfo requests: selector 0 returns a 16-byte
 * identifier string parsed into a new IdClass, and selector 1 returns optional further data handed
 * to the firmware update manager.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveBootloaderInformationJobClass : JobClass
    {
        public ReceiveBootloaderInformationJobClass(DeviceClass device) : 
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.ReadingBootloaderInformation;
            // A new IdClass replaces the previous one before the request, so a failed read never
            // leaves the old identifier in place.
            device.BootloaderId = new IdClass();
            connection.Prepare(device,
                MessageNumberEnum.FwuBootloaderInfo);
            connection.Writer.WriteUInt16(0);
            // Sixteen bytes are requested, matching the 16-character string read next.
            connection.Transfer(16);
            string s = connection.Reader.ReadString(StringStreamingEnum.ReadNonePaddingChars, 16);
            device.BootloaderId.Parse(s);
            progressValue = 0.1F;
            connection.Prepare(device,
                MessageNumberEnum.FwuBootloaderInfo);
            connection.Writer.WriteUInt16(1);
            connection.Transfer(0);
            // The second reply may be empty; the manager parses it only when bytes remain.
            if (connection.Reader.UnreadBytes > 0)
            {
                device.FirmwareUpdateManager.ReadBootloaderInformationsFromBuffer(connection.Reader);
            }
            progressValue = 1;
            progressText = Texts.BootloaderInformationRead;
        }
    }
}
