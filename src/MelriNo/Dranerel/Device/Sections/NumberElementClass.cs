using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for numbers.
	/// </summary>
	public abstract class NumberElementClass : ElementClass {
		/// <summary>
		/// Floating point value of the element.
		/// </summary>
		protected double data;
		
		protected abstract double GetMinValue();
		
		protected abstract double GetMaxValue();
		
		/// <summary>
		/// Decimals is stored in AdditionalInfo, so setting it overwrites the value written by
		/// WriteToElementList.
		/// </summary>
		protected int Decimals { get {return AdditionalInfo; } set {AdditionalInfo = (byte) value;} }

		
		/// <summary>
		/// validate data is correct
		/// </summary>
		/// <param name="data">data to validate</param>
		/// <returns>true if data is valid</returns>
		public override ResultClass ValidateData(string data)
		{
			// Bounds come from the subclass, so each type checks the range its raw size can hold.
			return Validator.ValidateFloatInput(data, GetMinValue(), GetMaxValue());
		}
		
		/// <summary>
		/// get data as text
		/// </summary>
		/// <returns></returns>
		protected override string GetData()
		{
			// double.ToString uses the current culture. Float32 overrides this to apply its format
			// digits.
			return data.ToString();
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
		/// text representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Id + ": " + Data;
		}
	}
}
