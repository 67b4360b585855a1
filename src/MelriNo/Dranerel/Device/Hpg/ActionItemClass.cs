using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// A menu item which carries a command like "OK?"
    /// </summary>
    public class ActionItemClass : SelectionItemClass
    {
        /// <summary>
        /// Reads the data from the reader.
        /// </summary>
        /// <param name="reader">
        /// The reader delivered by the HPG
        /// </param>
        public override void ReadFromBuffer(BufferReaderClass reader)
        {
            base.ReadFromBuffer(reader);
            // Reading resets the choice and rebuilds the two options, so index 0 is always No and
            // index 1 is always Yes, however often the item is read.
            this.Index = 0; // Always NO on engineering menu
            this.items.Clear();
            this.items.Add(Texts.No);
            this.items.Add(Texts.Yes);
        }

        /// <summary>
        /// Writes data and set requests to the HPG.
        /// </summary>
        /// <param name="writer">
        /// The writer for the HPG
        /// </param>
        public override void WriteValueToBuffer(BufferWriterClass writer)
        {
            // Only a Yes (index 1) puts a byte in the buffer; a No selection writes nothing at
            // all.
            if (this.Index > 0)
            {
                writer.WriteByte((byte) this.Index);
            }
        }
    }
}
