/*
 * Base measurement description that holds the range list and converts between normalized integers
 * and scaled values for a chosen range. Customize and Format go from normalized to scaled, and
 * Normalize goes back.
 */
using System;
using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
  public class MeasurementInfoClass
  {
    protected IList<MeasurementRangeClass> measurementRangeList;

    public MeasurementInfoClass(IList<MeasurementRangeClass> measurementRangeList)
    {
      this.measurementRangeList = measurementRangeList;
    }

    public MeasurementRangeClass GetMeasurementRange(int rangeIndex)
    {
      return measurementRangeList[rangeIndex];
    }

    /// <summary>
    /// Applies Customize, then formats with the range's decimal count.
    /// </summary>
    public string Format(int value, int rangeIndex)
    {
      // Customizing
      double customizedValue = Customize(value, rangeIndex);

      // Formatting entsprechend der Anzahl der Dezimalstellen
        string s = customizedValue.Format(measurementRangeList[rangeIndex].Decimals);

      return s;
    }

    /// <summary>
    /// Scales a value given in ten-thousandths of the span, rounds half up, then adds the lower
    /// value. For example, value 2500, span 400, lower 100: 2500*400=1000000, +5000, /10000 = 100,
    /// +100 = 200, then converted with the range's decimals.
    /// </summary>
    public double Customize(int value, int rangeIndex)
    {
      int iVal = value;
      iVal *= measurementRangeList[rangeIndex].Span;
      iVal += 5000;
      iVal /= 10000;
      iVal += measurementRangeList[rangeIndex].LowerValue;

      return iVal.ToDouble(measurementRangeList[rangeIndex].Decimals);
    }

    /// <summary>
    /// Inverse of Customize, except the division truncates instead of rounding. For example, 200
    /// with lower 100 and span 400 gives 100*10000/400 = 2500. A span of zero throws
    /// DivideByZeroException.
    /// </summary>
    public int Normalize(double value, int rangeIndex)
    {
      int iVal = value.ToInt32(measurementRangeList[rangeIndex].Decimals, false);
      iVal -= measurementRangeList[rangeIndex].LowerValue;
      iVal *= 10000;
      iVal /= measurementRangeList[rangeIndex].Span;

      return iVal;
    }

    public int MeasurementRangeCount { get { return measurementRangeList.Count; } }
  }
}
