/*
 * Writes and reads an HTML file that carries device configuration inside an HTML comment in its
 * head. SaveToFile copies material number, range values, unit and switch output variant from an
 * Eds4kDeviceClass and collects three byte sections. BuildAndSave then writes a checksummed common
 * line and one checksummed line per section, adds a CRC of the body text and stores the result.
 * LoadFromFile reads the bytes back, checks the body CRC, then parses the common line and sections
 * into the same properties and SectionDataList. Characters and bytes map one to one in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Io;
using MelriNo.ZbeP1Win.LorsaRo;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;


namespace MelriNo.ZbeP1Win {

    //##########################################################################

    public class LorsaRoHtmlConfigFileClass {

        /// <summary>
        /// Result of VerifyCrc; HandleCrc treats both Missing and Invalid as failure.
        /// </summary>
        private enum CrcStateEnum {
            Missing,
            Valid,
            Invalid,
        }

        /// <summary>
        /// content holds the full file text, built on save or read on load. byteContent holds the
        /// loaded raw bytes, which ComputeCrc hashes at the same indices because each byte became
        /// one char.
        /// </summary>
        private string content;
        private string title;
        private StringBuilder data;
        private string bodyContent;
        private byte[] byteContent;

        public string Content {
            get {
                return GetContent();
            }
        }

        /// <summary>
        /// Returns content without the span that starts at the first &lt;HpgConfigData&gt; and ends
        /// seven characters past the start of the first &lt;/crc32&gt;. content must already be set
        /// by a save or load.
        /// </summary>
        private string GetContent() {
            string result = content;

            int beginIndex = result.IndexOf("<HpgConfigData>");
            int endIndex = result.IndexOf("</crc32>") + 7;

            return result.Remove(beginIndex, endIndex - beginIndex);
        }

        //----------------------------------------------------------------------

        public LorsaRoHtmlConfigFileClass() {
            bodyContent = "";
            // Three section lines are written and exactly three are read. SaveToFile fills them
            // with the switching mode and the two switching points, in that order.
            SectionCount = 3;
        }

        //----------------------------------------------------------------------

        public int MaterialNumber { get; private set; }
        public ushort Steps { get; private set; }
        public short Offset { get; private set; }
        public ushort Span { get; private set; }

        public byte Decimals { get; private set; }
        public byte Unit { get; private set; }
        public byte SwitchingOutputVariant { get; private set; }

        public int SectionCount { get; private set; }
        /// <summary>
        /// Null until LoadFromFile or SaveToFile creates it; BuildData needs at least SectionCount
        /// entries.
        /// </summary>
        public IList<byte[]> SectionDataList { get; private set; }

        //----------------------------------------------------------------------

        private ResultClass BuildAndSave(PathClass filePath) {

            // A fresh builder on each save keeps lines from an earlier save out of the file.
            data = new StringBuilder();

            this.BuildData();
            this.content = this.AssembleFile();

            int length = content.Length;
            byte[] buffer = new byte[length];
            // Each char is cast to one byte, keeping only its low 8 bits. Characters up to U+00FF,
            // such as the accented letters in the warning text, map to their ISO-8859-1 bytes,
            // matching the charset declared in the page.
            for (int i = 0; i < length; ++i) {
                buffer[i] = (byte)content[i];
            }

            ResultClass result = true;

            // write only if a valid filepath is supplied, otherwise test the buildres routine
            if (filePath != null) {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buffer);
                result = FileUtilities.WriteMemoryStream(filePath, memoryStream);
            } // if

            return result;
        }

        /// <summary>
        /// The common line comes first, then sections 0 to SectionCount-1 in list order, because
        /// ParseData reads lines in that order.
        /// </summary>
        private void BuildData() {
            this.WriteCommonData();

            for (int i = 0; i < SectionCount; ++i) {
                this.WriteSectionData(i, SectionDataList[i]);
            } // for
        }

        private void WriteCommonData() {

            // The checksum is the sum of each field's big-endian bytes, truncated to 8 bits. For
            // example, MaterialNumber 0x1234 adds 0x12 + 0x34 = 70, Span 0x00C8 adds 200, Steps 1
            // adds 1, Decimals 1 and Unit 2 add 3, and Offset 0 and variant 0 add nothing, so 274
            // & 0xFF = 0x12.
            int checkSum = (MaterialNumber >> 24 & 0xff) + (MaterialNumber >> 16 & 0xff) + (MaterialNumber >> 8 & 0xff) + (MaterialNumber & 0xff);

            checkSum += (Span >> 8 & 0xff) + (Span & 0xff);
            // For a negative Offset the shifts and masks still pick its two two's-complement
            // bytes, so -1 adds 0xFF + 0xFF. These are the same bytes ParseCommonData computes
            // from the short it reads.
            checkSum += (Offset >> 8 & 0xff) + (Offset & 0xff);
            checkSum += (Steps >> 8 & 0xff) + (Steps & 0xff);
            checkSum += Decimals + Unit + SwitchingOutputVariant;

            checkSum &= 0xff;

            // Fields are written in a fixed order with the widths ParseCommonData reads back as
            // hex: 8, 4, 4, 4, 2, 2 and 2 digits plus the checksum, separated by colons and ended
            // by CRLF.
            data.Append(MaterialNumber.Format(8, true));
            data.Append(':');
            data.Append(Span.Format(4, true));
            data.Append(':');
            data.Append(Offset.Format(4, true));
            data.Append(':');
            data.Append(Steps.Format(4, true));
            data.Append(":");
            data.Append(Decimals.Format(2, true));
            data.Append(":");
            data.Append(Unit.Format(2, true));
            data.Append(":");
            data.Append(SwitchingOutputVariant.Format(2, true));
            data.Append(":");
            data.Append(((byte)checkSum).Format(2, true));
            data.Append("\r\n");
        }

        /// <summary>
        /// A section line reads id:length:bytes:checksum, with the data bytes run together as two
        /// hex digits each. For example, id 1 with bytes 0x10 and 0x20 gives 01:02:1020:33, since 1
        /// + 2 + 16 + 32 = 51 = 0x33.
        /// </summary>
        private void WriteSectionData(int id, byte[] sData) {
            int length =sData.Length;
            int checkSum = id + length;

            data.Append(id.ToString("X2"));
            data.Append(':');
            data.Append(length.ToString("X2"));
            data.Append(':');

            for (int i = 0; i < length; ++i) {
                data.Append(sData[i].ToString("X2"));
                checkSum += sData[i];
            } // for

            data.Append(':');

            checkSum &= 0xff;
            data.Append(checkSum.ToString("X2"));

            data.Append("\r\n");
        }

        /// <summary>
        /// Hashes the body text as it will be written, skipping CR and LF. The CRLF that
        /// AssembleFile adds after &lt;body&gt; therefore leaves the value unchanged, and
        /// ComputeCrc on load hashes the same characters.
        /// </summary>
        private string GetBodyCrc() {
            var crc32 = new Crc32Class();
            int n = this.bodyContent.Length;
            for (int i = 0; i < n; ++i) {
                byte b = (byte)bodyContent[i];
                if (b != (byte)'\r' && b != (byte)'\n') {
                    crc32.UpdateByte(b);
                }
            }

            return crc32.ToString();
        }

        private string AssembleFile() {
            StringBuilder sb = new StringBuilder(data.Length + bodyContent.Length + 2000);

            sb.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">\r\n");
            sb.Append("<html>\r\n");
            sb.Append("<head>\r\n");
            sb.Append("<!--\r\n");
            sb.Append("Achtung: Diese Datei wurde automatisch erzeugt. Änderungen nicht von Hand durchführen!\r\n");
            sb.Append("Warning: This file has been generated automatically. Do not change it by hand!\r\n");
            sb.Append("Attention: Ce fichier a été creé automatiquement. Ne le changez pas manuellement!\r\n");
            sb.Append("-->\r\n");
            // The data and CRC sit inside an HTML comment, so a browser does not display them.
            // Each marker ends with CRLF because ParseData searches for the markers together with
            // CRLF.
            sb.Append("<!--\r\n");
            sb.Append("<HpgConfigData>\r\n");

            sb.Append(data.ToString());

            sb.Append("</HpgConfigData>\r\n");
            sb.Append("<crc32>\r\n");
            sb.Append(this.GetBodyCrc());
            sb.Append("\r\n</crc32>\r\n");
            sb.Append("-->\r\n");
            sb.Append("\r\n");

            // The title is inserted as given, without escaping.
            sb.Append("<title>");
            sb.Append(title);
            sb.Append("</title>\r\n");
            sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">\r\n");
            sb.Append("<style type=\"text/css\">\r\n");
            sb.Append("body {font-family: Arial, Helvetica, sans-serif; }\r\n");
            sb.Append("</style>\r\n");
            sb.Append("\r\n");
            sb.Append("</head>\r\n");
            sb.Append("<body>\r\n");
            sb.Append(bodyContent);
            sb.Append("</body>\r\n");
            sb.Append("</html>\r\n");

            return sb.ToString();
        }

        //----------------------------------------------------------------------

        private ResultClass LoadAndParse(PathClass filePath) {

            System.IO.MemoryStream memoryStream;
            ResultClass result = FileUtilities.ReadMemoryStream(filePath, out memoryStream);
            this.byteContent = memoryStream.ToArray();

            if (result) {
                // The file bytes become chars one to one, so indices in content and byteContent
                // match. The CRC is checked before parsing, and a failed CRC check stops the load.
                int length = byteContent.Length;
                char[] chars = new char[length];
                for (int i = 0; i < length; ++i) {
                    chars[i] = (char)byteContent[i];
                }
                content = new string(chars);
                result = this.HandleCrc();
            }

            if (result) {
                result = this.Parse();
            }

            return result;
        }

        /// <summary>
        /// Takes the text between &lt;crc32&gt; and &lt;/crc32&gt;, found regardless of case, trims
        /// it and parses it with ParseUInt32. The result is Missing when no end tag lies after the
        /// computed start; a parse error or a FormatException from ComputeCrc counts as Invalid
        /// instead of escaping.
        /// </summary>
        private CrcStateEnum VerifyCrc() {
            CrcStateEnum result;

            string crcStart = "<crc32>";
            string crcEnd = "</crc32>";

            int crcStartIndex = content.IndexOf(crcStart, StringComparison.OrdinalIgnoreCase) + crcStart.Length;
            int crcEndIndex = content.IndexOf(crcEnd, StringComparison.OrdinalIgnoreCase);

            if (crcStartIndex > 0 && crcEndIndex > crcStartIndex) {
                string crcString = content.Substring(crcStartIndex, crcEndIndex - crcStartIndex);
                crcString = crcString.Trim();
                try {
                    uint crc1 = (crcString).ParseUInt32(true);
                    uint crc2 = this.ComputeCrc();
                    if (crc1 == crc2) {
                        result = CrcStateEnum.Valid;
                    } else {
                        result = CrcStateEnum.Invalid;
                    }

                } catch {
                    result = CrcStateEnum.Invalid;
                }
            } else {
                result = CrcStateEnum.Missing;
            }

            return result;
        }

        /// <summary>
        /// Hashes the raw loaded bytes between &lt;body&gt; and &lt;/body&gt;, skipping CR and LF,
        /// so changing only the line endings keeps the CRC. Its Value is compared as a number with
        /// the stored one.
        /// </summary>
        private uint ComputeCrc() {
            uint result;
            string bodyStart = "<body>";
            string bodyEnd = "</body>";

            int bodyStartIndex = content.IndexOf(bodyStart, StringComparison.OrdinalIgnoreCase) + bodyStart.Length;
            int bodyEndIndex = content.IndexOf(bodyEnd, StringComparison.OrdinalIgnoreCase);

            if (bodyStartIndex < 0 || bodyEndIndex < bodyStartIndex) {
                throw new FormatException("No body for crc");

            } else {
                var crc32 = new Crc32Class();
                for (int i = bodyStartIndex; i < bodyEndIndex; ++i) {
                    byte b = byteContent[i];
                    if (b != (byte)'\r' && b != (byte)'\n') {
                        crc32.UpdateByte(b);
                    }
                }
                result = crc32.Value;
            }

            return result;
        }

        /// <summary>
        /// Both Missing and Invalid set an error message on the result, so a file without a CRC is
        /// handled like one with a wrong CRC. The stack trace is then added to the details.
        /// </summary>
        private ResultClass HandleCrc() {
            ResultClass result = true;

            CrcStateEnum crcState = this.VerifyCrc();

            if (crcState == CrcStateEnum.Missing) {
                result.ErrorMessage = Texts.HtmlErrorMissingCrc;
            } else if (crcState == CrcStateEnum.Invalid) {
                result.ErrorMessage = Texts.HtmlErrorInvalidCrc;
            }

            if (!result) {
                result.AddStackTraceToDetails();
            }

            return result;
        }

        //----------------------------------------------------------------------

        private void ParseData() {
            // Clears any sections from an earlier load before new ones are added.
            this.SectionDataList.Clear();

            // The markers include CRLF, so the tags must be followed by CRLF as AssembleFile
            // writes them. A FormatException is thrown when the end marker is not found after the
            // computed start.
            string dataStart = "<HpgConfigData>\r\n";
            string dataEnd = "</HpgConfigData>\r\n";

            int dataStartIndex = content.IndexOf(dataStart, StringComparison.OrdinalIgnoreCase) + dataStart.Length;
            int dataEndIndex = content.IndexOf(dataEnd, StringComparison.OrdinalIgnoreCase);

            if (dataStartIndex < 0 || dataEndIndex < dataStartIndex) {
                throw new FormatException("Data missing");

            } else {
                string dataString = content.Substring(dataStartIndex, dataEndIndex - dataStartIndex);
                var parser = new StringParserClass(dataString);

                // The first line is the common data and the next SectionCount lines are sections;
                // lines after them are not read.
                this.ParseCommonData(parser.GetNextLineContent());

                for (int i = 0; i < SectionCount; ++i) {
                    this.ParseSectionData(parser.GetNextLineContent());
                }
            }
        }

        private void ParseSectionData(string value) {
            if (string.IsNullOrEmpty(value)) {
                throw new FormatException("Section data missing");
            }

            var parser = new StringParserClass(value);
            // The section id only enters the checksum; sections are stored in file order whatever
            // ids they carry.
            int sectionId = (int)parser.GetNextHexPart(2);

            if (parser.GetNextChar() != ':') {
                throw new FormatException("Invalid section data, missing :");
            }

            int size = (int)parser.GetNextHexPart(2);

            if (parser.GetNextChar() != ':') {
                throw new FormatException("Invalid section data, missing :");
            }

            var buffer = new BufferClass();
            int checkSum = sectionId + size;
            // Reads exactly size two-digit hex bytes and sums them with id and size. The line must
            // then continue with a colon and a checksum equal to that sum & 0xFF, as in
            // 01:02:1020:33.
            for (int i = 0; i < size; ++i) {
                byte b = (byte)parser.GetNextHexPart(2);
                buffer.Writer.WriteByte(b);
                checkSum += b;
            }

            if (parser.GetNextChar() != ':') {
                throw new FormatException("Invalid section data, missing :");
            }

            if ((long)parser.GetNextHexPart(2) != (checkSum & 0xFF)) {
                throw new FormatException("Invalid section checksum");
            }

            buffer.ResetPosition();
            this.SectionDataList.Add(buffer.Reader.ReadData(size));
        }

        private void ParseCommonData(string value) {
            if (String.IsNullOrEmpty(value)) {
                throw new FormatException("Common data missing");
            } else {
                var parser = new StringParserClass(value);
                // Fields are read in the order and widths WriteCommonData writes them, each
                // followed by a colon. Each property is assigned as soon as it is read, so after a
                // later format or checksum error the properties hold the rejected values.
                this.MaterialNumber = (int)parser.GetNextHexPart(8);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing first :");
                }

                this.Span = (ushort)parser.GetNextHexPart(4);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing second :");
                }

                // The explicit cast to short truncates, so FFFF becomes -1 and values from 8000 up
                // become negative.
                this.Offset = (short)parser.GetNextHexPart(4);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing third :");
                }

                this.Steps = (ushort)parser.GetNextHexPart(4);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing fourth :");
                }

                this.Decimals = (byte)parser.GetNextHexPart(2);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing fifth :");
                }

                this.Unit = (byte)parser.GetNextHexPart(2);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing sixth :");
                }

                this.SwitchingOutputVariant = (byte)parser.GetNextHexPart(2);

                if (parser.GetNextChar() != ':') {
                    throw new FormatException("Invalid common data format, missing seventh :");
                }

                // The expected checksum is recomputed exactly as in WriteCommonData and compared
                // as a byte.
                byte checkSum = (byte)parser.GetNextHexPart(2);
                int xsum = (this.MaterialNumber >> 24 & 0xff) + (this.MaterialNumber >> 16 & 0xff) + (this.MaterialNumber >> 8 & 0xff) + (this.MaterialNumber & 0xff);
                xsum += (this.Span >> 8 & 0xff) + (this.Span & 0xff);
                xsum += (this.Offset >> 8 & 0xff) + (this.Offset & 0xff);
                xsum += (this.Steps >> 8 & 0xff) + (this.Steps & 0xff);
                xsum += (this.Decimals + this.Unit + this.SwitchingOutputVariant);
                xsum &= 0xff;

                if (checkSum != (byte)xsum) {
                    throw new FormatException("Invalid common data checksum");
                }
            }
        }

        private ResultClass Parse() {
            ResultClass result = true;

            // No exception leaves Parse. Format errors get a fixed German message with the
            // exception attached, a UserException keeps its own message and details, and any other
            // exception gets a generic message.
            try {
                this.ParseData();

            } catch (FormatException FormatEx) {
                result.AssignException("Das Datenformat in der Datei ist ungültig.", FormatEx);

            } catch (UserException userException) {
                result.ErrorMessage = userException.Message;
                result.Details = userException.Details;

            } catch (Exception ex) {
                result.AssignException("Beim Öffnen der Datei ist ein unbekannter Fehler aufgetreten.", ex);

            } // catch

            return result;
        }

        //----------------------------------------------------------------------

        public ResultClass LoadFromFile(PathClass filePath) {

            // The list is created on first use and emptied, so a failed load leaves only the
            // sections parsed before the error.
            if (this.SectionDataList == null) {
                this.SectionDataList = new List<byte[]>();
            }
            this.SectionDataList.Clear();

            return LoadAndParse(filePath);
        }

        public ResultClass SaveToFile(PathClass filePath, string title, string bodyText, Eds4kDeviceClass eds4kDevice) {

            this.title = title;
            this.bodyContent = bodyText;

            // The calibration values go into the same properties a load fills, so the written
            // common line matches what ParseCommonData reads.
            this.MaterialNumber = (int)eds4kDevice.MaterialNumber;
            this.Span = eds4kDevice.InternalCalibrationData.RangeSpan;
            this.Offset = eds4kDevice.InternalCalibrationData.RangeOffset;
            this.Steps = eds4kDevice.InternalCalibrationData.RangeStep;
            this.Decimals = eds4kDevice.InternalCalibrationData.RangePoint;
            this.Unit = eds4kDevice.InternalCalibrationData.Unit;
            this.SwitchingOutputVariant = eds4kDevice.InternalCalibrationData.SwitchOutputVariant;

            // A new list is made on each save; the order switching mode, point 0, point 1 fixes
            // section ids 0, 1 and 2.
            this.SectionDataList = new List<byte[]>();
            this.SectionDataList.Add(eds4kDevice.GetSwitchingMode());
            this.SectionDataList.Add(eds4kDevice.GetSwitchingPointData(0));
            this.SectionDataList.Add(eds4kDevice.GetSwitchingPointData(1));

            return this.BuildAndSave(filePath);
        }

        //----------------------------------------------------------------------
    }

    //##########################################################################

}
