using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using MelriNo.Io;


namespace MelriNo.Dranerel.Device.Firmware
{
    /// <summary>
    /// Class of a firmware update file uses for load or save the file.
    /// </summary>
    /// <creation>16.11.2007</creation>
    /// <changed>16.11.2007</changed>
    public class FirmwareUpdateFileClass
    {
        private PlatformSettingsClass platformSettings;
        private FirmwareSettingsClass firmwareSettings;

        private String deviceId;
        private DateTime date;
        private ushort procedureId;
        private ushort platformId;
        private uint validationTag;
        private byte emptyState;
        private int packetSize;
        private ushort[] crc;

        private MessageKindEnum messageKind;
        private String messageTitle;
        private String messageText;

        private List<BinaryDataClass> binaryDataList = new List<BinaryDataClass>();

        /// <summary>
        /// Standard constructor / Standardkonstruktor.
        /// </summary>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public FirmwareUpdateFileClass()
        {
            Clear();
        }

        /// <summary>
        /// Alles Daten aus dem Firmwaredatenobjekt löschen.
        /// </summary>
        /// <creation>16.05.2005</creation><change>nn</change>
        private void Clear()
        {
            this.platformSettings = null;
            this.firmwareSettings = null;

            this.deviceId = "";
            this.date = DateTime.MinValue;
            this.procedureId = 0;
            this.platformId = 0;
            this.validationTag = 0;
            this.emptyState = 0;
            this.packetSize = 0;
            this.crc = null;

            this.messageKind = MessageKindEnum.None;
            this.messageTitle = "";
            this.messageText = "";

            this.binaryDataList.Clear();
        }

        /// <summary>
        /// Gets the device id.
        /// </summary>
        /// <value>The device id.</value>
        /// <creation>16.11.2007,25.02.2008</creation> <change date="16.11.2007,25.02.2008" />
        public String DeviceId { get { return deviceId; } }

        /// <summary>
        /// Gets the time of creating this firmware file.
        /// </summary>
        /// <value>The date.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public DateTime Date { get { return date; } }

        /// <summary>
        /// Gets the procedure id. This is needed for some application for whose the service depends on the update procedure.
        /// </summary>
        /// <value>The procedure id.</value>
        /// <creation>13.11.2007</creation> <change date="13.11.2007,13.11.2007" />
        public ushort ProcedureId { get { return procedureId; } }

        /// <summary>
        /// Gets the platform id.
        /// </summary>
        /// <value>The platform id.</value>
        /// <creation>13.11.2007</creation> <change date="13.11.2007,13.11.2007" />
        public ushort PlatformId { get { return platformId; } }

        /// <summary>
        /// Gets the validation tag is needed by some applications to accept the firmware file.
        /// </summary>
        /// <value>The validation tag.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public uint ValidationTag { get { return validationTag; } }

        /// <summary>
        /// Gets the empty state is the used value to delete empty area of the binary data. 
        /// </summary>
        /// <value>The state of the empty.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public byte EmptyState { get { return emptyState; } }

        /// <summary>
        /// Gets the max size of a datapacket to transfer to and from the device.
        /// </summary>
        /// <value>The size of the packet.</value>
        /// <creation>19.11.2007</creation> <change date="19.11.2007,19.11.2007" />
        public int PacketSize { get { return packetSize; } }

        /// <summary>
        /// Gets the kind of the message.
        /// </summary>
        /// <value>The kind of the message.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public MessageKindEnum MessageKind { get { return messageKind; } }

        /// <summary>
        /// Gets the title of the message.
        /// </summary>
        /// <value>The message title.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public String MessageTitle { get { return messageTitle; } }

        /// <summary>
        /// Gets the message text.
        /// </summary>
        /// <value>The message text.</value>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public String MessageText { get { return messageText; } }

        /// <summary>
        /// Gets a read only list with Intel Hex-file data.
        /// </summary>
        /// <returns></returns>
        /// <creation>16.11.2007</creation> <change date="15.04.2008" />
        public IList<BinaryDataClass> GetBinarayDataList()
        {
            return binaryDataList.AsReadOnly();
        }

