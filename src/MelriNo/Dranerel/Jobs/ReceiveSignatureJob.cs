using MelriNo.Io;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der die Signatur des devices abholt.
    /// </summary>
    public class ReceiveSignatureJobClass : JobClass
    {
        /// <summary>
        /// The block is 16 bytes: class and sensor type (1 byte each), 2 reserved bytes, material
        /// and serial number (4 bytes each), and a 4-byte serial addition.
        /// </summary>
        private const ushort BlockSize = 16;

        /// <summary>
        /// /// CTor
        /// </summary>
        /// <param name="device">
        /// Device
        /// </param>
        public ReceiveSignatureJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Führt den BP zum Rauslesen der Signatur von der Externen Messdatenübertragung aus.
        /// </summary>
        /// <param name="connection">
        /// Bp-Connection
        /// </param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ReadingSignature;
            // Set to -1 first, so it stays -1 if the read fails or the class is rejected.
            device.ClassNumber = -1;

            // Signatur lesen
            connection.Prepare(this.device, MessageNumberEnum.DeviceInfos);
            connection.Writer.WriteUInt16(0);
            connection.Transfer(BlockSize);
            this.ReadSignature(connection.Reader);

            progressValue = 1f;
            progressText = Texts.FinishedReadingSignature;
        }


        private void ReadSignature(BufferReaderClass reader)
        {
            byte classNumber = reader.ReadByte();
            // Only class numbers 0 to 5 are accepted. This check runs before any other device
            // field is assigned.
            if (classNumber > 5)
            {
                throw new UserException(Texts.DeviceTypeNotSupported);
            }

            device.ClassNumber = classNumber;
            device.SensorType = reader.ReadByte();       // sensor type
            reader.ReadByte();       // reserviert
            reader.ReadByte();       // reserviert
            device.MaterialNumber = reader.ReadUInt32();   // Material number
            device.SerialNumber = reader.ReadUInt32();   // serial number
            device.SerialAddition = reader.ReadString(StringStreamingEnum.FixedBinary, 4); // serial addition
        }
    }
}
