/*
 * Shows and edits a bounded value stored in ten-thousandths of the range span, rounding to the
 * range step in both directions.
 */
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    public class BoundedDeltaItemClass : BoundedNormalizedItemClass
    {
        public override string GetText()
        {
            return Format(this.Value);
        }

        private string Format(int value)
        {
            return Customize(value).Format(this.range.Decimals);
        }

        /// <summary>
        /// Inverse of Customize, so entered text lands back in stored units.
        /// </summary>
        private int Normalize(double value)
        {
            return (((value.ToInt32(this.range.Decimals) + (this.range.Step / 2)) / this.range.Step)
                        * this.range.Step * 10000) / (this.range.UpperValue - this.range.LowerValue) - this.Offset;
        }

        /// <summary>
        /// Adds Offset, scales by span/10000 and rounds half up to a step: Offset 0, span 1000,
        /// Step 10 turn 5000 into 505/10*10 = 500.
        /// </summary>
        private double Customize(int value)
        {
            return (double)((((value + this.Offset) * (this.range.UpperValue - this.range.LowerValue) / 10000) + (this.range.Step / 2))
                        / this.range.Step * this.range.Step).ToDouble(3);
        }

        public override ResultClass SetText(string s)
        {
            ResultClass result = Validator.ValidateFloatInput(s, Customize(LowerBound), Customize(UpperBound));
            if (result)
            {
                this.Value = Normalize(s.ParseDouble());
            }
            return result;
        }
    }
}
