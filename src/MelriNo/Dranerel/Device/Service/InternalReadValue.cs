/*
 * Describes one internal device value and decodes it in two steps: CreateFromBuffer reads a
 * 16-byte descriptor, and ReadValueFromBuffer later reads the value, whose width depends on
 * DataType.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Service
{
    public class InternalReadValueClass
    {
        protected double value;

        /// <summary>
        /// The layout is a 14-byte raw caption, one type byte and one signed decimals byte, so the
        /// reader advances by 16 bytes.
        /// </summary>
        public static InternalReadValueClass CreateFromBuffer(BufferReaderClass reader)
        {
            return new InternalReadValueClass()
            {
                Caption = reader.ReadString(StringStreamingEnum.Raw, 14),
                DataType = reader.ReadByte(),
                Decimals = reader.ReadSByte()
            };
        }

        public string Caption { get; protected set; }
        public byte DataType { get; protected set; }
        public int Decimals { get; protected set; }

        public double Value { get { return value; } }

        /// <summary>
        /// Integer types are converted with Decimals, and float types are taken as they are. An
        /// unlisted type reads nothing and leaves the previous value.
        /// </summary>
        public void ReadValueFromBuffer(BufferReaderClass reader)
        {
            switch ((DialogElementEnum)DataType)
            {
                case DialogElementEnum.Int8: value = reader.ReadSByte().ToDouble(Decimals); break;
                case DialogElementEnum.Int16: value = reader.ReadInt16().ToDouble(Decimals); break;
                case DialogElementEnum.Int32: value = reader.ReadInt32().ToDouble(Decimals); break;
                case DialogElementEnum.Uint8: value = reader.ReadByte().ToDouble(Decimals); break;
                case DialogElementEnum.Uint16: value = reader.ReadUInt16().ToDouble(Decimals); break;
                case DialogElementEnum.Uint32: value = reader.ReadUInt32().ToDouble(Decimals); break;
                case DialogElementEnum.Float32: value = reader.ReadSingle(); break;
                case DialogElementEnum.Float64: value = reader.ReadDouble(); break;
            }
        }
    }
}
