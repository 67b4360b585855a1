/*
 * Sends the reset-connection message, reads a one-byte state code from the reply and reports
 * progress from 0 to 1 around the exchange.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    /// <summary>
    /// Resets the connection of the ZBE P1 to its device (IO-Link and DRANEREL port off).
    /// </summary>
    public class ResetConnectionJobClass : JobClass
    {
        public ResetConnectionJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.RscjStartProgress;

            connection.Prepare(device, MessageNumberEnum.ResetConnection);
            connection.Transfer(1);
            byte stateCode = connection.Reader.ReadByte();
            // Any nonzero code throws a user error that shows that code, so progress stays at its
            // start value.
            if (stateCode != 0x00)
            {
                throw new UserException(Texts.RscjCommonError, string.Format(Texts.StateCodeMask, stateCode));
            }

            progressValue = 1.0F;
            progressText = Texts.RscjFinishProgress;
        }
    }
}
