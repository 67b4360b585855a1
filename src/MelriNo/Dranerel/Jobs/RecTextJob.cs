using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der die Texte für bestimmte Teile eines Devices holt (z.B. Sektionssteuerung).
    /// </summary>
    public class ReceiveTextJobClass : JobClass
    {
        private ITextSupport devicePart;

        /// <summary>CTor.</summary>
        /// <param name="device">Gerätstyp.</param>
        /// <param name="devicePart">Geräteteil, für das die Texte gelten sollen.</param>
        public ReceiveTextJobClass(DeviceClass device, ITextSupport devicePart)
            : base(device)
        {
            this.devicePart = devicePart;
        }

        /// <summary>
        /// Texte auslesen.
        /// </summary>
        /// <param name="connection">BpConnection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // Loads only the texts for the given device part. No progress values are set here.
            ProvideText(connection, this.devicePart);
        }
    }
}
