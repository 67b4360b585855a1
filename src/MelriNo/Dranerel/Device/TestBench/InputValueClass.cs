/*
 * Holds one numeric input value whose byte width and signedness come from XML attributes. Those
 * two settings pick the default range in CreateFromXml, the binary decoding in ReadDataFromBuffer
 * and the text parsing in SetData, so CreateFromXml has to configure an instance before either of
 * them is used. Every supported width is stored in a single double field, which GetValue and the
 * Data getter return. A Size other than 1, 2 or 4 leaves the default range at 0..0 and makes
 * reading and parsing set the value to zero.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench InputValue base class.
    /// </summary>
    public class InputValueClass : ElementClass
    {
        /// <summary>
        /// The range
        /// </summary>
        protected RangeStruct range;

        /// <summary>
        /// The value
        /// </summary>
        protected double value;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="InputValueClass"/> class.
        /// </summary>
        protected InputValueClass()
        {
        }
        #endregion

        /// <summary>
        /// Creates the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public static InputValueClass CreateFromXml(CommonXmlReaderClass reader)
        {
            // Building the instance runs the ElementClass constructor, which takes the next id
            // from the counter shared by all elements.
            InputValueClass retValue = new InputValueClass();
            // used inside the switch statement
            double defaultLowerRange = 0;
            double defaultUpperRange = 0;

            // Size is a byte count and is read before the switches below, which depend on it.
            retValue.DataSize = reader.ReadIntAttribute("Size", 0);
            retValue.IsSigned = reader.ReadBooleanAttribute("IsSigned", false);
            // The signedness decides which limits are used. For example, Size=2 with IsSigned
            // gives -32768..32767, and without IsSigned it gives 0..65535.
            if (retValue.IsSigned)
            {
                switch (retValue.DataSize)
                {
                    case 1:
                        defaultLowerRange = SByte.MinValue;
                        defaultUpperRange = SByte.MaxValue;
                        break;
                    case 2:
                        defaultLowerRange = Int16.MinValue;
                        defaultUpperRange = Int16.MaxValue;
                        break;
                    case 4:
                        defaultLowerRange = Int32.MinValue;
                        defaultUpperRange = Int32.MaxValue;
                        break;
                }
            }
            else
            {
                switch (retValue.DataSize)
                {
                    case 1:
                        defaultLowerRange = Byte.MinValue;
                        defaultUpperRange = Byte.MaxValue;
                        break;
                    case 2:
                        defaultLowerRange = UInt16.MinValue;
                        defaultUpperRange = UInt16.MaxValue;
                        break;
                    case 4:
                        // UInt32.MaxValue (4294967295) is exactly representable as a double, so
                        // the unsigned 4-byte default upper limit loses no precision.
                        defaultLowerRange = UInt32.MinValue;
                        defaultUpperRange = UInt32.MaxValue;
                        break;
                }
            }
            // An explicit attribute replaces only its own default. For example, an unsigned Size=1
            // element with UpperRange=100 gets 0..100, because the lower limit keeps its
            // Byte.MinValue default.
            double lowerRange = reader.ReadDoubleAttribute("LowerRange", defaultLowerRange);
            double upperRange = reader.ReadDoubleAttribute("UpperRange", defaultUpperRange);
            retValue.range = new RangeStruct(lowerRange, upperRange);
            // Name and Caption are read separately, and each ElementClass getter falls back to the
            // other when its own value is empty.
            retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            retValue.Name = reader.ReadStringAttribute("Name", string.Empty);
            retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
            return retValue;
        }

        /// <summary>
        /// Gets the size of the data.
        /// </summary>
        /// <value>
        /// The size of the data.
        /// </value>
        public int DataSize { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is signed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is signed; otherwise, <c>false</c>.
        /// </value>
        public bool IsSigned { get; protected set; }
        
        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        public RangeStruct Range
        {
            get
            {
                return range;
            }
        }
        /// <summary>
        /// The width and signedness set at creation choose the read call. For example, with Size=1
        /// the byte 0xFF decodes to 255 when unsigned and to -1 when signed.
        /// </summary>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            if (IsSigned)
            {
                switch (DataSize)
                {
                    case 1:
                        value = reader.ReadSByte();
                        break;
                    case 2:
                        value = reader.ReadInt16();
                        break;
                    case 4:
                        value = reader.ReadInt32();
                        break;
                    // When the size is not 1, 2 or 4, the value is set to zero.
                    default:
                        value = 0;
                        break;
                }
            }
            else
            {
                switch (DataSize)
                {
                    case 1:
                        value = reader.ReadByte();
                        break;
                    case 2:
                        value = reader.ReadUInt16();
                        break;
                    case 4:
                        value = reader.ReadUInt32();
                        break;
                    default:
                        value = 0;
                        break;
                }
            }
        }
        /// <summary>
        /// This element only decodes input, and any attempt to serialize it throws.
        /// </summary>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            throw new NotSupportedException("method not supported!");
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
            // The same width and signedness drive the text path, so a string passed through the
            // Data setter is parsed with the type that matches the buffer decoding.
            if (IsSigned)
            {
                switch (DataSize)
                {
                    case 1:
                        this.value = value.ParseSByte();
                        break;
                    case 2:
                        this.value = value.ParseInt16();
                        break;
                    case 4:
                        this.value = value.ParseInt32();
                        break;
                    default:
                        this.value = 0;
                        break;

                }
            }
            else
            {
                switch (DataSize)
                {
                    case 1:
                        this.value = value.ParseByte();
                        break;
                    case 2:
                        this.value = value.ParseUInt16();
                        break;
                    case 4:
                        this.value = value.ParseUInt32();
                        break;
                    default:
                        this.value = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Convenient method for setting the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public virtual void SetValue(double value)
        {
            // The base implementation always throws, so within this class the stored value changes
            // only through ReadDataFromBuffer or the Data setter.
            throw new NotSupportedException("method not supported!");
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns></returns>
        public virtual double GetValue()
        {
            // The number is returned exactly as it was decoded or parsed, with no scaling and no
            // check against Range.
            return value;
        }
    }
}
