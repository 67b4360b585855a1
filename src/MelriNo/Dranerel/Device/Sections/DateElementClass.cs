/*
 * Narrows the inherited date-time element to a calendar date: it validates and formats only the
 * date part, and SetData keeps the stored 32-bit value to its date portion through ExtractDate.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Datum natürlich (date normal)
    /// </summary>
    class DateElementClass : DateTimeElementClass
    {
        public override ResultClass ValidateData(string data)
        {
            return Validator.ValidateDateInput(data);
        }

        protected override string GetData()
        {
            return FormatExtensions.FormatDate(data.ToDateTime());
        }
        protected override void SetData(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            DateTime dt = value.ParseDate();
            data = ValueUtilities.ExtractDate(dt.ToUInt32());
        }
    }
}
