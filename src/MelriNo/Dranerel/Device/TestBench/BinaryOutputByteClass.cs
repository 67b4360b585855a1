using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench OutputByte implementation class.
    /// </summary>
    public class BinaryOutputByteClass : ElementClass
    {
        /// <summary>
        /// Last byte given to SetValue or Data. WriteDataToBuffer does not send this field; it
        /// rebuilds the byte from the bits.
        /// </summary>
        private byte value;
        private List<BinaryOutputBitClass> bitList;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputByteClass"/> class.
        /// </summary>
        private BinaryOutputByteClass()
        {
            bitList = new List<BinaryOutputBitClass>();
        }
        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public static BinaryOutputByteClass CreateFromXml(CommonXmlReaderClass reader)
        {
            string elementName = string.Empty;
            BinaryOutputByteClass retValue = new BinaryOutputByteClass();
            retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
            retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
            BinaryOutputBitClass newBit = null;
            // Same rules as for input bytes: Bit0..Bit7 in order, stop at the first mismatch,
            // disabled bits left out.
            for (int i = 0; i < 8; i++)
            {
                elementName = reader.ReadElement();
                if (elementName != "Bit" + i)
                    break;
                newBit = BinaryOutputBitClass.CreateFromXml(reader, i);
                if (newBit != null)
                    retValue.bitList.Add(newBit);
            }
            return retValue;
        }

        /// <summary>
        /// Writes the data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            // This local hides the field, so the byte sent is built from the current bit states.
            // Bits not in the list are always sent as 0. For example, only bits 1 and 3 true gives
            // 10.
            byte value = 0;
            foreach (BinaryInputBitClass bit in bitList)
            {
                if (bit.GetValue())
                {
                    value = (byte)(value | (1 << bit.BitNumber));
                }
            }
            writer.WriteByte(value);
        }

        /// <summary>
        /// Reads the data from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // Output bytes are only written to the device, so reading always throws.
            throw new NotSupportedException("method BinaryInputByteClass.WriteDataToBuffer not supported!");
        }

        private void SetBits()
        {
            foreach (BinaryOutputBitClass bit in bitList)
            {
                // Bit n takes the state of mask 1 << n in value. For example, 12 sets bits 2 and
                // 3.
                bit.SetValue((value & (1 << bit.BitNumber)) > 0);
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            // Reports the last byte set, not one recombined from the bits. Bits changed one by one
            // show up only in WriteDataToBuffer.
            return value.ToString();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetData(string value)
        {
            SetValue(value.ParseByte());
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(byte value)
        {
            // The byte is stored before SetBits, because SetBits derives the bit states from the
            // field.
            this.value = value;
            SetBits();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns></returns>
        public byte GetValue()
        {
            return value;
        }

        /// <summary>
        /// Gets the bit list.
        /// </summary>
        /// <returns></returns>
        public IList<BinaryOutputBitClass> GetBitList()
        {
            return bitList.AsReadOnly();
        }

    }
}
