/*
 * Models a device with two switching points. Calibration data fixes the measuring range, decimals
 * and unit, a port control word holds window mode and both switching directions, and two
 * switching-point records store threshold, hysteresis and delays. Thresholds and hysteresis are
 * kept on a 0..2000 scale of the range: Customize turns them into display strings and Normalize
 * turns strings back. Delays are kept in steps of 8 ms. Settings move in and out as byte sections,
 * can be loaded from an HTML configuration file object and are rendered as an HTML report. The
 * connected flag chosen at construction decides whether a file may replace the calibration or must
 * match it.
 */
using System;
using System.IO;
using System.Text;
using MelriNo.Dranerel;
using MelriNo.Io;
using MelriNo.ZbeP1Win.LorsaRo;

namespace MelriNo.ZbeP1Win
{
    public class Eds4kDeviceClass
    {
        /// <summary>
        /// Number of 16-bit words in Data. Word 20 holds the checksum and CalcCrc sums only words
        /// 0..19, so word 21 is covered by neither.
        /// </summary>
        public const int CompleteDataSize = 22;
        private const int CrcAddress = 20;

        private InternalCalibrationDataClass internalCalibrationData;
        private PortControlWordClass portControlWord;
        /// <summary>
        /// Exactly two entries, index 0 for P1 and index 1 for P2; each is built with a reference
        /// back to this device and its own index.
        /// </summary>
        internal InternalSwitchingPointDataClass[] InternalSwitchingPointData;
        internal ushort[] Data;
        private DeviceInformationClass deviceInformations;
        private SupportedDeviceManagerClass supportedDeviceManager;
        /// <summary>
        /// Fixed at construction. When true, ReadDataFromFile only checks a file's calibration
        /// against the current one, and SetSwitchingMode leaves SpValent untouched.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Written only by SetMaterialNumber, which also refreshes deviceInformations.
        /// </summary>
        private uint materialNumber;

        /// <summary>
        /// Data starts as 22 zero words. MaterialNumber is 0 and deviceInformations stays null
        /// until MaterialNumber is set.
        /// </summary>
        public Eds4kDeviceClass(SupportedDeviceManagerClass supportedDeviceManager, bool connected)
        {
            this.connected = connected;
            this.supportedDeviceManager = supportedDeviceManager;
            internalCalibrationData = new InternalCalibrationDataClass();
            portControlWord = new PortControlWordClass(this);

            Data = new ushort[CompleteDataSize];

            InternalSwitchingPointData = new InternalSwitchingPointDataClass[2];
            InternalSwitchingPointData[0] = new InternalSwitchingPointDataClass(this, 0);
            InternalSwitchingPointData[1] = new InternalSwitchingPointDataClass(this, 1);
        }

        internal InternalCalibrationDataClass InternalCalibrationData
        {
            get { return internalCalibrationData; }
        }

        internal PortControlWordClass PortControlWord
        {
            get { return portControlWord; }
        }

        /// <summary>
        /// Same text as the range row of GetHtmlBody. For example, offset 0, span 40, step 10 and 1
        /// decimal give "0..40" followed by the unit.
        /// </summary>
        public string Range
        {
            get { return GetRange(); }
        }
        private string GetRange()
        {
            return string.Format("{0}..{1} {2}", LowerValue, UpperValue, Unit);
        }

        public string DeviceCaption
        {
            get { return GetDeviceCaption(); }
        }
        /// <summary>
        /// Uses the type key of the device information found for the last MaterialNumber. While no
        /// lookup has run, or the lookup returned null, the generic caption is used.
        /// </summary>
        private string GetDeviceCaption()
        {
            string result;
            if(deviceInformations != null)
            {
                result = deviceInformations.TypeKey;
            }
            else
            {
                result = Texts.Eds4kSimpleCaption;
            }

            return result;
        }

        public int SwitchOutputVariant
        {
            get { return GetSwitchOutputVariant(); }
        }

        /// <summary>
        /// Variants 2, 4 and 6 have two switching points. Variants 1, 3, 5 and every other value
        /// count as one.
        /// </summary>
        public int SpCount
        {
            get
            {
                if(SwitchOutputVariant == 1 || SwitchOutputVariant == 3 || SwitchOutputVariant == 5)
                {
                    return 1;
                }
                if(SwitchOutputVariant == 2 || SwitchOutputVariant == 4 || SwitchOutputVariant == 6)
                {
                    return 2;
                }
                return 1;
            }
        }
        private int GetSwitchOutputVariant()
        {
            return internalCalibrationData.SwitchOutputVariant;
        }

