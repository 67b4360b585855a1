using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// An measurement value
    /// </summary>
    public class MeasuredValueItemClass : NormalizedItemClass
    {
        /// <summary>
        /// Gets the state of the measured value (e.g. OK, alarm level, ...)
        /// </summary>
        private int State { get; set; }

        /// <summary>
        /// Gets a flag indicating whether the item may not be changed by the user.
        /// </summary>
        /// <value>
        /// All measument values are read-only.
        /// </value>
        public override bool ReadOnly
        {
            get
            {
                // Fixed to true whatever was read, so no view should offer editing; both write
                // paths below throw.
                return true;
            }
        }

        /// <summary>
        /// Reads the data from the reader.
        /// </summary>
        /// <param name="reader">
        /// The reader delivered by the HPG
        /// </param>
        public override void ReadFromBuffer(BufferReaderClass reader)
        {
            base.ReadFromBuffer(reader);
            // The state is a single byte after the base item's fields and is used only in
            // ToString, not in GetText.
            this.State = reader.ReadByte();
        }

        /// <summary>
        /// Writes data and set requests to the HPG.
        /// </summary>
        /// <param name="writer">
        /// The writer for the HPG
        /// </param>
        /// <exception cref="System.InvalidOperationException">
        /// always
        /// </exception>
        public override void WriteValueToBuffer(BufferWriterClass writer)
        {
            // Throws every time, so callers must check ReadOnly before writing a buffer.
            throw new System.InvalidOperationException("Write not allowed for Measuremend Values");
        }

        /// <summary>
        /// Sets the item's value.
        /// </summary>
        /// <param name="s">The new value.</param>
        /// <exception cref="System.InvalidOperationException">
        /// always
        /// </exception>
        public override ResultClass SetText(string s)
        {
            throw new System.InvalidOperationException("Write not allowed for Measuremend Values");
        }

        public override string ToString()
        {
            // Debug text only; the state is appended after the displayed value.
            return this.GetText() + ", State: " + this.State.Format(2, true);
        }
    }
}
