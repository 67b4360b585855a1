/*
 * Asks the device for the information on the internal read values, sending table 0 and kind 0
 * through the base job. It then passes the response to the internal values object, first the count
 * and then one list element per counted value.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Reads the count, captions and types of the internal read values.
    /// </summary>
    public class ReceiveInternalReadValuesInformationJobClass : ReceiveInternalValuesJobClass
    {
        public ReceiveInternalReadValuesInformationJobClass(
            DeviceClass device,
            InternalValuesClass internalValues) :
            base(device, internalValues, 0, 0)
        {
        }

        protected override void ReadFromBuffer(BufferReaderClass reader)
        {
            internalValues.ReadReadValuesCountFromBuffer(reader);
            // The count read just before sets the loop bound, so a count of 0 reads no element.
            for (int i = 0; i < internalValues.ReadValuesCount; i++)
            {
                internalValues.AddReadValuesListElementFromBuffer(reader);
            }
        }
    }
}
