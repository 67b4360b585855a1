using System;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Int8 read/write.
	/// </summary>
	public sealed class Int8ElementClass : NumberElementClass {
		protected override double GetMinValue()
		{
			// The raw SByte limits go through the same Decimals conversion as values read from the
			// buffer.
			return SByte.MinValue.ToDouble(Decimals);
		}
		
		protected override double GetMaxValue()
		{
			return SByte.MaxValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			// This must match the 1 byte used by ReadSByte and WriteSByte.
			return 1;
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			sbyte byteValue = reader.ReadSByte();
			data = byteValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			// Converts back to a raw SByte with the same Decimals used when reading.
			sbyte sbyteValue = data.ToSByte(Decimals, false);
			writer.WriteSByte(sbyteValue);
		}
	}
}