        public string ThresholdP1
        {
            get { return GetThresholdP1(); }
            set { SetThresholdP1(value); }
        }
        private string GetThresholdP1()
        {
            return Customize(InternalSwitchingPointData[0].SwitchingPoint);
        }
        private void SetThresholdP1(string value)
        {
            InternalSwitchingPointData[0].SwitchingPoint = Normalize(value);
        }

        public string HystereseP1
        {
            get { return GetHystereseP1(); }
            set { SetHystereseP1(value); }
        }
        private string GetHystereseP1()
        {
            return Customize(InternalSwitchingPointData[0].Hysterese);
        }
        private void SetHystereseP1(string value)
        {
            InternalSwitchingPointData[0].Hysterese = Normalize(value);
        }

        public string OnDelayP1
        {
            get { return GetOnDelayP1(); }
            set { SetOnDelayP1(value); }
        }
        private string GetOnDelayP1()
        {
            // OnDelay is stored in steps of 8, so a stored 3 reads as "24".
            return (InternalSwitchingPointData[0].OnDelay * 8).Format();
        }
        private void SetOnDelayP1(string value)
        {
            int v = value.ParseInt32();
            // Rounds to the nearest multiple of 8: 20 gives (20+4)/8 = 3, which reads back as 24,
            // and 19 gives 2, which reads back as 16. Inputs of 2044 or more exceed a byte, and in
            // an unchecked context the cast keeps only the low 8 bits.
            InternalSwitchingPointData[0].OnDelay = (byte)((v + 4) / 8);
        }

        public string OffDelayP1
        {
            get { return GetOffDelayP1(); }
            set { SetOffDelayP1(value); }
        }
        private string GetOffDelayP1()
        {
            return (InternalSwitchingPointData[0].OffDelay * 8).Format();
        }
        private void SetOffDelayP1(string value)
        {
            int v = value.ParseInt32();
            InternalSwitchingPointData[0].OffDelay = (byte)((v + 4) / 8);
        }

        /// <summary>
        /// The P2 accessors mirror the P1 ones, including the 8-step delay rounding, but act on
        /// InternalSwitchingPointData[1].
        /// </summary>
        public string ThresholdP2
        {
            get { return GetThresholdP2(); }
            set { SetThresholdP2(value); }
        }
        private string GetThresholdP2()
        {
            return Customize(InternalSwitchingPointData[1].SwitchingPoint);
        }
        private void SetThresholdP2(string value)
        {
            InternalSwitchingPointData[1].SwitchingPoint = Normalize(value);
        }

        public string HystereseP2
        {
            get { return GetHystereseP2(); }
            set { SetHystereseP2(value); }
        }
        private string GetHystereseP2()
        {
            return Customize(InternalSwitchingPointData[1].Hysterese);
        }
        private void SetHystereseP2(string value)
        {
            InternalSwitchingPointData[1].Hysterese = Normalize(value);
        }

        public string OnDelayP2
        {
            get { return GetOnDelayP2(); }
            set { SetOnDelayP2(value); }
        }
        private string GetOnDelayP2()
        {
            return (InternalSwitchingPointData[1].OnDelay * 8).Format();
        }
        private void SetOnDelayP2(string value)
        {
            int v = value.ParseInt32();
            InternalSwitchingPointData[1].OnDelay = (byte)((v + 4) / 8);
        }

        public string OffDelayP2
        {
            get { return GetOffDelayP2(); }
            set { SetOffDelayP2(value); }
        }
        private string GetOffDelayP2()
        {
            return (InternalSwitchingPointData[1].OffDelay * 8).Format();
        }
        private void SetOffDelayP2(string value)
        {
            int v = value.ParseInt32();
            InternalSwitchingPointData[1].OffDelay = (byte)((v + 4) / 8);
        }

        /// <summary>
        /// Decimals is the calibration RangePoint, the same power of ten that LowerValue and
        /// UpperValue divide by.
        /// </summary>
        public int Decimals
        {
            get { return internalCalibrationData.RangePoint; }
        }

