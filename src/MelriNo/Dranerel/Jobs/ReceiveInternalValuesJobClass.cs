using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Reads internal values information or values. Request: table (0 read values, 1 write values), kind (0 information, 1 values),
    /// as TransmitInternalWriteValuesJobClass sends 1, 1 followed by the write values.
    /// </summary>
    public abstract class ReceiveInternalValuesJobClass : JobClass
    {
        protected InternalValuesClass internalValues;
        private byte table;
        private byte kind;

        protected ReceiveInternalValuesJobClass(
            DeviceClass device,
            InternalValuesClass internalValues,
            byte table,
            byte kind) :
            base(device)
        {
            this.internalValues = internalValues;
            this.table = table;
            this.kind = kind;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = kind == 0 ? Texts.ReadingInternalValuesInformation : Texts.ReadingInternalValues;
            connection.Prepare(device, MessageNumberEnum.InternalValues);
            // Table is written before kind, matching the request layout of table byte then kind
            // byte.
            connection.Writer.WriteByte(table);
            connection.Writer.WriteByte(kind);
            // The transfer argument is 1 only for the information request (kind 0) and 0 for the
            // values request.
            connection.Transfer(kind == 0 ? 1 : 0);
            // The response is parsed only after Transfer returns, and each subclass reads it in
            // its own layout.
            ReadFromBuffer(connection.Reader);
            progressValue = 1;
            progressText = Texts.FinishedReadingInternalValues;
        }

        /// <summary>
        /// Takes over the response.
        /// </summary>
        protected abstract void ReadFromBuffer(BufferReaderClass reader);
    }
}
