/*
 * Asks the device for the current internal write values, sending table 1 and kind 1 through the
 * base job, and passes the whole response to the internal values object in one call.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Reads the internal write values.
    /// </summary>
    public class ReceiveInternalWriteValuesJobClass : ReceiveInternalValuesJobClass
    {
        public ReceiveInternalWriteValuesJobClass(
            DeviceClass device,
            InternalValuesClass internalValues) :
            base(device, internalValues, 1, 1)
        {
        }

        protected override void ReadFromBuffer(BufferReaderClass reader)
        {
            internalValues.ReadWirteValuesFromBuffer(reader);
        }
    }
}
