using System;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench Function implementation class.
    /// </summary>
    public class FunctionClass : ElementClass
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionClass"/> class.
        /// </summary>
        private FunctionClass()
        {
        }
        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public static FunctionClass CreateFromXml(CommonXmlReaderClass reader)
        {
            FunctionClass retValue = new FunctionClass();
            // Only the low 8 bits of the attribute are kept: 300 becomes 44 and -1 becomes 255. A
            // missing attribute gives 0.
            retValue.Number = (byte)(reader.ReadIntAttribute("Number", 0) & 0xFF);
            retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
            retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty); 
            return retValue;
        }

        /// <summary>
        /// Gets the function number.
        /// </summary>
        public byte Number { get; private set; }

        /// <summary>
        /// Reads the data from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // Functions are only described by the XML setup; none of the manager's buffer loops
            // pass a function to a buffer.
            throw new NotSupportedException("methode FunctionClass.ReadDataFromBuffer isn't supported.");
        }

        /// <summary>
        /// Writes the data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            throw new NotSupportedException("methode FunctionClass.WriteDataToBuffer isn't supported.");
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            // Data, GetValue and SetValue all work on the same Number field, so setting one
            // changes what the others return.
            return this.Number.ToString();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetData(string value)
        {
            this.Number = value.ParseByte();
        }

        /// <summary>
        /// Gets the value. It's a convenient method to avoid calling Data properties all the time.
        /// </summary>
        /// <returns></returns>
        public byte GetValue()
        {
            return Number;
        }

        /// <summary>
        /// Sets the value. It's a convenient method to avoid calling Data properties all the time.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetValue(byte value)
        {
            Number = value;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Shows the caption followed by the formatted number in parentheses.
            return this.Caption + " (" + Number.Format() + ")";
        }
    }
}
