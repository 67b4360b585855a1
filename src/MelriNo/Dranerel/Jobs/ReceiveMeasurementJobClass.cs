/*
 * Reads one set of measured values into device.MeasuredValues. On the first run it creates that
 * object; later runs reuse and update it. The reply length is checked against the size worked out
 * from the active channels in device.SensorInfo, which must already be set. A length mismatch
 * clears the measurement and returns without an exception. Otherwise each channel's value, minimum
 * and maximum are decoded in the order their sizes were summed.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveMeasurementJobClass : JobClass
    {
        public ReceiveMeasurementJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.ReadingMeasuredValues;

            connection.Prepare(device, MessageNumberEnum.MeasuredValues);
            MeasurementClass measurement;
            if (device.MeasuredValues != null)
            {
                measurement = device.MeasuredValues;
                measurement.Update();
                if (measurement.ResetMinMaxRequest)
                {
                    // The reset byte goes into the request only when asked for, and the flag is
                    // cleared before the transfer, so a failed transfer does not repeat the
                    // request.
                    connection.Writer.WriteByte(1);
                    measurement.ResetMinMaxRequest = false;
                }
            }
            else
            {
                // first run: create mesurement
                measurement = new MeasurementClass(device);
                device.MeasuredValues = measurement;
            }
            connection.Transfer(0);

            int expectedBytes = CalculateExpectedSize();
            int actualBytes = connection.Reader.UnreadBytes;
            // The flag is stored on the measurement, so callers learn of the mismatch without an
            // exception.
            measurement.HasSizeError = actualBytes != expectedBytes;

            if (measurement.HasSizeError)
            {
                measurement.Clear();
                return;
            }

            // The read order must match CalculateExpectedSize: value first, then minimum, then
            // maximum, for each channel.
            for (int index = 0; index < measurement.Count; index++)
            {
                ChannelMetaDataClass metaData = measurement.GetMetaData(index);
                var value = ReadValue(connection.Reader, metaData);
                measurement.SetValue(index, value);

                if (metaData.HasMinimum)
                {
                    value = ReadValue(connection.Reader, metaData);
                    measurement.SetMinimum(index, value);
                }

                if (metaData.HasMaximum)
                {
                    value = ReadValue(connection.Reader, metaData);
                    measurement.SetMaximum(index, value);
                }
            }
        }

        private static double ReadValue(BufferReaderClass reader, ChannelMetaDataClass channel)
        {
            int value;
            switch (channel.DataType)
            {
                case ChannelDataTypeEnum.SByte:
                    value = reader.ReadSByte();
                    break;
                case ChannelDataTypeEnum.Int16:
                    value = reader.ReadInt16();
                    break;
                case ChannelDataTypeEnum.Int32:
                    value = reader.ReadInt32();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Invalid dataType: " + channel.DataType);
            }
            // The raw integer is converted using the channel's decimal count.
            return value.ToDouble(channel.Decimals);
        }

        /// <summary>
        /// For example, an Int16 channel with both minimum and maximum gives 6 bytes and an Int32
        /// channel with neither gives 4, for 10 in all. Only channels from GetActiveChannelList
        /// count.
        /// </summary>
        private int CalculateExpectedSize()
        {
            int expectedSize = 0;
            foreach (var metaData in device.SensorInfo.GetActiveChannelList())
            {
                int size = metaData.DataType.Size();
                expectedSize += size;
                if (metaData.HasMinimum) expectedSize += size;
                if (metaData.HasMaximum) expectedSize += size;
            }
            return expectedSize;
        }
    }
}
