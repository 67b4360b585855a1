using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element that contains non-data responsibilities.
	/// </summary>
	public abstract class NoDataElementClass : ElementClass {
		/// <summary>
		/// validate data is correct
		/// </summary>
		/// <param name="data">data to validate</param>
		/// <returns>true if data is valid</returns>
		public override ResultClass ValidateData(string data)
		{
			// Any input is accepted because these elements hold no value.
			return true;
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			// Zero size; reading and writing take no bytes, so these elements add nothing to the
			// data buffer.
			return 0;
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
		}
		
		/// <summary>
		/// get data as text
		/// </summary>
		/// <returns></returns>
		protected override string GetData()
		{
			// Data is always empty, and SetData ignores assigned values.
			return "";
		}
		
		/// <summary>
		/// set data from text
		/// </summary>
		/// <param name="value"></param>
		protected override void SetData(string value)
		{
		}
		
		/// <summary>
		/// text representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Labels and links print the same way because neither overrides this.
			return Id + ": no data";
		}
	}
}
