/*
 * Sends the internal write values as one message and checks the one-byte status reply.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitInternalWriteValuesJobClass : JobClass
    {
        private InternalValuesClass internalValues;

        public TransmitInternalWriteValuesJobClass(
            DeviceClass device,
            InternalValuesClass internalValues) :
            base(device)
        {
            this.internalValues = internalValues;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.TransmittingInternalValues;
            connection.Prepare(device, MessageNumberEnum.InternalValues);
            // The message starts with two fixed bytes of 1; the second one is marked as a value
            // count.
            connection.Writer.WriteByte((byte)1);
            connection.Writer.WriteByte((byte)1); // number of values
            // Each entry serializes itself into the writer, in list order up to WriteValuesCount.
            for (int i = 0; i < internalValues.WriteValuesCount; i++)
            {
                internalValues.WriteValuesList[i].WriteValueToBuffer(connection.Writer);
            }
            connection.Transfer(1);
            byte result = connection.Reader.ReadByte();
            // A non-zero status throws a UserException with the status value in the detail.
            if (result != 0)
            {
                throw new UserException(new ResultClass(Texts.TranmitInternalValuesError,
                    string.Format(Texts.StateDetailMask, result)));
            }
            progressValue = 1;
            progressText = Texts.BusAddressTransmitted;
        }
    }
}
