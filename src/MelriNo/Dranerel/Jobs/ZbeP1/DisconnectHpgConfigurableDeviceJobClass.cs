/*
 * Tears down an adapter connection: it leaves pass-through mode, then resets the connection. Each
 * step has its own try and bare catch, so the reset runs even if leaving pass-through fails, and
 * the method never throws.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class DisconnectHpgConfigurableDeviceJobClass : MultiJobClass
    {
        public DisconnectHpgConfigurableDeviceJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // disable pass through mode if currently active
            try
            {
                embeddedJob = new ExitPassThroughModeJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            catch
            {
                // nothing happened
            }

            // reset current connection
            try
            {
                // The reset runs whether or not the step above succeeded.
                embeddedJob = new ResetConnectionJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            catch
            {
                // nothing happened
            }
            

        }
    }
}
