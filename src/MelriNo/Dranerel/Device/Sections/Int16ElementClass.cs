using System;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Int16 read/write.
	/// </summary>
	public sealed class Int16ElementClass : NumberElementClass {
		protected override double GetMinValue()
		{
			// The raw Int16 limits go through the same Decimals conversion as values read from the
			// buffer.
			return Int16.MinValue.ToDouble(Decimals);
		}
		
		protected override double GetMaxValue()
		{
			return Int16.MaxValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			// This must match the 2 bytes used by ReadInt16 and WriteInt16.
			return 2;
		}

		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			short shortValue = reader.ReadInt16();
			data = shortValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			// Converts back to a raw Int16 with the same Decimals used when reading.
			short shortValue = data.ToInt16(Decimals, false);
			writer.WriteInt16(shortValue);
		}
	}
}
