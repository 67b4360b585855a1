/*
 * Brings the adapter into a state where it talks to a configurable device. Leaving pass-through
 * mode is tried with its errors ignored; then reset and initialize run, and their errors
 * propagate. If the class number is HpgAdapter, it connects, enters pass-through mode, waits 500
 * ms and initializes again. Any failure in that chain triggers a disconnect attempt and is
 * rethrown wrapped in a UserException. Any other class number throws at once.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ConnectHpgConfigurableDeviceJobClass : MultiJobClass
    {
        public ConnectHpgConfigurableDeviceJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // ensure not in pass though mode
            try
            {
                embeddedJob = new ExitPassThroughModeJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            catch
            {
                // nothing happened
            }

            // reset previous connection
            embeddedJob = new ResetConnectionJobClass(device);
            // Unlike the step above, reset and initialize are not guarded, so their exceptions end
            // the job.
            embeddedJob.ExecuteEmbeddedBp(connection);

            // initialize
            embeddedJob = new InitializeJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);

            // connect to device over ZbeP1
            if (device.ClassNumber == (int)DeviceClassEnum.HpgAdapter)
            {
                try
                {
                    //connect DRANEREL
                    embeddedJob = new ConnectDranerelJobClass(device);
                    embeddedJob.ExecuteEmbeddedBp(connection);

                    // start PT mode
                    embeddedJob = new EnterPassThroughModeJobClass(device, 0x01, false);
                    embeddedJob.ExecuteEmbeddedBp(connection);

                    // The fixed pause comes between entering pass-through mode and the second
                    // initialization.
                    System.Threading.Thread.Sleep(500);

                    // reinitialize DRANEREL and connect to device
                    embeddedJob = new InitializeJobClass(device);
                    embeddedJob.ExecuteEmbeddedBp(connection);
                }
                catch (Exception ex)
                {
                    // The disconnect runs inside try with finally, so the wrapped original error
                    // is thrown even if the disconnect fails, and that failure is replaced.
                    try
                    {
                        //Disconnect Configurable Device
                        embeddedJob = new DisconnectHpgConfigurableDeviceJobClass(device);
                        embeddedJob.ExecuteEmbeddedBp(connection);
                    }
                    finally
                    {
                        throw new UserException(Texts.ErrorDeviceNotConnectedToHpg3k + Texts.ErrorZbeP1Causes, ex);
                    }
                    
                }                

            }
            else
            {
                // Reached after a successful reset and initialize when the class number is not the
                // adapter's.
                throw new UserException(Texts.ErrorNoZbeP1);
            }
        }
    }
}
