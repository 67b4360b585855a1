/*
 * Keeps an ordered list of parameter-set texts. ReadFromBuffer appends strings decoded from
 * zero-terminated single bytes, and ReadFromHpgMenu rebuilds the list from a menu. WriteToBuffer
 * and GetByteArray serialize the list with the writer's Unicode string format, which differs from
 * the byte format ReadFromBuffer accepts.
 */
using System.Collections.Generic;
using System.Text;
using MelriNo.Io;
using MelriNo.Dranerel.Device.Hpg;

namespace MelriNo.ZbeP1Win
{
    public class HpgParasetTextsClass
    {
        private List<string> hpgParasetTextList = new List<string>();

        public List<string> HpgParasetTextList
        {
            get { return hpgParasetTextList; }
        }

        public void Clear()
        {
            hpgParasetTextList.Clear();
        }

        /// <summary>
        /// Appends to the list without clearing it. A zero byte closes the current string, so
        /// consecutive zeros add empty strings, and trailing text without a final zero is still
        /// added. A set high bit adds a '.' after the character: 0xB1 gives "1.".
        /// </summary>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            StringBuilder sb = new StringBuilder();
            while(reader.UnreadBytes > 0)
            {
                byte key = reader.ReadByte();
                if(key == 0)
                {
                    hpgParasetTextList.Add(sb.ToString());
                    sb.Length = 0;
                    // Capacity may not be set below the current Length, so Length has to be zeroed
                    // first.
                    sb.Capacity = 0;
                }
                else
                {
                    bool decimalPoint = false;
                    if((key & 0x80) == 0x80)
                    {
                        key &= 0x7F;
                        decimalPoint = true;
                    }
                    sb.Append((char)key);
                    if(decimalPoint)
                    {
                        sb.Append('.');
                    }
                }
            }
            if(sb.Length > 0)
            {
                hpgParasetTextList.Add(sb.ToString());
            }
        }

        public void WriteToBuffer(BufferWriterClass writer)
        {
            foreach(string text in hpgParasetTextList)
            {
                writer.WriteString(text, StringStreamingEnum.UnicodeMax1Length);
            }
        }

        /// <summary>
        /// Serializes into a fresh buffer, rewinds it and reads back all written bytes.
        /// </summary>
        public byte[] GetByteArray()
        {
            BufferClass buffer = new BufferClass();
            WriteToBuffer(buffer.Writer);
            buffer.ResetPosition();
            return buffer.Reader.ReadData(buffer.Length);
        }

        /// <summary>
        /// Replaces the list with "SP" followed by a seven-segment text and item text pair for each
        /// visible standard entry, then "EF" and the same pairs for extended entries. A header is
        /// added whenever its section has entries, even if all of them are hidden.
        /// </summary>
        public void ReadFromHpgMenu(MenuClass hpgMenu)
        {
            hpgParasetTextList.Clear();

            if(hpgMenu.StandardEntries.Count > 0)
            {
                hpgParasetTextList.Add("SP");
                for(int i = 0; i < hpgMenu.StandardEntries.Count; i++)
                {
                    MenuEntryClass entry = hpgMenu.StandardEntries[i];
                    if(!entry.Item.HideInHtmlFile)
                    {
                        hpgParasetTextList.Add(entry.GetSevenSegmentText());
                        hpgParasetTextList.Add(entry.Item.GetText());
                    }
                }
            }


            if(hpgMenu.ExtendedEntries.Count > 0)
            {
                hpgParasetTextList.Add("EF");
                for(int i = 0; i < hpgMenu.ExtendedEntries.Count; i++)
                {
                    MenuEntryClass entry = hpgMenu.ExtendedEntries[i];
                    if(!entry.Item.HideInHtmlFile)
                    {
                        hpgParasetTextList.Add(entry.GetSevenSegmentText());
                        hpgParasetTextList.Add(entry.Item.GetText());
                    }
                }
            }
        }
    }
}
