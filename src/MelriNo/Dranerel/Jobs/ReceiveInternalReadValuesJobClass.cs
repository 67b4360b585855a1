/*
 * Asks the device for the current internal read values, sending table 0 and kind 1 through the
 * base job, and passes the whole response to the internal values object in one call.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Reads the internal read values.
    /// </summary>
    public class ReceiveInternalReadValuesJobClass : ReceiveInternalValuesJobClass
    {
        public ReceiveInternalReadValuesJobClass(
            DeviceClass device,
            InternalValuesClass internalValues) :
            base(device, internalValues, 0, 1)
        {
        }

        protected override void ReadFromBuffer(BufferReaderClass reader)
        {
            internalValues.ReadReadValuesFromBuffer(reader);
        }
    }
}
