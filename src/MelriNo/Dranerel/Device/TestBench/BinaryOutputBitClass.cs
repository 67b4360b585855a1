using System.ComponentModel;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench BinaryOutputBit implementation class.
    /// </summary>
    public class BinaryOutputBitClass : BinaryInputBitClass
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputBitClass"/> class.
        /// </summary>
        protected BinaryOutputBitClass()
        {
        }
        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="bitNumber">The bit number.</param>
        public static new BinaryOutputBitClass CreateFromXml(CommonXmlReaderClass reader, int bitNumber)
        {
            BinaryOutputBitClass retValue = new BinaryOutputBitClass();
            // A disabled bit yields null, and callers skip it. The other attributes are read only
            // for enabled bits.
            if (reader.ReadBooleanAttribute("Enabled", false))
            {
                retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
                retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
                retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
                retValue.BitNumber = bitNumber;
                // Absent attribute gives false. It is only stored here, not applied to the bit's
                // current value.
                retValue.DefaultValue = reader.ReadBooleanAttribute("Default", false);
            }
            else
            {
                retValue = null;
            }
            return retValue;
        }

        /// <summary>
        /// Gets a value indicating whether [default value].
        /// </summary>
        /// <value><c>true</c> if [default value]; otherwise, <c>false</c>.</value>
        public bool DefaultValue { get; private set; }
    }
}
