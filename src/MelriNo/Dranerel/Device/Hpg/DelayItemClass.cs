/*
 * Edits a delay in seconds, converting Value with three decimals and rounding it to the nearest
 * Step when shown and set.
 */
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    public class DelayItemClass : NumberItemClass
    {
        public override string GetText()
        {
            return ConvertExtensions.ToDouble(((Value + Step / 2) / Step * Step), 3).Format(Decimals);
        }

        public override ResultClass SetText(string s)
        {
            ResultClass result = Validator.ValidateFloatInput(s, LowerBound.ToDouble(3), UpperBound.ToDouble(3));
            if (result)
            {
                int value = s.ParseDouble().ToInt32(3);
                // Adding half a step before the integer divide rounds to nearest: Step 50 turns
                // 1234 into 1284/50*50 = 1250.
                value += Step / 2;
                value /= Step;
                value *= Step;
                Value = value;
            }
            return result;
        }

        protected override string GetUnit()
        {
            return "s";
        }
    }
}
