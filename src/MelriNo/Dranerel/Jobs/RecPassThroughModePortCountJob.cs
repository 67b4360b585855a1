using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job der die Anzahl der Slaves im PassThrough Mode abholt.
    /// </summary>
    public class ReceivePassThroughModePortCountJobClass : JobClass
    {
        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        public ReceivePassThroughModePortCountJobClass(DeviceClass device)
            : base(device) { }

        /// <summary>
        /// abgeholte PortCount
        /// </summary>
        public byte PortCount { get; private set; }

        /// <summary>
        /// Hole die PortCount vom Gerät ab.
        /// </summary>
        /// <param name="connection">Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ObtainingPortCountForPassThoughMode;

            // The reply is a single byte, so PortCount ranges from 0 to 255. It stays 0 until this
            // job has run.
            connection.Prepare(this.device, MessageNumberEnum.PassThrough);
            connection.Transfer(1);
            PortCount = connection.Reader.ReadByte();
            
            progressValue = 1;
            progressText = Texts.PortCountForPassThoughModeObtained;
        }
    }
}
