using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench BinaryInputByte implementation class.
    /// </summary>
    public class BinaryInputByteClass : ElementClass
    {
        /// <summary>
        /// Last byte read from the device or set through Data. Each bit object in bitList is
        /// updated from it by SetBits.
        /// </summary>
        private byte value;
        private List<BinaryInputBitClass> bitList;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInputByteClass"/> class.
        /// </summary>
        protected BinaryInputByteClass()
        {
            bitList = new List<BinaryInputBitClass>();
        }
        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public static BinaryInputByteClass CreateFromXml(CommonXmlReaderClass reader)
        {
            string elementName = string.Empty;
            BinaryInputByteClass retValue = new BinaryInputByteClass();
            retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
            retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
            BinaryInputBitClass newBit = null;
            // Reads at most eight child elements, which must be named Bit0, Bit1, ... in that
            // order. The first out-of-sequence name ends the loop. Bits for which CreateFromXml
            // returns null are left out, so bitList can hold fewer than eight bits, with gaps in
            // BitNumber.
            for (int i = 0; i < 8; i++)
            {
                elementName = reader.ReadElement();
                if (elementName != "Bit" + i)
                    break;
                newBit = BinaryInputBitClass.CreateFromXml(reader, i);
                if (newBit != null)
                    retValue.bitList.Add(newBit);
            }
            return retValue;
        }

        /// <summary>
        /// Reads the data from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // Each element consumes exactly one byte of the buffer. The bit objects are refreshed
            // right after, so they never lag behind the byte.
            value = reader.ReadByte();
            SetBits();
        }

        private void SetBits()
        {
            foreach (BinaryInputBitClass bit in bitList)
            {
                // Bit n is true when its mask 1 << n hits a set bit. For example, value 5 makes
                // bits 0 and 2 true and the rest false.
                bit.SetValue((value & (1 << bit.BitNumber)) > 0);
            }
        }

        /// <summary>
        /// Writes the data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            // An input byte is only read from the device, so the write direction always throws.
            throw new NotSupportedException("method BinaryInputByteClass.WriteDataToBuffer not supported!");
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            return value.ToString();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetData(string value)
        {
            // Keeps the bit objects in step with the byte, just as ReadDataFromBuffer does.
            this.value = value.ParseByte();
            SetBits();
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(byte value)
        {
            // Always throws. The value changes only through ReadDataFromBuffer or the Data
            // property.
            throw new NotSupportedException("method BinaryInputByteClass.SetValue not supported!");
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
        public IList<BinaryInputBitClass> GetBitList()
        {
            // The wrapper stops callers from adding or removing bits. The bit objects themselves
            // are the ones this element updates.
            return bitList.AsReadOnly();
        }

    }
}
