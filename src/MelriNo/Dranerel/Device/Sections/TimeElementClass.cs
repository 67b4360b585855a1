using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Element with a time value, time values without date.
    /// </summary>
    /// <remarks>
    /// <b>Additional info</b>
    /// Unit code, should be leave with the default value "2" and not set.
    /// </remarks>
    class TimeElementClass : DateTimeElementClass
    {
        /// <summary>
        /// Validates the formated data text.
        /// </summary>
        /// <param name="data">
        /// Data text to check
        /// </param>
        /// <returns>
        /// OK or not OK, to long or not with error message
        /// </returns>
        /// <remarks>
        /// Overridden method.
        /// </remarks>
        public override ResultClass ValidateData(string data)
        {
            return Validator.ValidateTimeInput(data);
        }

        /// <summary>
        /// Gets the data value as string
        /// </summary>
        /// <returns>
        /// The data value.
        /// </returns>
        protected override string GetData()
        {
            // Only the time of day is formatted; any date part of the stored value is not shown.
            DateTime timeValue = this.data.ToDateTime();
            return timeValue.FormatTime();
        }

        /// <summary>
        /// Sets a data value.
        /// </summary>
        /// <param name="value">
        /// The value to set.
        /// </param>
        protected override void SetData(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // The parsed value passes through ExtractTime before it is stored, so the date part of
            // the parse result is not kept as is.
            DateTime newValue = value.ParseTime();
            this.data = ValueUtilities.ExtractTime(newValue.ToUInt32());
        }
    }
}
