/*
 * Asks the device for the information on the internal write values, sending table 1 and kind 0
 * through the base job. It then passes the response to the internal values object, first the count
 * and then one list element per counted value.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Reads the count, captions and types of the internal write values.
    /// </summary>
    public class ReceiveInternalWriteValuesInformationJobClass : ReceiveInternalValuesJobClass
    {
        public ReceiveInternalWriteValuesInformationJobClass(
            DeviceClass device,
            InternalValuesClass internalValues) :
            base(device, internalValues, 1, 0)
        {
        }

        protected override void ReadFromBuffer(BufferReaderClass reader)
        {
            internalValues.ReadWriteValuesCountFromBuffer(reader);
            // The count read just before sets the loop bound, so a count of 0 reads no element.
            for (int i = 0; i < internalValues.WriteValuesCount; i++)
            {
                internalValues.AddWriteValuesListElementFromBuffer(reader);
            }
        }
    }
}
