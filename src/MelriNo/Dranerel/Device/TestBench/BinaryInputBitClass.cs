using System;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench BinaryInputBit implementation class.
    /// </summary>
    public class BinaryInputBitClass : ElementClass
    {
        /// <summary>
        /// False until set through SetValue or SetData.
        /// </summary>
        private bool value;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInputBitClass"/> class.
        /// </summary>
        protected BinaryInputBitClass()
        {
        }

        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="bitNumber">The bit number.</param>
        public static BinaryInputBitClass CreateFromXml(CommonXmlReaderClass reader, int bitNumber)
        {
            // Returns null for a bit whose Enabled attribute is missing or false, so callers must
            // skip null. Only enabled bits get a hint, name, caption and bit number.
            BinaryInputBitClass retValue = new BinaryInputBitClass();
            if (reader.ReadBooleanAttribute("Enabled", false))
            {
                retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
                retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
                retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
                retValue.BitNumber = bitNumber;
            }
            else
            {
                retValue = null;
            }
            return retValue;
        }

        /// <summary>
        /// Gets the bit number.
        /// </summary>
        public int BitNumber { get; protected set; }

        /// <summary>
        /// Reads the data from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // This element does not support buffer transfer; its value changes only through
            // SetValue or SetData.
            throw new NotSupportedException("method BinaryBitClass.ReadDataFromBuffer not supported!");
        }

        /// <summary>
        /// Writes the data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            throw new NotSupportedException("method BinaryBitClass.WriteDataToBuffer not supported!");
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            // bool.ToString gives "True" or "False". SetData must accept that form through
            // ParseBoolean for the value to round trip.
            return value.ToString();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetData(string value)
        {
            this.value = value.ParseBoolean();
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(bool value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns></returns>
        public bool GetValue()
        {
            return value;
        }
    }
}