        /// <summary>
        /// Maps a 0..2000 value linearly onto LowerValue..UpperValue: with range 0..40.0, a stored
        /// 1000 gives 1000 * 40 / 2000 + 0 = 20. The result is formatted with RangePoint decimals.
        /// </summary>
        private string Customize(ushort normalizedValue)
        {
            float result = normalizedValue * (UpperValue - LowerValue);
            result /= 2000;
            result += LowerValue;
            return result.Format(internalCalibrationData.RangePoint);
        }

        /// <summary>
        /// Inverse of Customize, done in integers. The parsed value, converted with RangePoint
        /// decimals, is set against the raw RangeOffset and RangeSpan * RangeStep + RangeOffset
        /// that LowerValue and UpperValue are built from. With offset 0, span times step 400 and a
        /// converted value of 200, (200 - 0) * 2000 / 400 gives 1000.
        /// </summary>
        private ushort Normalize(string value)
        {
            double d = value.ParseDouble();
            int v = d.ToInt32(internalCalibrationData.RangePoint);

            // skaliert
            int mi = internalCalibrationData.RangeOffset;
            int ma = internalCalibrationData.RangeSpan * internalCalibrationData.RangeStep + internalCalibrationData.RangeOffset;
            v -= mi;
            v *= 2000;
            // Integer division truncates toward zero. A zero span or step makes ma equal mi and
            // throws DivideByZeroException.
            v /= ma - mi;

            // Values below the offset or above the top of the range fall outside 0..2000. In an
            // unchecked context the ushort cast then keeps only the low 16 bits.
            return (ushort)v;
        }

        public string Unit
        {
            get { return GetUnit(); }
        }
        /// <summary>
        /// Unit code 0x50 selects the psi text; every other code falls back to bar.
        /// </summary>
        private string GetUnit()
        {
            string result;
            if(internalCalibrationData.Unit == 0x50)
            {
                result = Texts.Eds4kPsi;
            }
            else
            {
                result = Texts.Eds4kBar;
            }
            return result;
        }

        public float LowerValue
        {
            get { return GetLowerValue(); }
        }
        /// <summary>
        /// An offset of -10 with RangePoint 1 gives -10 / 10^1 = -1.0.
        /// </summary>
        private float GetLowerValue()
        {
            float result = internalCalibrationData.RangeOffset / (float)Math.Pow(10, internalCalibrationData.RangePoint.ToDouble());
            return result;
        }

        public float UpperValue
        {
            get { return GetUpperValue(); }
        }
        /// <summary>
        /// The top of the range is offset plus span times step, scaled like LowerValue: span 40,
        /// step 10, offset 0 and RangePoint 1 give 400 / 10 = 40.0.
        /// </summary>
        private float GetUpperValue()
        {
            float result = (internalCalibrationData.RangeSpan * internalCalibrationData.RangeStep + internalCalibrationData.RangeOffset) / (float)Math.Pow(10, internalCalibrationData.RangePoint.ToDouble());
            return result;
        }

        /// <summary>
        /// Reads and writes word 20 of Data directly. Changing other words doesn't update it;
        /// VerifyCrc compares it with a fresh CalcCrc.
        /// </summary>
        public ushort Crc
        {
            get { return Data[CrcAddress]; }
            set { Data[CrcAddress] = value; }
        }

        public bool VerifyCrc()
        {
            return (CalcCrc() == Crc);
        }

        /// <summary>
        /// Adds words 0..19 modulo 2^16 and returns the ones' complement of the sum; words summing
        /// to 0x0005 give 0xFFFA. The unchecked block keeps the wrap from throwing even in a
        /// checked build.
        /// </summary>
        public ushort CalcCrc()
        {
            ushort result = 0;

            for(int i = 0; i <= 19; i++)
            {
                unchecked
                {
                    result += Data[i];
                }
            }
            return (ushort)(result ^ 0xFFFF);
        }

