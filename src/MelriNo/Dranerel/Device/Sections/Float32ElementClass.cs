using System;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Float32 read/write.
	/// </summary>
	public sealed class Float32ElementClass : NumberElementClass {
		protected override double GetMinValue()
		{
			// Uses the full float range. Decimals does not limit the bounds here.
			return Single.MinValue;
		}
		
		protected override double GetMaxValue()
		{
			return Single.MaxValue;
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			return 4;
		}
		
		/// <summary>
		/// get data from element
		/// </summary>
		/// <returns></returns>
		protected override string GetData()
		{
			string result;
			// AdditionalInfo above 0 is passed to Format; 0 uses the default formatting.
			if (AdditionalInfo > 0) {
				result = data.Format(AdditionalInfo);
			} else {
				result = data.Format();
			}
			return result;
		}
		
		/// <summary>
		/// set data from text
		/// </summary>
		/// <param name="value"></param>
		protected override void SetData(string value)
		{
			data = value.ParseDouble();
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			// The value is held as a double, but only float precision survives a round trip. For
			// example, 0.1 comes back as about 0.10000000149.
			data = reader.ReadSingle();
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			// A double outside the float range becomes infinity when cast. ValidateData limits
			// input to that range.
			writer.WriteSingle((float) data);
		}
	}
}
