/*
 * Stores a checkbox element's state as a single bool that travels as one byte in the device buffer
 * and as parseable text in the editing layer. Text comes in through SetData and goes out through
 * GetData, while GetPrintData renders the same flag with the localized no/yes wording for
 * printouts.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Checkbox (checkbox)
    /// </summary>
    public sealed class CheckBoxElementClass : ElementClass
    {
        private bool data;

        /// <summary>
        /// Null input throws; any other string is valid only when it parses as a boolean, and the
        /// parsed value is discarded.
        /// </summary>
        public override ResultClass ValidateData(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            bool d;
            return data.TryParseBoolean(out d);
        }
        public override int GetDataSize()
        {
            return 1;
        }
        internal override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            data = reader.ReadBoolean();
        }
        internal override void WriteDataToBuffer(BufferWriterClass writer)
        {
            writer.WriteBoolean(data);
        }

        protected override string GetData()
        {
            return data.Format();
        }
        protected override void SetData(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            data = value.ParseBoolean();
        }

        public override string ToString()
        {
            return (Id + ": " + Data);
        }

        public override string GetPrintData()
        {
            return data.Format(Texts.NoYes);
        }
    }
}
