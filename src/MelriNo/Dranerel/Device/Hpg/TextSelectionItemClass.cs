/*
 * Decodes a text selection item from a buffer. After the base fields and one index byte, each
 * remaining byte selects a text from manager.Texts, which is added in encoded form.
 */
namespace MelriNo.Dranerel.Device.Hpg {
    using MelriNo.Io;
    
    public class TextSelectionItemClass : SelectionItemClass {
        public override void ReadFromBuffer(MelriNo.Io.BufferReaderClass reader) {
            base.ReadFromBuffer(reader);
            this.Index = reader.ReadByte();
            int count = reader.UnreadBytes;
            items.Clear();
            for (int i = 0; (i < count); i = (i + 1)) {
                byte textIndex = reader.ReadByte();
                items.Add(manager.Texts.GetEncodedText(textIndex));
            }
        }
    }
}
