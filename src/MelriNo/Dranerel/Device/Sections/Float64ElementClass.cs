/*
 * Number element for 64-bit floats: it allows the full double range and moves the inherited data
 * field as 8 bytes.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// 64-Bit gleitkommazahl (64-bit floating point number)
    /// </summary>
    public sealed class Float64ElementClass : NumberElementClass
    {
        /// <summary>
        /// The limits are the full finite double range, matching the 8-byte wire format, which
        /// applies no decimals conversion.
        /// </summary>
        protected override double GetMinValue()
        {
            return Double.MinValue;
        }
        protected override double GetMaxValue()
        {
            return Double.MaxValue;
        }
        public override int GetDataSize()
        {
            return 8;
        }
        internal override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            data = reader.ReadDouble();
        }
        internal override void WriteDataToBuffer(BufferWriterClass writer)
        {
            writer.WriteDouble(data);
        }
    }
}
