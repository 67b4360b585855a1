/*
 * A test-bench selection element built from XML. It holds the chosen index as an int but exchanges
 * it with the device as a single byte through the Data text.
 */
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    public class SelectionClass : ElementClass
    {
        private int value;

        // methods

        protected SelectionClass()
        {
        }

        /// <summary>
        /// Missing attributes give empty texts and zero for Default and ItemCount.
        /// </summary>
        public static SelectionClass CreateFromXml(CommonXmlReaderClass reader)
        {
            return new SelectionClass()
            {
                Caption = reader.ReadStringAttribute("Caption", string.Empty),
                Name = reader.ReadStringAttribute("Name", string.Empty),
                Hint = reader.ReadStringAttribute("Hint", string.Empty),
                DefaultValue = reader.ReadIntAttribute("Default", 0),
                ItemCount = reader.ReadIntAttribute("ItemCount", 0),
                ItemCaptions = reader.ReadStringAttribute("ItemCaptions", string.Empty)
            };
        }

        public int DefaultValue { get; private set; }
        public int ItemCount { get; private set; }
        public string ItemCaptions { get; private set; }

        /// <summary>
        /// The byte is turned into text and assigned to Data; WriteDataToBuffer does the reverse by
        /// parsing Data back into one byte.
        /// </summary>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            Data = reader.ReadByte().Format();
        }

        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            writer.WriteByte(Data.ParseByte());
        }

        protected override string GetData()
        {
            return value.ToString();
        }

        protected override void SetData(string value)
        {
            this.value = value.ParseInt32();
        }

        public int GetValue()
        {
            return value;
        }
        /// <summary>
        /// Sets the index directly, with no check against ItemCount.
        /// </summary>
        public void SetValue(int value)
        {
            this.value = value;
        }
    }
}
