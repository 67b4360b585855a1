using System;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	/// <summary>
	/// Value and Offset hold the item in units of 1/10000 of the device range; their sum, with 0 at
	/// the range minimum, is what Customize scales.
	/// </summary>
	public class NormalizedItemClass : MenuItemClass
	{
		protected int Value { get; set; }
		protected int Offset { get; set; }

		protected override string GetUnit()
		{
			return SevenSegmentUnitTextConverterClass.ConvertText(range.Unit);
		}

		public override void ReadFromBuffer(BufferReaderClass reader)
		{
			base.ReadFromBuffer(reader);
			// Buffer order is base fields, then Value, then Offset; only Value is written back.
			Value = reader.ReadInt32();
			Offset = reader.ReadInt32();
		}

		public override string GetText()
		{
			return Format(Value);
		}

		string Format(int value)
		{
			return Customize(value).Format(range.Decimals);
		}

		protected int Normalize(Double value)
		{
			// The inverse of Customize: round to the step, subtract the minimum and scale to 10000
			// units. The Int64 cast keeps the product from overflowing. For example, with range
			// 0..2000, step 10 and converted integer 1003: (1003+5)/10*10 = 1000, and
			// 1000*10000/2000 = 5000, minus Offset.
			return (int)((((value.ToInt32(3) + range.Step / 2) / range.Step * range.Step - range.LowerValue) * (Int64)10000) / (range.UpperValue - range.LowerValue)) - Offset;
		}
		
		/// <summary>
		/// Scale a normalized value so a value of 0 represents the device minimum and 10000 represents the device maximum
		/// </summary>
		protected Double Customize(int value)
		{
			return (
				// value + offset scaled from 10000 units to the device range
				(((value + Offset) * (Int64)(range.UpperValue - range.LowerValue)) / 10000 +
					// plus the value of the device range minimum
					range.LowerValue +
					// plus the half value of the positive step size in order to mathematically round the integer division
					range.Step / 2) 
			/ range.Step * range.Step)		// and round it again to the next possible value
			.ToDouble(3);		// set the decimal points
		}

		public override ResultClass SetText(string s)
		{
			// The accepted range is whatever Customize yields at the int extremes.
			ResultClass result = Validator.ValidateFloatInput(s, Customize(Int32.MinValue), Customize(Int32.MaxValue));
			if (result)
			{
				Value = Normalize(s.ParseDouble());
			}
			return result;
		}

		public override void WriteValueToBuffer(BufferWriterClass writer)
		{
			writer.WriteInt32(Value);
		}
	}
}
