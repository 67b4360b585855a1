/*
 * Holds an integer value with bounds, step and decimal count, all read from the device. Display
 * and input both round the value to the nearest step, and input is checked against the bounds
 * first.
 */
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class NumberItemClass : MenuItemClass
	{
		public int Value { get; set; }
		public int LowerBound { get; set; }
		public int UpperBound { get; set; }
		public int Step { get; set; }
		public int Decimals { get; set; }

		public override bool ReadOnly
		{
			get
			{
				// Equal or inverted bounds leave no room to edit, so the item is read-only.
				return LowerBound >= UpperBound;
			}
		}

		#region Reading from Device
		public override void ReadFromBuffer(BufferReaderClass reader)
		{
			base.ReadFromBuffer(reader);
			Value = reader.ReadInt32();
			LowerBound = reader.ReadInt32();
			UpperBound = reader.ReadInt32();
			Step = reader.ReadInt16();
			// Step is read as 16 bits and Decimals as a signed byte, in this order.
			Decimals = reader.ReadSByte();
		}
		#endregion

		#region Writing to Device
		public override void WriteValueToBuffer(BufferWriterClass writer)
		{
			writer.WriteInt32(Value);
		}
		#endregion

		public override string GetText()
		{
			return Format(Value);
		}

		string Format(int value)
		{
			if (Step != 0) 
			{
				// Adding half a step rounds to the nearest step: Step 5 turns 12 into 14/5*5=10
				// and 13 into 15/5*5=15.
				value += Step / 2;
				value /= Step;
				value *= Step;
			}
			return value.ToDouble(Decimals).Format(Decimals);
		}

		public override ResultClass SetText(string s)
		{
			ResultClass result = Validator.ValidateFloatInput(s, LowerBound.ToDouble(Decimals), UpperBound.ToDouble(Decimals));
			if (result)
			{
				// Converted with the same Decimals as the bounds checked above, then rounded to
				// the step.
				var i = s.ParseDouble().ToInt32(Decimals);

				// Round the value step-wise
				if (Step != 0)
				{
					i += Step / 2;
					i /= Step;
					i *= Step;
				}

				Value = i;
			}
			return result;
		}
	}
}
