using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    public class MeasuredDeltaItemClass : MeasuredValueItemClass
    {
        public override string GetText()
        {
            int offsettedValue = this.Value + this.Offset;
            MeasurementRangeClass rnge = this.manager.MeasurementRanges[this.RangeId];
            return ((((offsettedValue * (rnge.UpperValue - rnge.LowerValue) / 10000) + (rnge.Step / 2)) / rnge.Step
                        * rnge.Step).ToDouble(3)).Format(rnge.Decimals) + " " + rnge.Unit;
        }
    }
}
