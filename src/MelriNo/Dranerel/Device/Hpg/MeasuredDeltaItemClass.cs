/*
 * Displays a measured delta in the units of its measurement range, rounded to the range step.
 */
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    public class MeasuredDeltaItemClass : MeasuredValueItemClass
    {
        public override string GetText()
        {
            int offsettedValue = this.Value + this.Offset;
            // RangeId indexes MeasurementRanges directly, so that array must be loaded before text
            // is requested.
            MeasurementRangeClass measurementRange = this.manager.MeasurementRanges[this.RangeId];
            return ((((offsettedValue * (measurementRange.UpperValue - measurementRange.LowerValue) / 10000) + (measurementRange.Step / 2)) / measurementRange.Step
                        * measurementRange.Step).ToDouble(3)).Format(measurementRange.Decimals) + " " + measurementRange.Unit;
        }
    }
}
