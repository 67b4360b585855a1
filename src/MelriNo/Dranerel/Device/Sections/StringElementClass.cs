using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// An element for displaying a string.
    /// </summary>
    /// <remarks>
    /// <b>Additional info</b>
    /// Amount of chars in string for hpg.
    /// </remarks>
    public class StringElementClass : ElementClass
    {
        #region Validation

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
        /// The length of data can be no longer than in the additional
        /// data of the element.
        /// Overridden method.
        /// </remarks>
        public override ResultClass ValidateData(string data)
        {
            // Allows at most Length - 1 characters, one fewer than the bytes reserved, e.g. Length
            // 16 allows up to 15.
            return Validator.ValidateInputLength(data, 0, this.Length - 1);
        }

        #endregion // Validation

        #region Properties

        /// <summary>
        /// Gets or sets the length of the string
        /// </summary>
        public int Length
        {
            // Length lives in the one-byte AdditionalInfo. The setter's cast keeps only the low
            // byte, so 300 is stored as 44.
            get { return this.AdditionalInfo; }
            set { this.AdditionalInfo = (byte)value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Gets the size of the data in the hpg buffer
        /// </summary>
        /// <returns>
        /// amount of Bytes
        /// </returns>
        public override int GetDataSize()
        {
            // The same Length is passed to the reader and the writer, so the size reported here
            // stays in step with the bytes they handle.
            return this.Length;
        }

        /// <summary>
        /// Read the data from reader
        /// </summary>
        /// <param name="reader">
        /// Reader to read from
        /// </param>
        internal override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // The read length comes from Length, so Length must be set before this runs.
            this.data = reader.ReadString(StringStreamingEnum.FixedLengthLocalized, Length);
        }

        /// <summary>
        /// Writes the data to a HPG compatible buffer
        /// </summary>
        /// <param name="writer">
        /// Writer to send to HPG
        /// </param>
        internal override void WriteDataToBuffer(BufferWriterClass writer)
        {
            writer.WriteString(this.data, StringStreamingEnum.FixedLengthLocalized, this.Length);
        }

        /// <summary>
        /// Gets the data value
        /// </summary>
        /// <returns>
        /// The current value as string
        /// </returns>
        protected override string GetData()
        {
            return this.data;
        }

        /// <summary>
        /// Sets the data value
        /// </summary>
        /// <param name="value">
        /// The value to set
        /// </param>
        protected override void SetData(string value)
        {
            // Stores any value as given, including null; the length check is in ValidateData, not
            // here.
            this.data = value;
        }

        /// <summary>
        /// Text representation
        /// </summary>
        /// <returns>
        /// String containing Id and text information for debug for example
        /// </returns>
        public override string ToString()
        {
            return this.Id + ": " + this.Data;
        }

        #endregion // Methods

        #region Members

        /// <summary>
        /// Starts as an empty string so GetData and ToString work before the first read.
        /// </summary>
        protected string data = "";

        #endregion
    }
}
