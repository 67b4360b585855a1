using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job to exit the pass through mode.
    /// </summary>
    public class ExitPassThroughModeJobClass : JobClass
    {
        public ExitPassThroughModeJobClass(
            DeviceClass device) :
            base(device)
        {
        }

        /// <summary>
        /// Sends the pass through mode message.
        /// </summary>
        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.DeactivatePassThroughMode;
            // A single data byte 0 with the PassThrough message requests the exit. A 1-byte reply
            // is expected.
            connection.Prepare(device, MessageNumberEnum.PassThrough);
            connection.Writer.WriteByte(0);
            connection.Transfer(1);
            progressValue = 1;
            progressText = Texts.DeactivatePassThroughMode;
        }
    }
}
