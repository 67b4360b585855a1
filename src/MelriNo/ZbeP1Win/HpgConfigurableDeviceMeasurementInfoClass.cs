/*
 * Describes which quantity a configurable device measures as a one-letter code (P, T or L) and
 * maps that code to a localized label and a short display string. CreateFromXml reads the ranges
 * first and only then infers the code from their units. The code therefore depends on the order of
 * the ranges, and it is empty when no unit is recognized.
 */
using System.Collections.Generic;

using MelriNo.Dranerel.Jobs;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
  public class HpgConfigurableDeviceMeasurementInfoClass : MeasurementInfoClass
  {
    public HpgConfigurableDeviceMeasurementInfoClass(string code, IList<MeasurementRangeClass> measurementRangeList) : base(measurementRangeList)
    {
      Code = code;
    }

    public string Text { get { return GetText(); } }

    /// <summary>
    /// An empty or unknown code gives an empty string, not an error.
    /// </summary>
    private string GetText()
    {
      string s = "";
      if (Code == "P") s = Texts.Pressure;
      else if (Code == "T") s = Texts.Temperature;
      else if (Code == "L") s = Texts.Level;

      return s;
    }

    public string SevenSegmentText { get { return GetSevenSegmentText(); } }

    /// <summary>
    /// Returns fixed strings of at most four characters for a seven-segment display. Any other code
    /// gives an empty string.
    /// </summary>
    private string GetSevenSegmentText()
    {
      string s = "";
      if (Code == "P") s = "Pres";
      else if (Code == "T") s = "Temp";
      else if (Code == "L") s = "Niv";

      return s;
    }

	 public string Code { get; private set; }
    
	 public static HpgConfigurableDeviceMeasurementInfoClass CreateFromXml(XmlReaderClass reader)
    {
      reader.ReadStartElement("MeasurementInfo");
      int rangeCount = reader.ReadInt32Attribute("RangeCount");

      List<MeasurementRangeClass> measurementRangeList = new List<MeasurementRangeClass>();
	    for (int rangeIndex = 0; rangeIndex < rangeCount; rangeIndex++)
	    {
		    MeasurementRangeClass measurementRange = MeasurementRangeClass.CreateFromXml(reader);
		    measurementRangeList.Add(measurementRange);
	    }

      reader.ReadEndElement();

      return new HpgConfigurableDeviceMeasurementInfoClass(GetCodeFromMeasurementRangeList(measurementRangeList),
                                                                                            measurementRangeList);
    }

    /// <summary>
    /// Scans the ranges in order and returns the code of the first range whose trimmed, lower-cased
    /// unit is a known length, pressure or temperature unit. For example, units "V" then " BAR "
    /// give P. Returns an empty string when the list is empty or no unit matches.
    /// </summary>
    private static string GetCodeFromMeasurementRangeList(IList<MeasurementRangeClass> measurementRangeList)
    {
      foreach (MeasurementRangeClass measureMentRange in measurementRangeList)
      {
        string unit = measureMentRange.Unit.Trim().ToLower();
        if ((unit == "cm") || (unit == "inch") || (unit == "m") || (unit == "mm") || (unit == "in"))
          return "L";
        if ((unit == "bar") || (unit == "psi") || (unit == "mpa"))
          return "P";
        if ((unit == "°c") || (unit == "°f") || (unit == "kelvin"))
          return "T";
      }
      return "";
    }
  }
}
