/*
 * Holds the measurement description for one device kind: the range list kept by the base class,
 * plus a switch output variant and a range span, offset and step. CreateFromXml builds it from a
 * MeasurementInfo element. That element's attributes carry these values and a count, and its
 * children are parsed as the ranges.
 */
using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
  public class Eds4kDeviceMeasurementInfoClass : MeasurementInfoClass
  {
    public Eds4kDeviceMeasurementInfoClass(byte switchOutputVariant, ushort rangeSpan, short rangeOffset,
      ushort rangeStep, IList<MeasurementRangeClass> measurementRangeList)
      : base(measurementRangeList)
    {
      SwitchOutputVariant = switchOutputVariant;
      RangeSpan = rangeSpan;
      RangeOffset = rangeOffset;
      RangeStep = rangeStep;
    }

    public byte UnitCode { get; private set; }
    public byte SwitchOutputVariant { get; private set; }
    public ushort RangeSpan { get; private set; }
    public short RangeOffset { get; private set; }
    public ushort RangeStep { get; private set; }

    public static Eds4kDeviceMeasurementInfoClass CreateFromXml(XmlReaderClass reader)
    {
      reader.ReadStartElement("MeasurementInfo");

      // Anzahl der Meldebereiche
      int rangeCount = reader.ReadInt32Attribute("RangeCount");
      // Each attribute is read as a 32-bit integer and then narrowed by a cast to the property's
      // type (byte, ushort or short).
      byte switchOutputVariant = (byte)reader.ReadInt32Attribute("SwitchOutputVariant");
      ushort span = (ushort)reader.ReadInt32Attribute("Span");
      short offset = (short)reader.ReadInt32Attribute("Offset");
      ushort step = (ushort)reader.ReadInt32Attribute("Step");

      List<MeasurementRangeClass> measurementRangeList = new List<MeasurementRangeClass>();
	    // Reads exactly RangeCount range entries in document order. A count of zero or less gives
	    // an empty list.
	    for (int rangeIndex = 0; rangeIndex < rangeCount; rangeIndex++)
      {
        measurementRangeList.Add(MeasurementRangeClass.CreateFromXml(reader));
      }

      // The element is closed only after every range has been consumed, so the reader is left
      // after the whole MeasurementInfo element.
      reader.ReadEndElement();

      return new Eds4kDeviceMeasurementInfoClass(switchOutputVariant, span, offset, step, measurementRangeList);
    }
  }
}
