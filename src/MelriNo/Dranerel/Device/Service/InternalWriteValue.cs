/*
 * Extends the read descriptor with a settable value so that it can be encoded back to the device.
 * It is built from the same 16-byte descriptor. It checks user text against the range of the
 * storage type named by DataType, and when writing it converts Value into that type.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Service
{
    public class InternalWriteValueClass : InternalReadValueClass
    {
        /// <summary>
        /// Hides the base factory so that the object created is this subclass; the descriptor
        /// layout is identical.
        /// </summary>
        public static new InternalWriteValueClass CreateFromBuffer(BufferReaderClass reader)
        {
            return new InternalWriteValueClass()
            {
                Caption = reader.ReadString(StringStreamingEnum.Raw, 14),
                DataType = reader.ReadByte(),
                Decimals = reader.ReadSByte()
            };
        }

        /// <summary>
        /// The setter exists only on this type. Through an InternalReadValueClass reference, the
        /// hidden base property is used and stays read-only.
        /// </summary>
        public new double Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Integer types are converted with Decimals, the reverse of ReadValueFromBuffer. An
        /// unlisted type writes no bytes.
        /// </summary>
        public void WriteValueToBuffer(BufferWriterClass writer)
        {
            switch((DialogElementEnum)DataType)
            {
                case DialogElementEnum.Int8: writer.WriteSByte(Value.ToSByte(Decimals)); break;
                case DialogElementEnum.Int16: writer.WriteInt16(Value.ToInt16(Decimals)); break;
                case DialogElementEnum.Int32: writer.WriteInt32(Value.ToInt32(Decimals)); break;
                case DialogElementEnum.Uint8: writer.WriteByte(Value.ToByte(Decimals)); break;
                case DialogElementEnum.Uint16: writer.WriteUInt16(Value.ToUInt16(Decimals)); break;
                case DialogElementEnum.Uint32: writer.WriteUInt32(Value.ToUInt32(Decimals)); break;
                case DialogElementEnum.Float32: writer.WriteSingle(Convert.ToSingle(Value)); break;
                case DialogElementEnum.Float64: writer.WriteDouble(Value); break;
            }
        }

        /// <summary>
        /// The bounds are the storage type's limits passed through the same Decimals conversion,
        /// e.g. Uint8 starts from 0 and 255. Float types use their full range, and unknown types
        /// fail outright.
        /// </summary>
        public ResultClass ValidateValue(string newValue)
        {
            ResultClass result;

            switch((DialogElementEnum)DataType)
            {
                case DialogElementEnum.Int8: result = Validator.ValidateFloatInput(newValue, sbyte.MinValue.ToDouble(Decimals), sbyte.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Int16: result = Validator.ValidateFloatInput(newValue, short.MinValue.ToDouble(Decimals), short.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Int32: result = Validator.ValidateFloatInput(newValue, int.MinValue.ToDouble(Decimals), int.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Uint8: result = Validator.ValidateFloatInput(newValue, byte.MinValue.ToDouble(Decimals), byte.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Uint16: result = Validator.ValidateFloatInput(newValue, ushort.MinValue.ToDouble(Decimals), ushort.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Uint32: result = Validator.ValidateFloatInput(newValue, uint.MinValue.ToDouble(Decimals), uint.MaxValue.ToDouble(Decimals)); break;
                case DialogElementEnum.Float32: result = Validator.ValidateFloatInput(newValue, float.MinValue, float.MaxValue); break;
                case DialogElementEnum.Float64: result = Validator.ValidateFloatInput(newValue, double.MinValue, double.MaxValue); break;
                default: result = false; break;
            }

            return result;
        }
    }
}
