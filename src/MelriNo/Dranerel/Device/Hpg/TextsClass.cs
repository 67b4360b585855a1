/*
 * Keeps a table of texts read as fixed five-byte records and returns each one either raw or with
 * high-bit markers turned into dots.
 */
namespace MelriNo.Dranerel.Device.Hpg {
    using MelriNo.Io;
    
    public class TextsClass {
        private string[] texts;
        
        public void ReadFromBuffer(BufferReaderClass reader) {
            // Trailing bytes that fall short of a full record are left unread; 12 bytes give 2
            // texts.
            int count = reader.UnreadBytes / 5;
            this.texts = new string[count];
            for (int i = 0; (i < count); i = (i + 1)) {
                this.texts[i] = reader.ReadString(StringStreamingEnum.Text, 5);
            }
        }
        
        public string GetText(int index) {
            return this.texts[index];
        }
        
        public string GetEncodedText(int index) {
            string text = this.texts[index];
            string txt = "";
            for (int i = 0; (i < text.Length); i = (i + 1)) {
                byte c = ((byte)(text[i]));
                txt = (txt + ((char)((c & 127))).ToString());
                // A set high bit adds a dot after the character; byte 177 yields '1' and then '.'.
                if ((((byte)((c & 128))) > 0)) {
                    txt = (txt + ".");
                }
            }
            return txt;
        }
    }
}
