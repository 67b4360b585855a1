/*
 * Holds one Eds81x switch-point parameter set and converts it between properties, a 14-byte block
 * and an HTML summary. Initialize and ReadFromBuffer parse the block, WriteToBuffer writes it to a
 * caller's writer, and GetSectionData writes it into a private reusable 14-byte array.
 * RestoreDefaultParameter derives default thresholds from the measurement range. WriteHtmlText
 * decodes OutputFunction into a mode and a direction, then shows the matching threshold pair plus
 * both delays.
 */
using System;
using System.IO;
using MelriNo.Io;
using System.Text;

namespace MelriNo.ZbeP1Win.Sections.Eds81x
{
    public class SwitchPointSectionClass 
    {
        /// <summary>
        /// Channel is fixed at 1; it is written as the first byte, but the channel byte read back
        /// is discarded.
        /// </summary>
        public byte Channel
        {
            get
            {
                return 1;
            }
           
        }

        public byte OutputFunction {get; set;}
        public Int16 SwitchPoint {get; set;}
        public Int16 SwitchBackPoint {get; set;}
        public UInt16 SwitchDelay {get; set;}
        public UInt16 SwitchBackDelay {get; set;}

        public Int16 WindowUpperValue {get; set;}
        public Int16 WindowLowerValue {get; set;}

        /// <summary>
        /// dlMs and dlWriter wrap the dataList array for GetSectionData. Field initializers run
        /// before the constructor body, so dataList already exists when the stream is created.
        /// </summary>
        MemoryStream dlMs;
        BufferWriterClass dlWriter;

        public SwitchPointSectionClass()
        {
            dlMs = new MemoryStream(dataList);
            dlWriter = new BufferWriterClass(dlMs);
        }

        public void Initialize(byte[] dataList)
        {
            ReadSectionDataFromByteArray(dataList);
        }

        protected void ReadSectionDataFromByteArray(byte[] sectionData)
        {
            MemoryStream ms = new MemoryStream(sectionData);
            BufferReaderClass mr = new BufferReaderClass(ms);
            ReadFromBuffer(mr);
        }

        public void RestoreDefaultParameter(MeasurementInfoClass measurementInfo)
        {
            OutputFunction = 0;
            SwitchDelay = 0;
            SwitchBackDelay = 0;

            // Defaults derive from the span of range 0, read as a double with that range's
            // decimals. For example, a span reading 100 gives a switch-back point near 10 and a
            // switch point near 90. Because 0.10f and 0.90f are floats, the products are only
            // approximately 10 and 90 before ToInt16 converts them.
            int decimals = measurementInfo.GetMeasurementRange(0).Decimals;
            Double measRange = measurementInfo.GetMeasurementRange(0).Span.ToDouble(decimals);
            Double switchBackPoint = measRange * 0.10f; // Default: 10% von 100bar entspricht -> 10 bar
            Double switchPoint = measRange * 0.90f;  // Default: 90% von 100bar entspricht -> 90 bar
            SwitchBackPoint = switchBackPoint.ToInt16(decimals, false);
            SwitchPoint = switchPoint.ToInt16(decimals, false);
            // The window limits take the same defaults: upper from the switch point and lower from
            // the switch-back point.
            WindowUpperValue = switchPoint.ToInt16(decimals, false);
            WindowLowerValue = switchBackPoint.ToInt16(decimals, false);
        }

        /// <summary>
        /// The layout is 14 bytes, 1 + 1 + 4×2 + 2×2: channel and output function as bytes, then
        /// switch point, switch-back point, window upper and window lower as swapped Int16, then
        /// switch delay and switch-back delay as swapped UInt16.
        /// </summary>
        public void WriteToBuffer(BufferWriterClass writer)
        {
            writer.WriteByte(Channel);
            writer.WriteByte(OutputFunction);
            writer.WriteInt16Swapped(SwitchPoint);
            writer.WriteInt16Swapped(SwitchBackPoint);
            writer.WriteInt16Swapped(WindowUpperValue);
            writer.WriteInt16Swapped(WindowLowerValue);
            writer.WriteUInt16Swapped(SwitchDelay);
            writer.WriteUInt16Swapped(SwitchBackDelay);

        }

        /// <summary>
        /// Parses the layout that WriteToBuffer writes, in the same order, so any field change must
        /// be made here, in WriteToBuffer and in GetSectionData.
        /// </summary>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            reader.ReadByte(); // Channel
            OutputFunction = reader.ReadByte();
            SwitchPoint = reader.ReadInt16Swapped();
            SwitchBackPoint = reader.ReadInt16Swapped();
            WindowUpperValue = reader.ReadInt16Swapped();
            WindowLowerValue = reader.ReadInt16Swapped();
            SwitchDelay = reader.ReadUInt16Swapped();
            SwitchBackDelay = reader.ReadUInt16Swapped();

        }
        byte[] dataList = new byte[14];

