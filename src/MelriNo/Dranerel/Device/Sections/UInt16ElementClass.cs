using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// An element with a value of a 2 byte unsigned integer with a precision
    /// of decimals.
    /// </summary>
    public sealed class UInt16ElementClass : NumberElementClass
    {
        #region Properties

        /// <summary>
        /// Gets the minimum allowed value, depending on the decimals (type float)
        /// </summary>
        protected override double GetMinValue()
        {
            // The range is the full unsigned 16-bit range, converted with the same Decimals as the
            // read and write. Validation then matches what two bytes can hold.
            return UInt16.MinValue.ToDouble(this.Decimals);
        }

        /// <summary>
        /// Gets the maximum allowed value, depending on the decimals (type float)
        /// </summary>
        protected override double GetMaxValue()
        {
            return UInt16.MaxValue.ToDouble(this.Decimals);
        }

        #endregion

        #region Methods

        #region Data

        /// <summary>
        /// Gets the size of the data on device
        /// </summary>
        /// <returns>
        /// The amount of bytes
        /// </returns>
        public override int GetDataSize()
        {
            // Must stay 2 to match ReadUInt16 and WriteUInt16 below.
            return 2;
        }

        /// <summary>
        /// Reads the data from device buffer
        /// </summary>
        /// <param name="reader">
        /// The hpg buffer read from
        /// </param>
        /// <remarks>
        /// Does not do any error check
        /// </remarks>
        internal override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // Every 16-bit pattern is accepted; no range check happens here.
            ushort convertValue = reader.ReadUInt16();
            this.data = convertValue.ToDouble(this.Decimals);
        }

        /// <summary>
        /// Writes the data to device buffer
        /// </summary>
        /// <param name="writer">
        /// The hpg buffer writer to send
        /// </param>
        internal override void WriteDataToBuffer(BufferWriterClass writer)
        {
            // Uses the same Decimals as the read. If Decimals changes between read and write, the
            // stored double maps to a different integer.
            ushort doubleAsInteger = this.data.ToUInt16(this.Decimals);
            writer.WriteUInt16(doubleAsInteger);
        }

        #endregion // Data

        #endregion // Methods
    }
}
