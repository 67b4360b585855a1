using System;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Int32 read/write.
	/// </summary>
	public sealed class Int32ElementClass : NumberElementClass {
		protected override double GetMinValue()
		{
			// The raw Int32 limits go through the same Decimals conversion as values read from the
			// buffer.
			return Int32.MinValue.ToDouble(Decimals);
		}
		
		protected override double GetMaxValue()
		{
			return Int32.MaxValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			// This must match the 4 bytes used by ReadInt32 and WriteInt32.
			return 4;
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			int longValue = reader.ReadInt32();
			data = longValue.ToDouble(Decimals);
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			// Converts back to a raw Int32 with the same Decimals used when reading.
			int longValue = data.ToInt32(Decimals, false);
			writer.WriteInt32(longValue);
		}
	}
}
