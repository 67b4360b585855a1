using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Flash read/write.
	/// </summary>
	public sealed class FlashElementClass : ElementClass {
		/// <summary>
		/// Size is stored in AdditionalInfo, so it ranges from 0 to 255 bytes.
		/// </summary>
		private int Size { get { return AdditionalInfo; } set { AdditionalInfo = (byte) value; } }
		
		/// <summary>
		/// validate data is correct
		/// </summary>
		/// <param name="data">data to validate</param>
		/// <returns>true if data is valid</returns>
		public override ResultClass ValidateData(string data)
		{
			// Any input is accepted because this element holds no value.
			return true;
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			return Size;
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			// The text read is discarded. The call only moves the reader past Size bytes so the
			// next element's data lines up.
			reader.ReadString(StringStreamingEnum.AsciiCompact, Size);
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			// An empty string is written with length Size, so the record keeps its size.
			writer.WriteString(string.Empty, StringStreamingEnum.AsciiCompact, Size);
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
		/// <returns>string</returns>
		public override string ToString()
		{
			return Id + ": obsolete";
		}
	}
}