        public byte[] GetSectionData()
        {
            // Rewinding lets every call overwrite the same 14 bytes. Callers get the same array
            // each time, so a later call changes data returned earlier.
            dlMs.Position = 0;

            dlWriter.WriteByte(Channel);
            dlWriter.WriteByte(OutputFunction);
            dlWriter.WriteInt16Swapped(SwitchPoint);
            dlWriter.WriteInt16Swapped(SwitchBackPoint);
            dlWriter.WriteInt16Swapped(WindowUpperValue);
            dlWriter.WriteInt16Swapped(WindowLowerValue);
            dlWriter.WriteUInt16Swapped(SwitchDelay);
            dlWriter.WriteUInt16Swapped(SwitchBackDelay);
            return dataList;
        }

        public string WriteHtmlText(string sectionTitle, MeasurementInfoClass measurementInfo)
        {
        
            StringBuilder sb = new StringBuilder();
            sb.Append("<h3>");
            sb.Append(sectionTitle);
            sb.AppendLine("</h3>");
            sb.AppendLine("<table border=\"0\">");

			// OutputFunction packs mode and direction: values above 1 mean window mode, and 1 and
			// 3 mean normally closed. So 0 is two-point normally open, 1 is two-point normally
			// closed, 2 is window normally open, 3 is window normally closed, and anything above 3
			// is window normally open.
			int eds81xMode = 0;
            if (OutputFunction > 1)
            {
				eds81xMode = 1;
            }
            int eds81xDirection = 0;
            if (OutputFunction == 1 || OutputFunction == 3)
            {
				eds81xDirection = 1;
            }
				
			sb.Append("<tr><td width=\"250\">");
			sb.Append(Texts.CdMode);
			sb.Append("</td><td>");
			if (eds81xMode == 0)
			{
				sb.Append(Texts.CdMode2Point);
			}
			else
			{
				sb.Append(Texts.CdModeWindow);
			}
			sb.AppendLine("</td></tr>");
			sb.Append("<tr><td width=\"250\">");

			sb.Append(Texts.SwitchingDirection);
			sb.Append("</td><td>");
			if (eds81xDirection == 0)
			{
				sb.Append(Texts.NormallyOpen);
			}
			else
			{
				sb.Append(Texts.NormallyClose);
			}
			sb.AppendLine("</td></tr>");

			// Only the threshold pair of the active mode is shown, each converted with the
			// decimals of range 0 and followed by its unit.
			if (eds81xMode == 0)
            {
                sb.Append("<tr><td width=\"250\">");
                sb.Append(Texts.EcdSwitchPoint);
                sb.Append("</td><td>");
                sb.Append(String.Format("{0} {1}", SwitchPoint.ToDouble(measurementInfo.GetMeasurementRange(0).Decimals), measurementInfo.GetMeasurementRange(0).Unit));
                sb.AppendLine("</td></tr>");

                sb.Append("<tr><td width=\"250\">");
                sb.Append(Texts.EcdSwitchBackPoint);
                sb.Append("</td><td>");
                sb.Append(String.Format("{0} {1}", SwitchBackPoint.ToDouble(measurementInfo.GetMeasurementRange(0).Decimals), measurementInfo.GetMeasurementRange(0).Unit));
                sb.AppendLine("</td></tr>");
            }
            else
            {
                sb.Append("<tr><td width=\"250\">");
                sb.Append(Texts.EcdWindowUpper);
                sb.Append("</td><td>");
                sb.Append(String.Format("{0} {1}", WindowUpperValue.ToDouble(measurementInfo.GetMeasurementRange(0).Decimals), measurementInfo.GetMeasurementRange(0).Unit));
                sb.AppendLine("</td></tr>");

                sb.Append("<tr><td width=\"250\">");
                sb.Append(Texts.EcdWindowLower);
                sb.Append("</td><td>");
                sb.Append(String.Format("{0} {1}", WindowLowerValue.ToDouble(measurementInfo.GetMeasurementRange(0).Decimals), measurementInfo.GetMeasurementRange(0).Unit));
                sb.AppendLine("</td></tr>");
            }

            sb.Append("<tr><td width=\"250\">");
            sb.Append(Texts.OnDelay);
            sb.Append("</td><td>");
            // Delays are shown unscaled with a fixed ms suffix.
            sb.Append(String.Format("{0} {1}", SwitchDelay, "ms"));
            sb.AppendLine("</td></tr>");

            sb.Append("<tr><td width=\"250\">");
            sb.Append(Texts.OffDelay);
            sb.Append("</td><td>");
            sb.Append(String.Format("{0} {1}", SwitchBackDelay, "ms"));
            sb.AppendLine("</td></tr>");

            sb.AppendLine("</table>");

            return sb.ToString();
        }

    }
}
