/*
 * Sends ConnectionStateToMaster and decodes the single reply byte into a ConnectionStateClass.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.ZbeP1;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveConnectionStateJobClass : JobClass
    {
        /// <summary>
        /// Receives and stores the ConnectionState.
        /// </summary>
        public ConnectionStateClass State { get; private set; }
        /// <summary>
        /// State stays null until ExecuteEmbeddedBp completes, and each run replaces it.
        /// </summary>
        public ReceiveConnectionStateJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.RcsjStartProgress;
            
            // trigger for a new Connection State Information at the zbeP1/HPG
            connection.Prepare(device, MessageNumberEnum.ConnectionStateToMaster);
            // send 
            connection.Transfer(1);
            // Exactly one byte is expected and handed to ConnectionStateClass for decoding.
            State = new ConnectionStateClass(connection.Reader.ReadByte());
            progressValue = 1.0F;
            progressText = Texts.RcsjFinishProgress;

        }

    }
}
