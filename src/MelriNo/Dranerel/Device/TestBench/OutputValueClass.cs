/*
 * Defines a test-bench output whose settings come from XML attributes and whose value is sent to
 * the device as a 1, 2 or 4 byte integer. CreateFromXml reads the size and signedness first,
 * because these choose the default range, which LowerRange and UpperRange may override. SetValue
 * and ValidateData then enforce that range, and WriteDataToBuffer encodes the stored value by size
 * and sign. The value, range and validity flag are inherited.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    public class OutputValueClass : InputValueClass
    {
        // methods

        private OutputValueClass()
        {
        }

        /// <summary>
        /// The only way to create an instance, since the constructor is private.
        /// </summary>
        public static OutputValueClass CreateFromXml(CommonXmlReaderClass reader)
        {
            // create object
            OutputValueClass output = new OutputValueClass();

            // acquire default values
            double lowerRange = 0;
            // Both bounds stay 0 unless Size is 1, 2 or 4. For example, Size 2 unsigned gives 0 to
            // 65535, and Size 2 signed gives -32768 to 32767.
            double upperRange = 0;

            output.DataSize = reader.ReadIntAttribute("Size", 0);
            output.IsSigned = reader.ReadBooleanAttribute("IsSigned", false);

            // calculate default values
            if (output.IsSigned)
            {
                switch (output.DataSize)
                {
                    case 1:
                        lowerRange = sbyte.MinValue;
                        upperRange = sbyte.MaxValue;
                        break;
                    case 2:
                        lowerRange = short.MinValue;
                        upperRange = short.MaxValue;
                        break;
                    case 4:
                        lowerRange = int.MinValue;
                        upperRange = int.MaxValue;
                        break;
                }
            }
            else
            {
                switch (output.DataSize)
                {
                    case 1:
                        lowerRange = byte.MinValue;
                        upperRange = byte.MaxValue;
                        break;
                    case 2:
                        lowerRange = ushort.MinValue;
                        upperRange = ushort.MaxValue;
                        break;
                    case 4:
                        lowerRange = uint.MinValue;
                        upperRange = uint.MaxValue;
                        break;
                }
            }

            // The computed bounds are only the fallbacks passed to the reader; explicit LowerRange
            // and UpperRange attributes take their place.
            double lowerR = reader.ReadDoubleAttribute("LowerRange", lowerRange);
            double upperR = reader.ReadDoubleAttribute("UpperRange", upperRange);

            output.range = new RangeStruct(lowerR, upperR);

            output.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            output.Name = reader.ReadStringAttribute("Name", string.Empty);
            output.Hint = reader.ReadStringAttribute("Hint", string.Empty);

            // DefaultValue is only recorded here; this method does not assign it to the current
            // value.
            output.DefaultValue = reader.ReadDoubleAttribute("Default", 0);

            return output;
        }

        public double DefaultValue { get; private set; }

        /// <summary>
        /// Sizes other than 1, 2 and 4 still emit one zero byte, so the writer always advances by
        /// at least one byte.
        /// </summary>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            if (IsSigned)
            {
                switch (DataSize)
                {
                    case 1:
                        writer.WriteSByte(value.ToSByte());
                        break;
                    case 2:
                        writer.WriteInt16(value.ToInt16());
                        break;
                    case 4:
                        writer.WriteInt32(value.ToInt32());
                        break;
                    default:
                        writer.WriteByte(0); // data type not supported
                        break;
                }
            }
            else
            {
                switch (DataSize)
                {
                    case 1:
                        writer.WriteByte(value.ToByte());
                        break;
                    case 2:
                        writer.WriteUInt16(value.ToUInt16());
                        break;
                    case 4:
                        writer.WriteUInt32(value.ToUInt32());
                        break;
                    default:
                        writer.WriteByte(0); // data type not supported
                        break;
                }
            }
        }

        /// <summary>
        /// A value outside the configured range throws instead of being clamped, and the stored
        /// value stays unchanged.
        /// </summary>
        public override void SetValue(double value)
        {
            if (range.ContainsValue(value))
            {
                this.value = value;
            }
            else
            {
                throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// The text is checked as an integer within the range bounds converted to decimal, and the
        /// outcome is both kept in HasValidData and returned.
        /// </summary>
        public ResultClass ValidateData(string value)
        {
            HasValidData = Validator.ValidateIntegerInput(value, (decimal)range.LowerValue, (decimal)range.UpperValue);

            return HasValidData;
        }
    }
}
