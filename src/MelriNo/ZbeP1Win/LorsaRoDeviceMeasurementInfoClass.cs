/*
 * Measurement description that adds a range span, offset and step as plain integers to the shared
 * range list. Unlike the Eds4k variant, it has no XML factory and no switch output variant.
 */
using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
  public class LorsaRoDeviceMeasurementInfoClass : MeasurementInfoClass
  {
    public LorsaRoDeviceMeasurementInfoClass(IList<MeasurementRangeClass> measurementRangeList, int rangeSpan,
      int rangeOffset, int rangeStep)
            : base(measurementRangeList)
    {
      RangeSpan = rangeSpan;
      RangeOffset = rangeOffset;
      RangeStep = rangeStep;
    }

    public int RangeSpan { get; private set; }
    public int RangeOffset { get; private set; }
    public int RangeStep { get; private set; }
  }
}
