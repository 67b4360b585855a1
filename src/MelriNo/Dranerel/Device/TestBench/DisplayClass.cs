using System;
using System.ComponentModel;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench Display implementation class.
    /// </summary>
    public class DisplayClass : ElementClass
    {
        private string value;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayClass"/> class.
        /// </summary>
        private DisplayClass()
        {
        }
        #endregion

        /// <summary>
        /// Creates the element of this class from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public static DisplayClass CreateFromXml(CommonXmlReaderClass reader)
        {
            DisplayClass retValue = new DisplayClass();
            retValue.LineLength = reader.ReadIntAttribute("LineLength", 0);
            retValue.PointsAreCrunched = reader.ReadBooleanAttribute("PointsAreCrunched", false);
            retValue.DefaultValue = reader.ReadStringAttribute("Default", string.Empty);
            retValue.Hint = reader.ReadStringAttribute("Hint", string.Empty);
            retValue.Caption = reader.ReadStringAttribute("Caption", string.Empty);
            retValue.Name = reader.ReadStringAttribute("Name", string.Empty);

            return retValue;
        }

        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        /// <value>The length of the line.</value>
        public int LineLength { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [points are crunched].
        /// </summary>
        /// <value><c>true</c> if [points are crunched]; otherwise, <c>false</c>.</value>
        public bool PointsAreCrunched {	get; private set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue { get; private set; }

        /// <summary>
        /// Writes the data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteDataToBuffer(BufferWriterClass writer)
        {
            string dataTemp = Data;
            // With crunched points, a '.' or ',' takes no display position of its own. It is
            // folded into the preceding character by setting bit 7.
            if (PointsAreCrunched == true)
            {
                if (dataTemp.Length > 0)
                {
                    // A leading point has no character to attach to, so a space is inserted to
                    // carry it. For example, ".5" becomes " .5".
                    if (dataTemp[0] == '.' || dataTemp[0] == ',')
                    {
                        dataTemp = dataTemp.Insert(0, " ");
                    }
                }
                for (int i = 1; i < dataTemp.Length; i++)
                {
                    if (dataTemp[i] == '.' || dataTemp[i] == ',')
                    {
                        // The second of two adjacent points gets its own space to attach to. For
                        // example, "1.." becomes "1. .", which is two display characters.
                        if (dataTemp[i - 1] == '.' || dataTemp[i - 1] == ',')
                        {
                            dataTemp = dataTemp.Insert(i, " ");
                        }
                    }
                }

                byte currentChar = 0;
                string newString = "";
                for (int i = 0; i < dataTemp.Length; i++)
                {
                    // The cast keeps only the low eight bits of each char.
                    currentChar = (byte)dataTemp[i];
                    if ((i + 1) < dataTemp.Length)
                    {
                        if (dataTemp[i + 1] == '.' || dataTemp[i + 1] == ',')
                        {
                            // For example, "1.5": '1' (49) with bit 7 becomes 177, then '5'. The
                            // increment skips the point that was folded in.
                            currentChar |= (1 << 7);
                            i++;
                        }
                    }
                    newString += ((char)currentChar).ToString();
                }
                dataTemp = newString;
            }
            // The result is written with LineLength as its length.
            writer.WriteString(dataTemp, StringStreamingEnum.SsEmbedSpaces, LineLength);
        }

        /// <summary>
        /// Reads the data from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadDataFromBuffer(BufferReaderClass reader)
        {
            throw new NotSupportedException("method DisplayClass.ReadDataFromBuffer isn't supported.");
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            return GetValue();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetData(string value)
        {
            SetValue(value);
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public ResultClass ValidateData(string value)
        {
            // Starts as success; ErrorMessage is set only when the text is too long.
            ResultClass retValue = true;

            // Counts display positions in the same way WriteDataToBuffer encodes them. A point
            // after a non-point character costs nothing. For example, "12.5" counts 3 and "1.."
            // counts 2.
            int actualLength = value.Length;
            if (PointsAreCrunched)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (i > 0)
                    {
                        if (value[i] == '.' || value[i] == ',')
                        {
                            if (value[i - 1] != '.' && value[i - 1] != ',')
                            {
                                actualLength--;
                            }
                        }
                    }
                }
            }
            

            if (LineLength < actualLength)
            {
                retValue.ErrorMessage = String.Format(Texts.DisplayErrorMessage, actualLength, this.LineLength);
            }
            // The result is also kept in HasValidData, so the element remembers its last
            // validation.
            this.HasValidData = retValue;

            return this.HasValidData;
        }
    }
}
