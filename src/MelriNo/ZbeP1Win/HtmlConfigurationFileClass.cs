/*
 * Stores device setup data inside an HTML page and reads it back. The setup is written as hex text
 * lines in an HTML comment in the head, followed by a CRC32 of the visible body. Saving fills the
 * public properties from a ConfigurableDeviceClass or from explicit arguments. BuildData turns
 * them into lines, AssembleFile wraps them in page markup, and BuildAndSave writes the text one
 * byte per character. Loading reads bytes back the same way, checks the body CRC, and parses the
 * lines into GroupId, SectionCount, MaterialNumber, the section lists and the paraset texts only
 * when that check succeeds.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel;
using MelriNo.Io;
using System.Text;
using System.IO;

namespace MelriNo.ZbeP1Win
{
    /// <summary>Lädt und speichert HTML-Dateien mit setup daten.</summary>
    public class HtmlConfigurationFileClass
    {
        /// <summary>
        /// Result of the CRC check on loaded text: Missing when the crc32 tags are not found in
        /// order, Invalid when the value does not parse or match or no body is found, and Valid
        /// otherwise.
        /// </summary>
        enum CrcStateEnum
        {
            Missing,
            Valid,
            Invalid
        }

        /// <summary>Löscht die von deiser Klasse gehaltenen Daten.</summary>
        public void Clear()
        {
            // Only the public data is reset, with the lists set to null rather than emptied; the
            // file text, title and body held in the private fields stay as they are.
            GroupId = 0;
            SectionIds = null;
            MaterialNumber = 0;
            SectionCount = 0;
            SectionDataList = null;
            this.HpgParasetTexts = null;
        }

        /// <summary>Holt die geladene Gerätegruppen-ID.</summary>
        public int GroupId { get; private set; }

        /// <summary>Holt oder setzt die Materialnummer.</summary>
        public int MaterialNumber { get; private set; }

        /// <summary>Anzahl der Sektionen in dieser HTML-Datei.</summary>
        public int SectionCount { get; private set; }

        /// <summary>Liste von Section-IDs.</summary>
        public IList<int> SectionIds { get; private set; }

        /// <summary>Liste von Byte-Arrays, die die Sektionsdaten halten.</summary>
        public IList<byte[]> SectionDataList { get; private set; }

        /// <summary>Bytearray mit HPG-Parasettexten</summary>
        public byte[] HpgParasetTexts { get; private set; }

        /// <summary>Vollständiger Datei-Inhalt als String.</summary>
        public string Content { get { return GetContent(); } }

        /// <summary>
        /// Whole file text, set by loading or building; each char stands for one file byte.
        /// </summary>
        private string content;
        private string title;

        /// <summary>
        /// Collects the setup data lines during BuildData; AssembleFile reads it, so it must be
        /// filled first.
        /// </summary>
        private StringBuilder data;

        /// <summary>
        /// Text between the body tags, set by the save methods or by ComputeCrc during a load,
        /// which lets loaded data be saved again.
        /// </summary>
        private string bodyContent;
        /// <summary>
        /// Raw bytes of the last loaded file; ComputeCrc reads body bytes from here at the same
        /// indices as in content.
        /// </summary>
        private byte[] byteContent;

        /// <summary>Ermittelt die Datei Inhalt ohne Base64 Daten.</summary>
        private string GetContent()
        {
            // Cuts out the part from the HpgConfigData start tag up to the crc32 end tag, leaving
            // the page without setup data and checksum; content must already be set by a load or
            // build.
            string html = content;
            int startIndex = html.IndexOf("<HpgConfigData>");
            int endIndex = html.IndexOf("</crc32>") + 7;
            return html.Remove(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// The lists stay null until LoadFromFile or one of the save methods assigns them.
        /// </summary>
        public HtmlConfigurationFileClass()
        {
            SectionDataList = null;
            bodyContent = null;
        }

        /// <summary>Generiert Inhalt und speichert diesen in die akutelle Datei.</summary>
        private ResultClass BuildAndSave(PathClass filePath)
        {
            // A fresh builder for each build, so lines from an earlier save are not repeated.
            data = new StringBuilder();
            BuildData();

            content = AssembleFile();
            int contentLength = content.Length;
            // Each char becomes one byte by keeping its low 8 bits, matching the iso-8859-1
            // charset in the page header. LoadAndParse maps bytes back to chars the same way, so
            // Latin-1 text round-trips, while characters above U+00FF do not.
            byte[] bytes = new byte[contentLength];
            for (int i = 0; i < contentLength; i++)
            {
                bytes[i] = (byte)content[i];
            }

            ResultClass result = true;
            // With a null path the text is only built so Content can be read;
            // ReadFromConfigurableDevice relies on this.
            if (filePath != null)
            {
                MemoryStream memoryStream = new MemoryStream(bytes);
                result = FileUtilities.WriteMemoryStream(filePath, memoryStream);
            }
            return result;
        }

        /// <summary>Fügt die Daten-Bereiche ein.</summary>
        private void BuildData()
        {
            WriteCommonData();
            // SectionCount drives the loop, so SectionDataList, and SectionIds when present, need
            // at least that many entries.
            for (int i = 0; i < SectionCount; i++)
            {
                if (SectionIds != null)
                {
                    WriteSectionData(SectionIds[i], SectionDataList[i]);
                }
                else
                {
                    // The overload taking plain section data sets SectionIds to null, so each
                    // section is then written with id 0.
                    WriteSectionData(0, SectionDataList[i]);
                }
            }
            if (HpgParasetTexts != null)
            {
                WriteParasetTexts();
            }
        }

        private void WriteCommonData()
        {
            // The line format is GroupId:SectionCount:MaterialNumber:CheckSum. The checksum adds
            // the two low bytes of GroupId, SectionCount and all four bytes of MaterialNumber,
            // then keeps the low byte. For example, GroupId 0x0102, 3 sections and material 0x10
            // give 0x02+0x01+3+0x10 = 0x16, written as 0102:03:...:16.
            int checkSum = (GroupId & 0xFF) + (GroupId >> 8 & 0xFF) + (SectionCount);
            checkSum += (MaterialNumber & 0xFF) + (MaterialNumber >> 8 & 0xFF) + (MaterialNumber >> 16 & 0xFF) + (MaterialNumber >> 24 & 0xFF);
            data.Append(GroupId.ToString("X4"));
            data.Append(':');
            data.Append(SectionCount.ToString("X2"));
            data.Append(':');
            data.Append(MaterialNumber.Format(8, true));
            data.Append(":");
            checkSum &= 0xFF;
            data.Append(checkSum.ToString("X2"));
            data.Append("\r\n");
        }

        private void WriteSectionData(int id, byte[] sData)
        {
            int dataLength = sData.Length;
            int checkSum = id + dataLength;
            data.Append(id.ToString("X2"));
            data.Append(':');
            // ParseSectionData reads both the id and the length as exactly two hex digits.
            data.Append(dataLength.ToString("X2"));
            data.Append(':');
            for (int i = 0; i < dataLength; i++)
            {
                data.Append(sData[i].ToString("X2"));
                checkSum += sData[i];
            }
            data.Append(':');
            checkSum &= 0xFF;
            data.Append(checkSum.ToString("X2"));
            data.Append("\r\n");
        }

        /// <summary>Schreibt die erweiterten Parasettexte ins Daten-Array der HTML-Datei.</summary>
        private void WriteParasetTexts()
        {
            int dataLength = HpgParasetTexts.Length;
            // This line has no id and a four-digit length, and the whole length value, not its
            // bytes, goes into the sum. For example, length 0x0102 adds 0x102 before the result is
            // masked to 0xFF.
            int checkSum = dataLength;
            data.Append(dataLength.ToString("X4"));
            data.Append(':');
            for (int i = 0; i < dataLength; i++)
            {
                data.Append(HpgParasetTexts[i].ToString("X2"));
                checkSum += HpgParasetTexts[i];
            }
            data.Append(':');
            checkSum &= 0xFF;
            data.Append(checkSum.ToString("X2"));
            data.Append("\r\n");
        }

        /// <summary>Gültige Body-Zeichen sammeln und CRC-Wert ermitteln.</summary>
        private string GetBodyCrc()
        {
            // CR and LF are skipped here and in ComputeCrc, which makes the two agree. The saved
            // page puts a CRLF after the body tag that ComputeCrc sees in the loaded body but this
            // method never does. Changed line endings in the body also leave the CRC unchanged.
            Crc32Class crc = new Crc32Class();
            for (int i = 0; i < bodyContent.Length; i++)
            {
                byte bodyByte = (byte)bodyContent[i];
                if (bodyByte != '\x000D' && bodyByte != '\x000A')
                {
                    crc.UpdateByte(bodyByte);
                }
            }
            // This text is written between the crc32 tags, where VerifyCrc parses it and compares
            // it with ComputeCrc.
            return crc.ToString();
        }

        /// <summary>Zusammenbau der HTML-Datei im DRANEREL-Format.</summary>
        private string AssembleFile()
        {
            StringBuilder text = new StringBuilder(data.Length + bodyContent.Length + 2000);
            text.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">\r\n");
            text.Append("<html>\r\n");
            text.Append("<head>\r\n");
            text.Append("<!--\r\n");
            text.Append("Achtung: Diese Datei wurde automatisch erzeugt. Änderungen nicht von Hand durchführen!\r\n");
            text.Append("Warning: This file has been generated automatically. Do not change it by hand!\r\n");
            text.Append("Attention: Ce fichier a été creé automatiquement. Ne le changez pas manuellement!\r\n");
            text.Append("-->\r\n");
            // The setup data and CRC sit inside an HTML comment in the head, so a browser shows
            // only the body; ParseData later expects the data tags followed by CRLF, as written
            // here.
            text.Append("<!--\r\n");
            text.Append("<HpgConfigData>\r\n");
            text.Append(data.ToString());
            text.Append("</HpgConfigData>\r\n");
            text.Append("<crc32>\r\n");
            // Needs bodyContent set; the CRC covers only the body text appended further down.
            text.Append(GetBodyCrc());
            text.Append("\r\n");
            text.Append("</crc32>\r\n");
            text.Append("-->\r\n");
            text.Append("\r\n");
            text.Append("<title>");
            text.Append(title);
            text.Append("</title>\r\n");
            text.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">\r\n");
            text.Append("<style type=\"text/css\">\r\n");
            text.Append("body {font-family: Arial, Helvetica, sans-serif; }\r\n");
            text.Append("</style>\r\n");
            text.Append("\r\n");
            text.Append("</head>\r\n");
            text.Append("<body>\r\n");
            text.Append(bodyContent);
            text.Append("</body>\r\n");
            text.Append("</html>\r\n");
            return text.ToString();
        }

        /// <summary>Liest den Datei-Inhalt in den Speicher und versucht, diesen zu parsen.</summary>
        private ResultClass LoadAndParse(PathClass filePath)
        {
            MemoryStream memoryStream;
            ResultClass result = FileUtilities.ReadMemoryStream(filePath, out memoryStream);
            byteContent = memoryStream.ToArray();
            // Each byte becomes one char, so indices in content equal byte offsets in byteContent,
            // which ComputeCrc relies on.
            if (result)
            {
                int contentLength = byteContent.Length;
                char[] data = new char[contentLength];
                for (int i = 0; i < contentLength; i++)
                {
                    data[i] = (char)byteContent[i];
                }
                content = new string(data);
                // Parse runs only when HandleCrc returns a successful result, so data from a page
                // without a matching CRC is never parsed.
                result = HandleCrc();
                if (result)
                {
                    result = Parse();
                }
            }
            return result;
        }

        /// <summary>Prüft, ob der Datei-Inhalt eine gültige CRC hat.</summary>
        private CrcStateEnum VerifyCrc()
        {
            CrcStateEnum crcState;
            string crcBegin = "<crc32>";
            string crcEnd = "</crc32>";
            // Searches ignore case; the start index points just past the opening tag, and the text
            // between the tags is trimmed before parsing.
            int crcStartIndex = content.IndexOf(crcBegin, StringComparison.OrdinalIgnoreCase) + crcBegin.Length;
            int crcEndIndex = content.IndexOf(crcEnd, StringComparison.OrdinalIgnoreCase);
            if (crcStartIndex > 0 && crcEndIndex > crcStartIndex)
            {
                string crc = content.Substring(crcStartIndex, crcEndIndex - crcStartIndex);
                crc = crc.Trim();
                try
                {
                    uint crcValue = crc.ParseUInt32(true);
                    if (crcValue == ComputeCrc())
                    {
                        crcState = CrcStateEnum.Valid;
                    }
                    else
                    {
                        crcState = CrcStateEnum.Invalid;
                    }
                }
                catch
                {
                    // A value that does not parse, or a body that ComputeCrc cannot find, ends
                    // here and counts as Invalid rather than Missing.
                    crcState = CrcStateEnum.Invalid;
                }
            }
            else
            {
                crcState = CrcStateEnum.Missing;
            }
            return crcState;
        }

        /// <summary>Ermittelt die CRC von body byteContent</summary>
        private uint ComputeCrc()
        {
            uint crcValue;
            string bodyBegin = "<body>";
            string bodyEnd = "</body>";
            // The search ignores case; the range starts right after the opening body tag, so it
            // includes the CRLF that AssembleFile writes there.
            int bodyStartIndex = content.IndexOf(bodyBegin, StringComparison.OrdinalIgnoreCase) + bodyBegin.Length;
            int bodyEndIndex = content.IndexOf(bodyEnd, StringComparison.OrdinalIgnoreCase);
            if (bodyStartIndex < 0 || bodyEndIndex < bodyStartIndex)
            {
                throw new FormatException("No body for crc");
            }
            // Side effect: keeps the body text for a later save of the loaded data.
            bodyContent = content.Substring(bodyStartIndex, bodyEndIndex - bodyStartIndex);

            Crc32Class crc = new Crc32Class();
            for (int i = bodyStartIndex; i < bodyEndIndex; i++)
            {
                byte bodyByte = byteContent[i];
                if (bodyByte != '\x000D' && bodyByte != '\x000A')
                {
                    crc.UpdateByte(bodyByte);
                }
            }
            crcValue = crc.Value;
            return crcValue;
        }

        private ResultClass HandleCrc()
        {
            // Missing and Invalid each set their own error message; a failed result also gets a
            // stack trace added to its details.
            ResultClass result = true;

            CrcStateEnum crcState = VerifyCrc();
            if (crcState == CrcStateEnum.Missing)
            {
                result.ErrorMessage = Texts.HtmlErrorMissingCrc;
            }
            else if (crcState == CrcStateEnum.Invalid)
            {
                result.ErrorMessage = Texts.HtmlErrorInvalidCrc;
            }

            if (!result)
            {
                result.AddStackTraceToDetails();
            }
            return result;
        }

        private void ParseData()
        {
            // Entries from an earlier parse are removed; SectionIds is only appended to, so
            // LoadFromFile gives it a new list first.
            SectionDataList.Clear();
            // Find: <HpgConfigData>
            string dataStart = "<HpgConfigData>\r\n";
            string dataEnd = "</HpgConfigData>\r\n";
            // The tags must be followed by CRLF, as AssembleFile writes them; only the block
            // between them is split into lines.
            int dataStartIndex = content.IndexOf(dataStart, StringComparison.OrdinalIgnoreCase) + dataStart.Length;
            int dataEndIndex = content.IndexOf(dataEnd, StringComparison.OrdinalIgnoreCase);
            if (dataStartIndex < 0 || dataEndIndex < dataStartIndex)
            {
                throw new FormatException("Data missing");
            }
            string hpgConfigData = content.Substring(dataStartIndex, dataEndIndex - dataStartIndex);
            StringParserClass stringParser = new StringParserClass(hpgConfigData);
            // Erste Zeile: GroupId:SectionCount:MaterialNumber:CheckSum
            ParseCommonData(stringParser.GetNextLineContent());
            // Exactly SectionCount section lines follow the first line; an empty or missing one
            // throws FormatException.
            for (int i = 0; i < SectionCount; i++)
            {
                // Folgende Zeile: SectionId:SectionDataLength:SectionData:CheckSum
                ParseSectionData(stringParser.GetNextLineContent());
            }
            // Optionale Zeile: TextDataLength:TextData:CheckSum
            ParseParasetTexts(stringParser.GetNextLineContent());
        }

        /// <summary>Format: SectionId:SectionDataLength:SectionData:CheckSum.</summary>
        private void ParseSectionData(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new FormatException("Section data missing");
            }
            StringParserClass stringParser = new StringParserClass(value);
            // begin with section id
            int sectionId = (int)stringParser.GetNextHexPart(2);
            // The id is added before the rest of the line is checked, so a line that fails later
            // still leaves its id in SectionIds.
            SectionIds.Add(sectionId);
            // read section id delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid section data, missing :");
            }
            int sectionDataLength = (int)stringParser.GetNextHexPart(2);
            // first data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid section data, missing :");
            }
            BufferClass sectionData = new BufferClass();
            // Same sum as WriteSectionData: id plus length plus every data byte, compared on the
            // low byte only.
            int checkSum = sectionId + sectionDataLength;
            for (int i = 0; i < sectionDataLength; i++)
            {
                byte b = (byte)stringParser.GetNextHexPart(2);
                sectionData.Writer.WriteByte(b);
                checkSum += b;
            }
            // second data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid section data, missing :");
            }
            if (stringParser.GetNextHexPart(2) != (checkSum & 0xFF))
            {
                throw new FormatException("Invalid section checksum");
            }
            // The buffer is rewound so the bytes just written can be read back as one array.
            sectionData.ResetPosition();
            SectionDataList.Add(sectionData.Reader.ReadData(sectionDataLength));
        }

        /// <summary>Erweiterte Parasettexte parsen.</summary>
        private void ParseParasetTexts(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // An empty or null line means there are no paraset texts, and HpgParasetTexts then
                // keeps its previous value.
                return;
            }
            StringParserClass stringParser = new StringParserClass(value);
            int sectionDataLength = (int)stringParser.GetNextHexPart(4);
            // first data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid section data, missing :");
            }
            BufferClass sectionData = new BufferClass();
            int checkSum = sectionDataLength;
            for (int i = 0; i < sectionDataLength; i++)
            {
                byte b = (byte)stringParser.GetNextHexPart(2);
                sectionData.Writer.WriteByte(b);
                checkSum += b;
            }
            // second data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid section data, missing :");
            }
            if (stringParser.GetNextHexPart(2) != (checkSum & 0xFF))
            {
                throw new FormatException("Invalid section checksum");
            }
            sectionData.ResetPosition();
            // After rewinding, all written bytes are unread, so this returns the whole text block.
            HpgParasetTexts = sectionData.Reader.ReadData(sectionData.Reader.UnreadBytes);
        }

        /// <summary>Format: GroupId:SectionCount:MaterialNumber:CheckSum.</summary>
        private void ParseCommonData(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new FormatException("Common data missing");
            }
            StringParserClass stringParser = new StringParserClass(value);
            // begin with group id
            GroupId = (int)stringParser.GetNextHexPart(4);
            // first data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid common data format, missing first :");
            }
            SectionCount = (int)stringParser.GetNextHexPart(2);
            // second data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid common data, missing second :");
            }
            // Eight hex digits fill all 32 bits of the int.
            MaterialNumber = (int)stringParser.GetNextHexPart(8);
            // third data delimiter
            if (stringParser.GetNextChar() != ':')
            {
                throw new FormatException("Invalid common data, missing third :");
            }
            // Recomputes the WriteCommonData sum from the parsed fields and rejects the line when
            // its low byte differs from the stored one.
            int checkSum = (GroupId & 0xFF) + (GroupId >> 8 & 0xFF) + (SectionCount);
            checkSum += (MaterialNumber & 0xFF) + (MaterialNumber >> 8 & 0xFF) + (MaterialNumber >> 16 & 0xFF) + (MaterialNumber >> 24 & 0xFF);
            if (stringParser.GetNextHexPart(2) != (checkSum & 0xFF))
            {
                throw new FormatException("Invalid common data checksum");
            }
        }

        private ResultClass Parse()
        {
            // Exceptions from ParseData become an error result instead of escaping. Format errors
            // and unknown exceptions get a fixed message with the exception attached, and a
            // UserException passes on its own message and details.
            ResultClass result = true;

            try
            {
                ParseData();
            }
            catch (FormatException ex)
            {
                result.AssignException("Das Datenformat in der Datei ist ungültig.", ex);
            }
            catch (UserException ex)
            {
                result.ErrorMessage = ex.Message;
                result.Details = ex.Details;
            }
            catch (Exception ex)
            {
                result.AssignException("Beim Öffnen der Datei ist ein unbekannter Fehler aufgetreten.", ex);
            }
            return result;
        }

        /// <summary>Lädt eine HTML-Datei.</summary>
        public ResultClass LoadFromFile(PathClass filePath)
        {
            // Fresh lists for each load, since ParseSectionData appends to them.
            SectionIds = new List<int>();

            SectionDataList = new List<byte[]>();

            return this.LoadAndParse(filePath);
        }

        /// <summary>Speichert die aktuell geladenen Daten in die angegebene Datei.</summary>
        public ResultClass SaveToFile(PathClass filePath, string title, ConfigurableDeviceClass configurableDevice)
        {
            // The lists are taken from the device by reference, not copied, and SectionCount
            // follows the device's section id count.
            this.title = title;
            bodyContent = configurableDevice.GetBodytextFromHpgParasetTexts();
            MaterialNumber = configurableDevice.MaterialNumber;
            SectionCount = configurableDevice.SectionIds.Count;
            SectionIds = configurableDevice.SectionIds;
            SectionDataList = configurableDevice.SectionDataList;
            GroupId = configurableDevice.GroupId;
            HpgParasetTexts = configurableDevice.HpgParasetTexts.GetByteArray();

            return SaveToFile(filePath);
        }

        /// <summary>Speichert die angegebenen Inhalte in die angegebene Datei.</summary>
        public ResultClass SaveToFile(PathClass filePath, string title, string bodyText, int materialNumber, IList<byte[]> sectionData)
        {
            // No section ids are given, so sections are written with id 0 and GroupId is 0.
            // HpgParasetTexts is not touched, so a value from an earlier load or save is still
            // written.
            this.title = title;
            bodyContent = bodyText;
            MaterialNumber = materialNumber;
            SectionCount = sectionData.Count;
            SectionIds = null;
            SectionDataList = sectionData;
            GroupId = 0;

            return SaveToFile(filePath);
        }

        /// <summary>Speichert die aktuell geladenen Daten in die angegebene Datei.</summary>
        public ResultClass SaveToFile(PathClass filePath)
        {
            // Uses whatever the properties and the title and body fields hold now; after a load,
            // the body comes from ComputeCrc and the title is not set.
            return BuildAndSave(filePath);
        }

        /// <summary>Kopiert den Inhalt des <see cref="ConfigurableDeviceClass"/> und generiert HTML-Datei-Inhalt.</summary>
        public ResultClass ReadFromConfigurableDevice(string title, ConfigurableDeviceClass configurableDevice)
        {
            // Fills the same data as the device SaveToFile overload but builds with no path, so
            // nothing is written and only Content becomes available.
            this.title = title;
            bodyContent = configurableDevice.GetBodytextFromHpgParasetTexts();
            MaterialNumber = configurableDevice.MaterialNumber;
            SectionCount = configurableDevice.SectionIds.Count;
            SectionIds = configurableDevice.SectionIds;
            SectionDataList = configurableDevice.SectionDataList;
            GroupId = configurableDevice.GroupId;
            HpgParasetTexts = configurableDevice.HpgParasetTexts.GetByteArray();

            ResultClass result = BuildAndSave(null);
            return result;
        }
    }
}