        public int GetBinaryDataCount()
        {
            return binaryDataList.Count;
        }

        /// <summary>
        /// Determines, wether the data has a own crc or not.
        /// </summary>
        /// <param name="index">The index of the data.</param>
        /// <returns>true, if the data has a crc.</returns>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public bool GetHasCrc(int index)
        {
            if ((index >= 0) && (index < binaryDataList.Count))
            {
                return (platformSettings != null) && platformSettings.GetWithCrcCheck(index);
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }

        /// <summary>
        /// Gets the crc value. If the hex file has no crc, a exception will be thrown.
        /// </summary>
        /// <param name="index">The index of the data.</param>
        /// <returns>the crc value.</returns>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public ushort GetCrc(int index)
        {
            if ((index >= 0) && (index < binaryDataList.Count))
            {
                return crc[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }

        /// <summary>
        /// Loads the firmware update file.
        /// </summary>
        /// <param name="filePath">Path to the file.</param>
        /// <returns></returns>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public ResultClass LoadFromFile(PathClass filePath)
        {
            Clear();

            FileInfo fileInfo = new FileInfo(filePath);

            MemoryStream memoryStream = new MemoryStream((int)fileInfo.Length);

            // load all data
            FileUtilities.ReadMemoryStream(filePath, out memoryStream);

            // loacate the xml start index
            StreamReader streamReader = new StreamReader(memoryStream, Encoding.Default);
            String content = streamReader.ReadToEnd();
            int xmlStartIndex = Math.Max(content.IndexOf("<", 0), 0);

            memoryStream.Seek(xmlStartIndex, SeekOrigin.Begin);
            int size = ((int)fileInfo.Length) - xmlStartIndex;
            byte[] buffer = new byte[size];

            // copies the xml part into a new memory stream
            memoryStream.Seek(xmlStartIndex, SeekOrigin.Begin);
            memoryStream.Read(buffer, 0, size);
            memoryStream = new MemoryStream(buffer, 0, size);


            CommonXmlReaderClass reader = new CommonXmlReaderClass();

            return reader.LoadFromStream(memoryStream, new CommonXmlReadDelegate(ReadFromXml), Encoding.Default);
        }

        public ResultClass LoadFromConfiguration(FirmwareSettingsClass firmwareSettings, PathClass platformSettingsDirectory)
        {
            Clear();

            this.firmwareSettings = firmwareSettings;

            // no picking by dialog
            this.platformSettings = PlatformSettingsClass.GetInstance();
            platformSettings.Clear();

            ResultClass result = true;
            Boolean platformNotFound = true;

            // read the platform settings to the given directory
            if (!PathClass.IsNullOrEmpty(platformSettingsDirectory))
            {
                platformNotFound = false;

                PathClass file = platformSettingsDirectory.ReplaceFileName(String.Format("Platform-{0}.xml", firmwareSettings.PlatformId));

                result = platformSettings.LoadFromFile(file);
                if (!result)
                {
                    return new ResultClass(Texts.FirmwareUpdateFileCanNotLoadPlatform, result.ErrorMessage);
                }
            }

            // not to find the platform, no update file can be generated
            if (platformNotFound)
            {
                return new ResultClass(
                    String.Format(Texts.FirmwareUpdateFilePlatformSettingsNotFound, firmwareSettings.PlatformId));
            }
            else
            {
                return CreateFromConfiguration();
            }
        }

        private ResultClass CreateFromConfiguration()
        {
            ResultClass result = true;

            // if the platform and the firmware not fit, the update can't create
            if (platformSettings.HexFileCount != firmwareSettings.HexFileCount)
            {
                result.ErrorMessage = Texts.FirmwareUpdateFileConfigurationNotFit;
                Clear();
            }
            else
            {
                // load the data into the firmware object
                deviceId = GetDeviceId();
                date = DateTime.Now;
                procedureId = platformSettings.ProcedureId;
                platformId = platformSettings.PlatformId;

                messageKind = firmwareSettings.MessageKind;
                messageTitle = firmwareSettings.MessageTitle;
                messageText = firmwareSettings.MessageText;

                // check message parameter for not allowed <CR><LF> -> it breaks the validation tag
                if (messageText.Contains("\r\n"))
                {
                    Clear();
                    result.ErrorMessage = Texts.FirmwareUpdateFileMessageLineBreakNotAllowed;
                    return result;
                }

                // set the validation tag and empty state
                // set the packet size corrosponding to the procedure
                BinaryDataClass binaryData;
                if ((procedureId > 1) && (procedureId <= 5))
                {
                    if (procedureId >= 3)
                    {
                        validationTag = platformSettings.ValidationTag;
                        emptyState = platformSettings.EmptyState;

                        packetSize = platformSettings.PacketSize;
                    }
                    else
                    {
                        // default -> will not be used
                        emptyState = 0xFF;
                    }

                    int length = firmwareSettings.HexFileCount;
                    crc = new ushort[length];
                    for (int i = 0; i < length; i++)
                    {
                        PathClass filePath = firmwareSettings.GetHexFile(i);

                        uint startAdress = platformSettings.GetStartAddress(i);
                        int size = platformSettings.GetSize(i);

                        binaryData = new BinaryDataClass();
                        result = binaryData.LoadFromIntelHex(filePath, startAdress, size, emptyState);

                        if (!result)
                        {
                            return result;
                        }

                        crc[i] = 0;

                        // test the crc is valid for the appropriated hex file
                        if (platformSettings.GetWithCrcCheck(i))
                        {
                            crc[i] = binaryData.GetCrc(platformSettings.GetCrcAddress(i));
                            ushort computedCrc = binaryData.CalcCrc(platformSettings.GetCrcStartAddress(i), platformSettings.GetCrcEndAddress(i));

                            // if the crc not fit for the data, the update can't generate
                            if (crc[i] != computedCrc)
                            {
                                result.ErrorMessage = Texts.FirmwareUpdateFileCrcError;
                                result.Details = String.Format(Texts.FirmwareUpdateFileCrc + ": {0:X04}   " + Texts.FirmwareUpdateFileCrcError + ": {1:X04}", crc[i], computedCrc);
                                return result;
                            }
                        }

                        binaryDataList.Add(binaryData);
                    }
                }
                else if (procedureId == 1) // bin data
                {
                    binaryData = new BinaryDataClass();

                    //
                    // bin data
                    //
                    PathClass filePath = firmwareSettings.GetHexFile(0);

                    uint startAdress = platformSettings.GetStartAddress(0);

                    result = binaryData.LoadFromBin(filePath, startAdress);

                    if (!result)
                    {
                        return result;
                    }

                    binaryDataList.Add(binaryData);


                }
                else
                {
                    result.ErrorMessage = String.Format(Texts.FirmwareUpdateFileProcedureIdNotSupported, procedureId); ;
                }
            }

            return result;
        }

        public ResultClass LoadFromConfiguration(FirmwareSettingsClass firmwareSettings)
        {
            Clear();

            this.firmwareSettings = firmwareSettings;

            // no picking by dialog
            this.platformSettings = PlatformSettingsClass.GetInstance();
            platformSettings.Clear();

            ResultClass result = true;
            Boolean platformNotFound = true;

            // read the platform settings to the given directory
            PathClass fileName = "G:\\He_ftg\\ParaBase\\xml\\Platform-" + firmwareSettings.PlatformId + ".xml";
            if (FileUtilities.Exists(fileName))
            {
                platformNotFound = false;

                result = platformSettings.LoadFromFile(fileName);

                if (!result)
                {
                    return new ResultClass(Texts.FirmwareUpdateFileCanNotLoadPlatform, result.ErrorMessage);
                }
            }

            // not to find the platform, no update file can be generated
            if (platformNotFound)
            {
                return new ResultClass(
                    String.Format(Texts.FirmwareUpdateFilePlatformSettingsNotFound, firmwareSettings.PlatformId));
            }
            else
            {
                return CreateFromConfiguration();
            }
        }

        /// <summary>
        /// Saves the prepared data to file. Only if LoadFromConfiguration was successful, otherwise not.
        /// </summary>
        /// <returns>true, if the file has been saved. If there was an error, false was return and the error field is filled.</returns>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        public ResultClass SaveToFile()
        {
            ResultClass result = true;

            if ((firmwareSettings == null) || (platformSettings == null))
            {
                result.ErrorMessage = Texts.FirmwareUpdateFileNotLoaded;
            }
            else
            {
                result = XmlWriterClass.SaveToTextFile(
                    new PathClass(firmwareSettings.OutputPath).ReplaceFileName(GetFirmwareFileName()),
                    new XmlWriteDelegate(WriteToXml),
                    Encoding.Default);
            }

            return result;
        }

        /// <summary>
        /// Writes to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        private void WriteToXml(XmlWriterClass writer)
        {
            String innerText;

            writer.WriteStartElement("HeFirmwareFile");

            // write the description
            writer.WriteStartElement("Description");

            Md5Class md5Class = new Md5Class();
            md5Class.Reset();

            // firmware parameter
            innerText = deviceId;
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Firmware", innerText);

            innerText = this.date.ToString();
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Date", innerText);

            innerText = procedureId.ToString();
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Procedure", innerText);

            innerText = this.platformId.ToString();
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Platform", innerText);

            // identification parameter
            if (procedureId > 2)
            {
                innerText = packetSize.ToString();
                md5Class.UpdateString8(innerText);
                writer.WriteStringAttribute("PacketSize", innerText);

                innerText = validationTag.ToString();
                md5Class.UpdateString8(innerText);
                writer.WriteStringAttribute("ValidationTag", innerText);

                innerText = emptyState.ToString();
                md5Class.UpdateString8(innerText);
                writer.WriteStringAttribute("EmptyState", innerText);
            }

            writer.WriteEndElement();


            // write the message
            writer.WriteStartElement("Message");

            innerText = ((int)messageKind).ToString();
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Kind", innerText);

            innerText = messageTitle;
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Title", innerText);

            innerText = messageText;
            md5Class.UpdateString8(innerText);
            writer.WriteStringAttribute("Text", innerText);

            writer.WriteEndElement();

            // write the data
            for (int i = 0; i < platformSettings.HexFileCount; i++)
            {
                writer.WriteStartElement("Data");

                writer.WriteInt32Attribute("Segment", i);

                innerText = binaryDataList[i].ToBase64();
                md5Class.UpdateString8(innerText);
                writer.WriteString(innerText);

                writer.WriteEndElement();
            }

            // write the digest
            md5Class.Final();
            writer.WriteStartElement("Digest");
            writer.WriteString(md5Class.CodedValue);
            writer.WriteEndElement();


            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        private void ReadFromXml(CommonXmlReaderClass reader)
        {
            String innerText;

            reader.ReadStartElement("HeFirmwareFile");
            bool emptyElement;

            // read the description
            emptyElement = reader.ReadStartElement("Description");

            Md5Class md5Class = new Md5Class();
            md5Class.Reset();

            deviceId = reader.ReadStringAttribute("Firmware", "");
            md5Class.UpdateString8(deviceId);

            innerText = reader.ReadStringAttribute("Date", "");
            md5Class.UpdateString8(innerText);
            date = Convert.ToDateTime(innerText);

            innerText = reader.ReadStringAttribute("Procedure", "");
            md5Class.UpdateString8(innerText);
            procedureId = ushort.Parse(innerText);

            innerText = reader.ReadStringAttribute("Platform", "");
            md5Class.UpdateString8(innerText);
            platformId = ushort.Parse(innerText);

            if (procedureId > 2)
            {
                innerText = reader.ReadStringAttribute("PacketSize", "");
                md5Class.UpdateString8(innerText);
                packetSize = int.Parse(innerText);

                innerText = reader.ReadStringAttribute("ValidationTag", "");
                md5Class.UpdateString8(innerText);
                validationTag = StringToUInt(innerText);

                innerText = reader.ReadStringAttribute("EmptyState", "");
                md5Class.UpdateString8(innerText);
                emptyState = (byte)StringToUInt(innerText);
            }


            if (!emptyElement)
            {
                reader.ReadEndElement();
            }

            // read the message
            emptyElement = reader.ReadStartElement("Message");

            innerText = reader.ReadStringAttribute("Kind", "");
            md5Class.UpdateString8(innerText);
            messageKind = (MessageKindEnum)int.Parse(innerText);

            messageTitle = reader.ReadStringAttribute("Title", "");
            md5Class.UpdateString8(messageTitle);

            messageText = reader.ReadStringAttribute("Text", "");
            md5Class.UpdateString8(messageText);

            if (!emptyElement)
            {
                reader.ReadEndElement();
            }

            // read the data
            BinaryDataClass binaryData;
            String elementName;

            while (true)
            {
                elementName = reader.ReadElement();
                if (elementName == "Data")
                {
                    if (reader.ReadIntAttribute("Segment", -1) == -1)
                    {
                        throw new UserException(Texts.FirmwareUpdateFileInvalidFormat);
                    }

                    innerText = reader.ReadStringContent();
                    md5Class.UpdateString8(innerText);
                    binaryData = new BinaryDataClass();
                    binaryData.FromBase64(innerText);

                    binaryDataList.Add(binaryData);
                }
                else if (elementName != "\\Data")
                {
                    break;
                }
            }

            if (elementName != "Digest")
            {
                throw new UserException(Texts.FirmwareUpdateFileInvalidFormat);
            }

            md5Class.Final();
            innerText = reader.ReadStringContent();
            if (innerText != md5Class.CodedValue)
            {
                throw new UserException(Texts.FirmwareUpdateFileInvalidCrc);
            }


            reader.ReadEndElement();
        }

        /// <summary>
        /// Converts a string to an unsigned integer, as hex value if prefixed with "0x" or "$".
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        /// <creation>19.05.2008</creation>
        /// <change date="19.05.2008">One method added</change>
        private static uint StringToUInt(String value)
        {
            bool hex;

            if (value.StartsWith("0x"))
            {
                hex = true;
            }
            else if (value.StartsWith("$"))
            {
                hex = true;
                value = value.Substring(1);
            }
            else
            {
                hex = false;
            }

            return value.ParseUInt32(hex);
        }

        /// <summary>
        /// Gets the device id.
        /// </summary>
        /// <returns></returns>
        /// <creation>16.11.2007</creation> <change date="16.11.2007,16.11.2007" />
        private String GetDeviceId()
        {
            // expected max 8 charecters
            int length = firmwareSettings.FirmwareName.Length;
            string pendingString = firmwareSettings.FirmwareName;
            for (int i = length; i < 8; i++)
            {
                pendingString += " ";
            }

            if (firmwareSettings.IsDeveloper)
            {
                pendingString += String.Format("P{0:d02}*{1:d02}", firmwareSettings.Version, firmwareSettings.Release);
            }
            else
            {
                pendingString += String.Format("V{0:d02}.{1:d02}", firmwareSettings.Version, firmwareSettings.Release);
            }

            return pendingString;
        }

        /// <summary>
        /// Gets the name of the firmware file.
        /// </summary>
        /// <returns></returns>
        /// <creation>22.11.2007</creation> <change date="22.11.2007,22.11.2007" />
        private String GetFirmwareFileName()
        {
            String fileName;

            if (firmwareSettings.IsDeveloper)
            {
                fileName = String.Format("{0}_P{1:d02}_R{2:d02}", firmwareSettings.FirmwareName, firmwareSettings.Version, firmwareSettings.Release);

                if (firmwareSettings.AddOn.Trim() != "")
                {
                    fileName = String.Format("{0}-{1}", fileName, firmwareSettings.AddOn);
                }
            }
            else
            {
                fileName = String.Format("{0}_V{1:d02}_R{2:d02}", firmwareSettings.FirmwareName, firmwareSettings.Version, firmwareSettings.Release);
            }

            return String.Format("{0}.{1}", fileName, "hefwf");
        }
    }
}