        /// <summary>
        /// Packs point index (0 or 1) as switching point, hysteresis, on delay and off delay. That
        /// fills 2 + 2 + 1 + 1 = 6 bytes of a 7-byte array, so the last byte stays 0.
        /// SetSwitchingPointData reads the same order back.
        /// </summary>
        public byte[] GetSwitchingPointData(int index)
        {
            byte[] result = new byte[7];
            MemoryStream ms = new MemoryStream(result);
            BufferWriterClass wr = new BufferWriterClass(ms);

            wr.WriteUInt16(InternalSwitchingPointData[index].SwitchingPoint);
            wr.WriteUInt16(InternalSwitchingPointData[index].Hysterese);
            wr.WriteByte(InternalSwitchingPointData[index].OnDelay);
            wr.WriteByte(InternalSwitchingPointData[index].OffDelay);

            return result;
        }

        /// <summary>
        /// Three bytes in the order SetSwitchingMode reads them: 1 for window mode or 0 otherwise,
        /// then the P1 and P2 switching directions as their enum values.
        /// </summary>
        public byte[] GetSwitchingMode()
        {
            byte[] data = new byte[3];
            data[0] = 0x00;
            if(PortControlWord.WindowMode)
            {
                data[0] = 0x01;
            }
            data[1] = (byte)PortControlWord.P1SwitchingDirection;
            data[2] = (byte)PortControlWord.P2SwitchingDirection;

            return data;
        }

