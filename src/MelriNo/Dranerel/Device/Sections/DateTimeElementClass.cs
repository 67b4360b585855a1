/*
 * Holds a date and time as one 32-bit unsigned value, which is exactly what is read from and
 * written to the device buffer.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    public class DateTimeElementClass : ElementClass
    {
        /// <summary>
        /// Protected so the date-only subclass shares the same 4-byte storage and buffer handling.
        /// </summary>
        protected uint data;

        public override ResultClass ValidateData(string data)
        {
            return Validator.ValidateDateTimeInput(data);
        }
        public override int GetDataSize()
        {
            return 4;
        }
        internal override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            data = reader.ReadUInt32();
        }
        internal override void WriteDataToBuffer(BufferWriterClass writer)
        {
            writer.WriteUInt32(data);
        }

        public override string ToString()
        {
            return Id + ": " + Data;
        }

        protected override string GetData()
        {
            return FormatExtensions.Format(data.ToDateTime());
        }
        /// <summary>
        /// Null throws; otherwise the text is parsed to a DateTime and packed by ToUInt32, the
        /// counterpart of ToDateTime in GetData.
        /// </summary>
        protected override void SetData(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            DateTime dateAndTime = value.ParseDateTime();
            data = dateAndTime.ToUInt32();
        }
    }
}
