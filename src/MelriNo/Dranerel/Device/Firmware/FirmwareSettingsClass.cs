/*
 * Holds one shared set of firmware build settings and stores it as XML. GetInstance creates the
 * single object on first use, and its private constructor resets every field through Clear.
 * SaveToFile and LoadFromFile pass WriteToXml and ReadFromXml to the XML writer and reader as
 * callbacks, and they record the path only when the operation succeeds. Hex file paths are kept in
 * an array sized by HexFileCount, so the count must be set before any entry is stored or read.
 */
namespace MelriNo.Dranerel.Device.Firmware {
    using System;
    using MelriNo.Io;

    public class FirmwareSettingsClass {
        /// <summary>
        /// Length of hexFiles, kept in step with it by SetHexFileCount.
        /// </summary>
        private int hexFileCount;
        private PathClass[] hexFiles;
        /// <summary>
        /// Shared instance returned by GetInstance; null until the first call.
        /// </summary>
        private static FirmwareSettingsClass firmwareSettings;

        public string FirmwareName { get; set; }
        public ushort PlatformId { get; set; }
        public PathClass OutputPath { get; set; }
        public PathClass FileName { get; set; }
        public uint Version { get; set; }
        public bool IsDeveloper { get; set; }
        public string AddOn { get; set; }
        public uint Release { get; set; }

        private FirmwareSettingsClass() {
            this.Clear();
        }

        public static FirmwareSettingsClass GetInstance() {
            if (firmwareSettings == null) {
                firmwareSettings = new FirmwareSettingsClass();
            }
            return firmwareSettings;
        }

        public string MessageTitle { get; set; }

        public MessageKindEnum MessageKind { get; set; }

        public string MessageText { get; set; }

        public int HexFileCount {
            get {
                return this.hexFileCount;
            }
            set {
                this.SetHexFileCount(value);
            }
        }

        /// <summary>
        /// A new array is allocated only when the count changes, so all earlier entries are dropped
        /// and the new slots start as null. Setting the same count keeps the existing entries.
        /// </summary>
        private void SetHexFileCount(int value) {
            if (this.hexFileCount != value) {
                this.hexFileCount = value;
                this.hexFiles = new PathClass[hexFileCount];
            }
        }

        public PathClass GetHexFile(int index) {
            string path = "";
            // Valid indices run from 0 to hexFileCount minus 1; with a count of 3, index 3 throws.
            if ((index >= 0) && (index < this.hexFileCount)) {
                // An unset slot is returned as an empty path rather than null.
                if (this.hexFiles[index] != (PathClass)null) {
                    path = (string)this.hexFiles[index];
                }
                else {
                    path = "";
                }
            }
            else {
                throw new IndexOutOfRangeException(string.Format("The index {0} is out of range.", index));
            }
            return (PathClass)path;
        }

        public void SetHexFile(int index, PathClass filePath) {
            if ((index >= 0) && (index < this.hexFileCount)) {
                this.hexFiles[index] = filePath;
            }
            else {
                throw new IndexOutOfRangeException(string.Format("The index {0} is out of range.", index));
            }
        }

        public ResultClass SaveToFile(PathClass filePath) {
            ResultClass result = XmlWriterClass.SaveToTextFile(filePath, WriteToXml);
            // FileName changes only when the result converts to true, so a failed save keeps the
            // previous name.
            if ((bool)result) {
                this.FileName = filePath;
            }
            return result;
        }

        public ResultClass LoadFromFile(PathClass filePath) {
            ResultClass result = XmlReaderClass.LoadFromTextFile(filePath, ReadFromXml);
            if ((bool)result) {
                this.FileName = filePath;
            }
            return result;
        }

        /// <summary>
        /// Elements are written in the same order that ReadFromXml reads them, so reordering one
        /// side without the other breaks loading.
        /// </summary>
        private void WriteToXml(XmlWriterClass writer) {
            writer.WriteStartElement("FirmwareSettings");
            writer.WriteUInt16Element("PlatformId", this.PlatformId);
            writer.WriteUInt32Element("Version", this.Version);
            writer.WriteUInt32Element("Release", this.Release);
            writer.WriteStringElement("FirmwareName", this.FirmwareName);
            writer.WriteBooleanElement("IsDeveloper", this.IsDeveloper);
            writer.WriteStringElement("AddOn", this.AddOn);
            writer.WriteEnum8Element<MessageKindEnum>("MessageKind", this.MessageKind);
            writer.WriteStringElement("MessageTitle", this.MessageTitle);
            writer.WriteStringElement("MessageText", this.MessageText);
            writer.WriteStartElement("HexFiles");
            // The Count attribute is written before the HexFile children so the reader can size
            // the array before filling it.
            writer.WriteInt32Attribute("Count", this.HexFileCount);
            for (int i = 0; i < this.hexFileCount; i++) {
                writer.WriteStartElement("HexFile");
                // One HexFile element is written per slot, including slots that were never set.
                writer.WriteStringAttribute("FileName", (string)this.hexFiles[i]);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStringElement("OutputPath", (string)this.OutputPath);
            writer.WriteEndElement();
        }

        private void ReadFromXml(XmlReaderClass reader) {
            reader.ReadStartElement("FirmwareSettings");
            this.PlatformId = reader.ReadUInt16Element("PlatformId");
            this.Version = reader.ReadUInt32Element("Version");
            this.Release = reader.ReadUInt32Element("Release");
            this.FirmwareName = reader.ReadStringElement("FirmwareName");
            this.IsDeveloper = reader.ReadBooleanElement("IsDeveloper");
            this.AddOn = reader.ReadStringElement("AddOn");
            this.MessageKind = reader.ReadEnum8Element<MessageKindEnum>("MessageKind");
            this.MessageTitle = reader.ReadStringElement("MessageTitle");
            this.MessageText = reader.ReadStringElement("MessageText");
            reader.ReadStartElement("HexFiles");
            // Assigning the count here resizes hexFiles through SetHexFileCount before the loop
            // fills it; if the count is unchanged, the old entries are overwritten one by one.
            this.HexFileCount = reader.ReadInt32Attribute("Count");
            for (int i = 0; i < this.hexFileCount; i++) {
                reader.ReadStartElement("HexFile");
                this.hexFiles[i] = (PathClass)reader.ReadStringAttribute("FileName");
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
            this.OutputPath = (PathClass)reader.ReadStringElement("OutputPath");
            // Closes the FirmwareSettings element, which leaves the reader after the whole block.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Restores the defaults: empty strings and paths, zero numbers, AddOn set to
        /// "NonReleased", and a single empty hex file entry.
        /// </summary>
        public void Clear() {
            this.FileName = (PathClass)"";
            this.PlatformId = 0;
            this.Version = 0;
            this.Release = 0;
            this.FirmwareName = "";
            this.IsDeveloper = false;
            this.AddOn = "NonReleased";
            this.MessageKind = MessageKindEnum.None;
            this.MessageTitle = "";
            this.MessageText = "";
            this.OutputPath = (PathClass)"";
            // If the count is already 1, the array is kept, so the loop below overwrites the old
            // entry.
            this.HexFileCount = 1;
            for (int i = 0; i < this.hexFileCount; i++) {
                this.hexFiles[i] = (PathClass)"";
            }
        }
    }
}
