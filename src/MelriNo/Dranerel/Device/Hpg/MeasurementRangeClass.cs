using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// A measurement range.
    /// </summary>
    /// <remarks>
    /// Maybe not all properties are supported by the manufacturing side.
    /// </remarks>
    public class MeasurementRangeClass
    {
        /// <summary>
        /// Gets/Sets the lowest supported value.
        /// </summary>
        public int LowerValue { get; set; }
        /// <summary>
        /// Gets/Sets the highest supported value.
        /// </summary>
        public int UpperValue { get; set; }
        /// <summary>
        /// Gets/Sets the step.
        /// </summary>
        public int Step { get; set; }
        /// <summary>
        /// Gets/Sets the decimals.
        /// </summary>
        public int Decimals { get; set; }
        /// <summary>
        /// Gets/Sets the unit.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Reads the range data from the HPG's reader.
        /// </summary>
        /// <param name="reader">
        /// The reader delivered by the HPG
        /// </param>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            // The read order fixes the layout: two 32-bit bounds, a 16-bit step, one signed byte
            // of decimals, then a fixed-length unit string. Step and Decimals are signed, so they
            // may be negative.
            LowerValue = reader.ReadInt32();
            UpperValue = reader.ReadInt32();
            Step = reader.ReadInt16();
            Decimals = reader.ReadSByte();
            Unit = reader.ReadString(StringStreamingEnum.FixedLength);
        }
    }
}
