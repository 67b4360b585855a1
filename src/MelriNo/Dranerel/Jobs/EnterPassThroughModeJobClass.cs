/*
 * Sends one pass-through message whose single data byte carries a port number and a permanent
 * flag, setting progress text for activation or deactivation.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class EnterPassThroughModeJobClass : JobClass
    {
        private byte  portNumber;

        private bool permanent;

        public EnterPassThroughModeJobClass(
            DeviceClass device,
            byte portNumber,
            bool permanent) :
            base(device)
        {
            this.portNumber = portNumber;
            this.permanent = permanent;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            // A port number of 0 selects the deactivation text; any other port is formatted into
            // the activation text.
            if (portNumber > 0)
            {
                progressText = string.Format(Texts.ActivatePassThroughMode, portNumber);
            }
            else
            {
                progressText = Texts.DeactivatePassThroughMode;
            }
            connection.Prepare(device, MessageNumberEnum.PassThrough);
            // BitCoding.Set folds the permanent flag into bit 7 of the port number byte, so only
            // one byte is sent.
            connection.Writer.WriteByte(BitCoding.Set(portNumber, 7, permanent));
            // The argument 1 matches a one-byte reply, which this job does not read.
            connection.Transfer(1);
            progressValue = 1;
            if (portNumber > 0)
            {
                progressText = string.Format(Texts.ActivatePassThroughMode, portNumber);
            }
            else
            {
                progressText = Texts.DeactivatePassThroughMode;
            }
        }
    }
}