        /// <summary>
        /// Builds an HTML fragment, not a full page. It has a caption, a table with device caption,
        /// material number and current local time, a heading that repeats number and time through
        /// the format strings, and a range and mode table. Then comes one table per switching
        /// point, P1 before P2. Window mode titles the two point tables as lower and upper value;
        /// otherwise they are titled as switching points 1 and 2, with the same rows either way.
        /// </summary>
        public string GetHtmlBody()
        {
            StringBuilder result = new StringBuilder();

            // caption
            result.Append("<h1>");
            result.Append(Texts.HtmlCaption);
            result.AppendLine("</h1>");

            // table with material number and datetime and type
            result.AppendLine("<table>");
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlDeviceId + "</td><td>" + GetDeviceCaption() + "</td></tr>");
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlMaterialNumber + "</td><td>" + MaterialNumber + "</td></tr>");
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlDateTime + "</td><td>" + DateTime.Now + "</td></tr>");
            result.AppendLine("</table>");

            result.Append("<h3>");
            // Texts.HtmlMaterialNumber serves as a plain label in the table above and as a format
            // string here, with MaterialNumber as argument {0}; HtmlDateTime is used the same way.
            result.Append(string.Format(Texts.HtmlMaterialNumber, MaterialNumber));
            result.Append("<br/>");
            result.Append(string.Format(Texts.HtmlDateTime, DateTime.Now));
            result.AppendLine("</h3>");

            result.Append("<h3>");
            result.Append(Texts.HtmlDeviceInformations);
            result.AppendLine("</h3>");
            result.AppendLine("<table border=\"0\">");

            // Messbereich
            result.Append("<tr><td width=\"250\">");
            result.Append(Texts.HtmlMessurementRange);
            result.Append("</td><td>");
            result.Append(string.Format("{0}..{1} {2}", LowerValue, UpperValue, Unit));
            result.AppendLine("</td></tr>");

            // mode
            result.Append("<tr><td width=\"250\">");
            result.Append(Texts.HtmlMode);
            result.Append("</td><td>");
            if(portControlWord.WindowMode)
            {
                result.Append(Texts.HtmlWindowMode);
            }
            else
            {
                result.Append(Texts.HtmlSpMode);
            }
            result.AppendLine("</td></tr>");

            result.AppendLine("</table>");

            if(portControlWord.WindowMode)
            {
                // unterer wert
                result.Append("<h3>");
                result.Append(Texts.HtmlWmLowerValue);
                result.AppendLine("</h3>");

                result.AppendLine("<table border=\"0\">");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.SwitchingDirection);
                result.Append("</td><td>");
                if(portControlWord.P1SwitchingDirection == SwitchingDirectionEnum.NormallyClose)
                {
                    result.Append(Texts.NormallyClose);
                }
                else
                {
                    result.Append(Texts.NormallyOpen);
                }
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlSwitchingValue);
                result.Append("</td><td>");
                result.Append(ThresholdP1 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlHysteresis);
                result.Append("</td><td>");
                result.Append(HystereseP1 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OnDelay);
                result.Append("</td><td>");
                // Delays print as the stored step count times 8, followed by " ms".
                result.Append(OnDelayP1 + " ms");
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OffDelay);
                result.Append("</td><td>");
                result.Append(OffDelayP1 + " ms");
                result.AppendLine("</td></tr>");

                result.AppendLine("</table>");

                // oberer wert
                result.Append("<h3>");
                result.Append(Texts.HtmlWmUpperValue);
                result.AppendLine("</h3>");

                result.AppendLine("<table border=\"0\">");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.SwitchingDirection);
                result.Append("</td><td>");
                if(portControlWord.P2SwitchingDirection == SwitchingDirectionEnum.NormallyClose)
                {
                    result.Append(Texts.NormallyClose);
                }
                else
                {
                    result.Append(Texts.NormallyOpen);
                }
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlSwitchingValue);
                result.Append("</td><td>");
                result.Append(ThresholdP2 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlHysteresis);
                result.Append("</td><td>");
                result.Append(HystereseP2 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OnDelay);
                result.Append("</td><td>");
                result.Append(OnDelayP2 + " ms");
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OffDelay);
                result.Append("</td><td>");
                result.Append(OffDelayP2 + " ms");
                result.AppendLine("</td></tr>");

                result.AppendLine("</table>");
            }
            else
            {
                // erster sp
                result.Append("<h3>");
                result.Append(Texts.Sp1);
                result.AppendLine("</h3>");

                result.AppendLine("<table border=\"0\">");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.SwitchingDirection);
                result.Append("</td><td>");
                if(portControlWord.P1SwitchingDirection == SwitchingDirectionEnum.NormallyClose)
                {
                    result.Append(Texts.NormallyClose);
                }
                else
                {
                    result.Append(Texts.NormallyOpen);
                }
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlSwitchingValue);
                result.Append("</td><td>");
                result.Append(ThresholdP1 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlHysteresis);
                result.Append("</td><td>");
                result.Append(HystereseP1 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OnDelay);
                result.Append("</td><td>");
                result.Append(OnDelayP1 + " ms");
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OffDelay);
                result.Append("</td><td>");
                result.Append(OffDelayP1 + " ms");
                result.AppendLine("</td></tr>");

                result.AppendLine("</table>");

                // zweiter sp
                result.Append("<h3>");
                result.Append(Texts.Sp2);
                result.AppendLine("</h3>");

                result.AppendLine("<table border=\"0\">");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.SwitchingDirection);
                result.Append("</td><td>");
                if(portControlWord.P2SwitchingDirection == SwitchingDirectionEnum.NormallyClose)
                {
                    result.Append(Texts.NormallyClose);
                }
                else
                {
                    result.Append(Texts.NormallyOpen);
                }
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlSwitchingValue);
                result.Append("</td><td>");
                result.Append(ThresholdP2 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.HtmlHysteresis);
                result.Append("</td><td>");
                result.Append(HystereseP2 + " " + Unit);
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OnDelay);
                result.Append("</td><td>");
                result.Append(OnDelayP2 + " ms");
                result.AppendLine("</td></tr>");

                result.Append("<tr><td width=\"250\">");
                result.Append(Texts.OffDelay);
                result.Append("</td><td>");
                result.Append(OffDelayP2 + " ms");
                result.AppendLine("</td></tr>");

                result.AppendLine("</table>");
            }

            return result.ToString();
        }

        public uint MaterialNumber
        {
            get { return materialNumber; }
            set { SetMaterialNumber(value); }
        }
        /// <summary>
        /// Every assignment repeats the lookup. When the lookup returns null, deviceInformations
        /// becomes null: DeviceCaption falls back to the generic caption, and
        /// RestoreDefaultParameter can no longer read measurement info.
        /// </summary>
        private void SetMaterialNumber(uint value)
        {
            materialNumber = value;
            deviceInformations = supportedDeviceManager.GetDeviceInformation(materialNumber);
        }

        /// <summary>
        /// Applies a saved configuration in one of two ways. When not connected, the file's
        /// material number must be known to the device manager, and the number and its calibration
        /// (offset, span, decimals, steps, unit) are then taken from the file. When connected, each
        /// of those values must equal the current one, and the first mismatch returns at once with
        /// both values in Details. In both cases exactly three sections are required, applied as
        /// mode, point 1 and point 2.
        /// </summary>
        public ResultClass ReadDataFromFile(LorsaRoHtmlConfigFileClass htmlFile)
        {
            // Starts from true; failure paths set ErrorMessage, and file-format problems also set
            // Details.
            ResultClass result = true;

            DeviceInformationClass deviceInformation = supportedDeviceManager.GetDeviceInformation((uint)htmlFile.MaterialNumber);
            if(!connected)
            {
                if(deviceInformation == null)
                {
                    result.ErrorMessage = Texts.FileErrorUnknownDeviceInformation.Format(htmlFile.MaterialNumber);
                }
                else
                {
                    // Going through the property also re-resolves deviceInformations for the
                    // file's material number.
                    MaterialNumber = (uint)htmlFile.MaterialNumber;

                    internalCalibrationData.RangeOffset = htmlFile.Offset;
                    internalCalibrationData.RangeSpan = htmlFile.Span;
                    internalCalibrationData.RangePoint = htmlFile.Decimals;
                    internalCalibrationData.RangeStep = htmlFile.Steps;
                    internalCalibrationData.Unit = htmlFile.Unit;

                    // Calibration is written before the section count is checked, so a file with
                    // the wrong count still leaves its material number and range in place.
                    if(htmlFile.SectionCount == 3)
                    {
                        SetSwitchingMode(htmlFile.SectionDataList[0]);
                        SetSwitchingPointData(0, htmlFile.SectionDataList[1]);
                        SetSwitchingPointData(1, htmlFile.SectionDataList[2]);
                    }
                    else
                    {
                        result.ErrorMessage = Texts.CommonFileError;
                        result.Details = string.Format(Texts.ErrorDetailsSectionCount, 3, htmlFile.SectionCount);
                    }
                }
            }
            else // connected
            {
                if((int)materialNumber != htmlFile.MaterialNumber)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsMaterialNumber, materialNumber, htmlFile.MaterialNumber);
                    return result;
                }
                if(internalCalibrationData.RangeOffset != htmlFile.Offset)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsRangeOffset, internalCalibrationData.RangeOffset, htmlFile.Offset);
                    return result;
                }
                if(internalCalibrationData.RangeSpan != htmlFile.Span)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsRangeSpan, internalCalibrationData.RangeSpan, htmlFile.Span);
                    return result;
                }
                if(internalCalibrationData.RangePoint != htmlFile.Decimals)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsDecimals, internalCalibrationData.RangePoint, htmlFile.Decimals);
                    return result;
                }
                if(internalCalibrationData.RangeStep != htmlFile.Steps)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsRangeSteps, internalCalibrationData.RangeStep, htmlFile.Steps);
                    return result;
                }
                if(internalCalibrationData.Unit != htmlFile.Unit)
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsUnit, internalCalibrationData.Unit, htmlFile.Unit);
                    return result;
                }

                // Sections are applied only after every calibration check passes. Because the
                // device is connected, SetSwitchingMode won't recompute SpValent here.
                if(htmlFile.SectionCount == 3)
                {
                    SetSwitchingMode(htmlFile.SectionDataList[0]);
                    SetSwitchingPointData(0, htmlFile.SectionDataList[1]);
                    SetSwitchingPointData(1, htmlFile.SectionDataList[2]);
                }
                else
                {
                    result.ErrorMessage = Texts.CommonFileError;
                    result.Details = string.Format(Texts.ErrorDetailsSectionCount, 3, htmlFile.SectionCount);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the 6-byte layout written by GetSwitchingPointData into the point at index; bytes
        /// past the sixth are ignored.
        /// </summary>
        public void SetSwitchingPointData(int index, byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            BufferReaderClass buf = new BufferReaderClass(ms);

            InternalSwitchingPointData[index].SwitchingPoint = buf.ReadUInt16();
            InternalSwitchingPointData[index].Hysterese = buf.ReadUInt16();
            InternalSwitchingPointData[index].OnDelay = buf.ReadByte();
            InternalSwitchingPointData[index].OffDelay = buf.ReadByte();
        }

        /// <summary>
        /// Any nonzero first byte means window mode. A direction byte that matches no named
        /// SwitchingDirectionEnum value is stored as its plain number.
        /// </summary>
        public void SetSwitchingMode(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            BufferReaderClass buf = new BufferReaderClass(ms);

            PortControlWord.WindowMode = (buf.ReadByte() > 0);
            PortControlWord.P1SwitchingDirection = (SwitchingDirectionEnum)buf.ReadByte();
            PortControlWord.P2SwitchingDirection = (SwitchingDirectionEnum)buf.ReadByte();

            // Only when not connected, SpValent is derived from the loaded directions: equal P1
            // and P2 directions give true.
            if(!connected)
            {
                SpValent = (PortControlWord.P1SwitchingDirection == PortControlWord.P2SwitchingDirection);
            }
        }

        /// <summary>
        /// Consulted by UpdateSwitchPointSettings for variant 2: true makes P2 take P1's direction,
        /// false gives P2 the opposite one.
        /// </summary>
        public bool SpValent { get; set; }

        /// <summary>
        /// Brings point 2 in line with point 1 according to the switch output variant. Variants 1,
        /// 2, 3, 5 and 6 update point 2 from point 1, variant 4 keeps both independent, and any
        /// other value changes nothing. Only variant 2 also sets the P2 direction.
        /// </summary>
        public void UpdateSwitchPointSettings()
        {
            if(internalCalibrationData.SwitchOutputVariant == 1)
            {
                InternalSwitchingPointData[1].UpdateData(InternalSwitchingPointData[0]);
            }
            else if(internalCalibrationData.SwitchOutputVariant == 2)
            {
                InternalSwitchingPointData[1].UpdateData(InternalSwitchingPointData[0]);
                SwitchingDirectionEnum p2 = PortControlWord.P1SwitchingDirection;
                // For example, P1 NormallyClose with SpValent false gives P2 NormallyOpen; with
                // SpValent true, P2 stays NormallyClose.
                if(!SpValent)
                {
                    if(PortControlWord.P1SwitchingDirection == SwitchingDirectionEnum.NormallyClose)
                    {
                        p2 = SwitchingDirectionEnum.NormallyOpen;
                    }
                    else
                    {
                        p2 = SwitchingDirectionEnum.NormallyClose;
                    }
                }
                PortControlWord.P2SwitchingDirection = p2;
            }
            else if(internalCalibrationData.SwitchOutputVariant == 3)
            {
                InternalSwitchingPointData[1].UpdateData(InternalSwitchingPointData[0]);
            }
            else if(internalCalibrationData.SwitchOutputVariant == 4)
            {
            }
            else if(internalCalibrationData.SwitchOutputVariant == 5)
            {
                InternalSwitchingPointData[1].UpdateData(InternalSwitchingPointData[0]);
            }
            else if(internalCalibrationData.SwitchOutputVariant == 6)
            {
                InternalSwitchingPointData[1].UpdateData(InternalSwitchingPointData[0]);
            }
        }

        /// <summary>
        /// Resets both points to delays of 1 step (8 ms), switching point 1000 (the middle of the
        /// 0..2000 scale) and hysteresis 80, then reloads calibration from the current device's
        /// first measurement info. On a 0..40.0 range these defaults read as 20.0 and 1.6. If
        /// deviceInformations is null, or its first entry isn't an Eds4kDeviceMeasurementInfoClass,
        /// a null is dereferenced and NullReferenceException is thrown.
        /// </summary>
        public void RestoreDefaultParameter()
        {
            Eds4kDeviceMeasurementInfoClass measurementInfoEelectric = deviceInformations.MeasurementInfoList[0] as Eds4kDeviceMeasurementInfoClass;

            for(int i = 0; i < 2; i++)
            {
                InternalSwitchingPointData[i].OnDelay = 1;
                InternalSwitchingPointData[i].OffDelay = 1;
                InternalSwitchingPointData[i].SwitchingPoint = 1000;
                InternalSwitchingPointData[i].Hysterese = 80;
            }
            internalCalibrationData.RangeSpan = measurementInfoEelectric.RangeSpan;
            internalCalibrationData.RangeOffset = measurementInfoEelectric.RangeOffset;
            internalCalibrationData.RangeStep = measurementInfoEelectric.RangeStep;
            // Decimals come from the first measurement range and are narrowed to a byte.
            internalCalibrationData.RangePoint = (byte)measurementInfoEelectric.GetMeasurementRange(0).Decimals;
            internalCalibrationData.Unit = measurementInfoEelectric.UnitCode;
            internalCalibrationData.SwitchOutputVariant = measurementInfoEelectric.SwitchOutputVariant;
        }
    }
}
