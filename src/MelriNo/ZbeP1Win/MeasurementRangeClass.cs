using System;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The class which contains a measurement range.
    /// </summary>
    public class MeasurementRangeClass
    {
        /// <summary>
        /// Creates a measurement range class.
        /// </summary>
        /// <param name="lowerValue">The lower value of the measurement range.</param>
        /// <param name="upperValue">The upper value of the measurement range.</param>
        public MeasurementRangeClass(int lowerValue, int upperValue, int decimals, string unit)
        {
            this.LowerValue = lowerValue;
            this.UpperValue = upperValue;
            this.Decimals = decimals;
            this.Unit = unit;
        }

        /// <summary>
        /// The lower value of the range.
        /// </summary>
        public int LowerValue { get; private set; }

        /// <summary>
        /// The upper value of the range.
        /// </summary>
        public int UpperValue { get; private set; }

        /// <summary>
        /// Gets the decimals of the range.
        /// </summary>
        public int Decimals { get; private set; }

        /// <summary>
        /// Gets the unit of the range.
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// The range span (upper value - lower value).
        /// </summary>
        public int Span
        {
            get
            {
                // For example, 0..340 gives 340. The result is negative if UpperValue is below
                // LowerValue.
                return UpperValue - LowerValue;
            }
        }

        /// <summary>
        /// Creates a measurement range class from a string (24.11.2012 20:30z).
        /// </summary>
        /// <param name="csvPart">The string representing the measurement range (0;340;0;bar); on return it holds the remaining part.</param>
        /// <returns>The measurement range class.</returns>
        public static MeasurementRangeClass CreateFromCsv(ref string csvPart)
        {
            MeasurementRangeClass item = null;

            string[] splitted = csvPart.Split(';');

            if (splitted.Length >= 4)
            {
                // Cleared only after the field count check, so a failed parse leaves the caller's
                // string intact.
                csvPart = "";

                item = new MeasurementRangeClass(ParseExtensions.ParseInt32(splitted[0]),
                                                 ParseExtensions.ParseInt32(splitted[1]),
                                                 ParseExtensions.ParseInt32(splitted[2]),
                                                 splitted[3].Trim());
                
                for (int i = 4; i < splitted.Length; i++)
                {
                    if (csvPart != "")
                    {
                        csvPart += ';';
                    }

                    csvPart += splitted[i];
                }
            }

            return item;
        }

        /// <summary>
        /// Creates measurement range class from an xml file (17.04.2012 10:11z).
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <returns>Returns the measurement range class.</returns>
        public static MeasurementRangeClass CreateFromXml(XmlReaderClass reader)
        {
            // Reads one "Range" element whose four attributes map one to one onto the constructor
            // arguments.
            reader.ReadStartElement("Range");

            int lowerValue = reader.ReadInt32Attribute("LowerValue");
            int upperValue = reader.ReadInt32Attribute("UpperValue");
            int decimals = reader.ReadInt32Attribute("Decimals");
            string unit = reader.ReadStringAttribute("Unit");
            reader.ReadEndElement();

            return new MeasurementRangeClass(lowerValue, upperValue, decimals, unit);
        }
    }
}
