using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Firmware
{
    /// <summary>
    /// Class for settings of the device.
    /// </summary>
    /// <creation>18.11.2007</creation>   <change date="18.11.2007">Created</change>
    public class PlatformSettingsClass
    {
        /// <summary>
        /// Set only after a successful save or load, and reset by Clear.
        /// </summary>
        private PathClass filePath;

        /// <summary>
        /// Length of all six per-file arrays below. They are always reallocated together in
        /// SetHexFileCount.
        /// </summary>
        private int hexFileCount;

        private uint[] startAddresses;
        private int[] sizes;
        private bool[] withCrcCheck;

        private uint[] crcAddresses;
        private uint[] crcStartAddresses;
        private uint[] crcEndAddresses;

        /// <summary>
        /// These defaults are applied by Clear, and so also on first construction.
        /// </summary>
        private static byte DefaultEmptyState = 0xFF;
        private static int DefaultPacketSize = 240;
        private static uint DefaultValidationTag = 0x6B4F6754;

        /// <summary>
        /// One instance shared by every caller of GetInstance.
        /// </summary>
        private static PlatformSettingsClass platformSettings;

        private PlatformSettingsClass()
        {
            // hexFileCount is still 0 here, so setting it to 1 inside Clear allocates the arrays
            // before Clear's loop indexes them.
            Clear();
        }

        /// <summary>
        /// Gets an instance of PlatformSettings.
        /// </summary> 
        /// <creation>28.02.2008</creation><change date="28.02.2008,28.02.2008">First implementation</change>
        public static PlatformSettingsClass GetInstance()
        {
            // Created on the first call. Later calls return the same object, so settings loaded
            // through one caller are seen by all.
            if (platformSettings == null)
            {
                platformSettings = new PlatformSettingsClass();
            }

            return platformSettings;
        }
        

        /// <summary>
        /// Gets FileName.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public PathClass FileName { get { return filePath; } set { filePath = value; } }
        /// <summary>
        /// Gets ProcedureId.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public ushort ProcedureId { get; set; }
        /// <summary>
        /// Gets PlatformId.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public ushort PlatformId { get; set; }
        /// <summary>
        /// Gets PacketSize.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public int PacketSize { get; set; }
        /// <summary>
        /// Gets ValidationTag.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public uint ValidationTag { get; set; }
        /// <summary>
        /// Gets EmptyState.
        /// </summary> 
        /// <creation>18.11.2007</creation><change date="18.11.2007,18.11.2007</change>
        public byte EmptyState { get; set; }
        /// <summary>
        /// Sets the with crc check.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetWithCrcCheck(int index, bool value)
        {
            // Every indexed accessor accepts 0 to HexFileCount - 1 and throws
            // IndexOutOfRangeException otherwise. For example, with a count of 3, index 3 throws.
            // With a count of 0, every index throws.
            if ((index >= 0) && (index < hexFileCount))
            {
                withCrcCheck[index] = value;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Sets the crc address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The crc address.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetCrcAddress(int index, uint value)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                crcAddresses[index] = value;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Sets the crc start address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The crc start address.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetCrcStartAddress(int index, uint value)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                crcStartAddresses[index] = value;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Sets the crc end address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The crc end address.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetCrcEndAddress(int index, uint value)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                crcEndAddresses[index] = value;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }

        /// <summary>
        /// Gets the with crc check.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public bool GetWithCrcCheck(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return withCrcCheck[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Gets the crc address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public uint GetCrcAddress(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return crcAddresses[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Gets the crc start address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public uint GetCrcStartAddress(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return crcStartAddresses[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Gets the crc end address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public uint GetCrcEndAddress(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return crcEndAddresses[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }


        /// <summary>
        /// Gets or sets the HexFileCount.
        /// </summary>
        /// <creation>18.11.2007</creation>
        public int HexFileCount
        {
            get { return hexFileCount; }
            set { SetHexFileCount(value); }
        }

        /// <summary>
        /// Method to set HexFileCount.
        /// </summary>
        /// <param name="value">The new value.</param>
        /// <creation>18.11.2007</creation>
        private void SetHexFileCount(int value)
        {
            // Arrays are replaced only when the count changes. New arrays start as zero or false
            // and all earlier entries are lost: going from 2 to 3 drops both old entries. Setting
            // the same count keeps the existing entries.
            if (hexFileCount != value)
            {
                hexFileCount = value;

                startAddresses = new uint[hexFileCount];
                sizes = new int[hexFileCount];
                withCrcCheck = new bool[hexFileCount];

                crcAddresses = new uint[hexFileCount];
                crcStartAddresses = new uint[hexFileCount];
                crcEndAddresses = new uint[hexFileCount];
            }
        }

        /// <summary>
        /// Gets the start address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public uint GetStartAddress(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return startAddresses[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Sets the start address.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="address">The address.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetStartAddress(int index, uint address)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                startAddresses[index] = address;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public int GetSize(int index)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                return sizes[index];
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }
        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="size">The size.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public void SetSize(int index, int size)
        {
            if ((index >= 0) && (index < hexFileCount))
            {
                sizes[index] = size;
            }
            else throw new IndexOutOfRangeException(String.Format("The index {0} is out of range.", index));
        }

        /// <summary>
        /// Saves the platform settings to file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        /// <creation>18.11.2007</creation> <change date="18.11.2007,18.11.2007" />
        public ResultClass SaveToFile(PathClass filePath)
        {
            // FileName is updated only if the save succeeded.
            ResultClass result = XmlWriterClass.SaveToTextFile(filePath ,new XmlWriteDelegate(WriteToXml));

            if (result)
            {
                this.filePath = filePath;
            }

            return result;
        }

        /// <summary>
        /// Loads the platform settings from file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        /// <creation>18.11.2007</creation> <change date="18.11.2007,18.11.2007" />
        public ResultClass LoadFromFile(PathClass filePath)
        {
            // ReadFromXml writes straight into this instance, so values read before a failure stay
            // changed. Only FileName is held back on failure.
            ResultClass result = XmlReaderClass.LoadFromTextFile(filePath, new XmlReadDelegate(ReadFromXml));

            if (result)
            {
                this.filePath = filePath;
            }

            return result;
        }

        /// <summary>
        /// Writes to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        private void WriteToXml(XmlWriterClass writer)
        {
            // The element and attribute order here must match ReadFromXml exactly, because the
            // reader consumes them in sequence.
            writer.WriteStartElement("PlatformSettings");

            writer.WriteUInt16Element("ProcedureId", this.ProcedureId);
            writer.WriteUInt16Element("PlatformId", this.PlatformId);
            writer.WriteInt32Element("PacketSize", this.PacketSize);
            writer.WriteByteElement("EmptyState", this.EmptyState);
            writer.WriteUInt32Element("ValidationTag", this.ValidationTag);

            writer.WriteStartElement("HexFiles");

            // Count is written before the HexFile children because the reader sizes the arrays
            // from it before reading any entry.
            writer.WriteInt32Attribute("Count", hexFileCount);

            for (int index = 0; index < hexFileCount; index++)
            {
                writer.WriteStartElement("HexFile");

                writer.WriteUInt32Attribute("StartAddress", startAddresses[index]);

                writer.WriteInt32Attribute("Size", sizes[index]);

                writer.WriteBooleanAttribute("WithCrcCheck", withCrcCheck[index]);
                // The three CRC elements are written only when the check is on, and the reader
                // uses the same flag to decide whether to read them.
                if (withCrcCheck[index])
                {
                    writer.WriteUInt32Element("CrcAddress", crcAddresses[index]);
                    writer.WriteUInt32Element("CrcStartAddress", crcStartAddresses[index]);
                    writer.WriteUInt32Element("CrcEndAddress", crcEndAddresses[index]);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        private void ReadFromXml(XmlReaderClass reader)
        {
            reader.ReadStartElement("PlatformSettings");

            this.ProcedureId = reader.ReadUInt16Element("ProcedureId");
            this.PlatformId = reader.ReadUInt16Element("PlatformId");
            this.PacketSize = reader.ReadInt32Element("PacketSize");
            this.EmptyState = reader.ReadByteElement("EmptyState");
            this.ValidationTag = reader.ReadUInt32Element("ValidationTag");

            reader.ReadStartElement("HexFiles");
            // This goes through the property so the arrays are resized before the loop fills them.
            // If the count is unchanged, the CRC entries of files without a check keep their
            // earlier values.
            this.HexFileCount = reader.ReadInt32Attribute("Count");

            for (int index = 0; index < hexFileCount; index++)
            {
                reader.ReadStartElement("HexFile");

                startAddresses[index] = reader.ReadUInt32Attribute("StartAddress");
                sizes[index] = reader.ReadInt32Attribute("Size");

                withCrcCheck[index] = reader.ReadBooleanAttribute("WithCrcCheck");
                if (withCrcCheck[index])
                {
                    crcAddresses[index] = reader.ReadUInt32Element("CrcAddress");
                    crcStartAddresses[index] = reader.ReadUInt32Element("CrcStartAddress");
                    crcEndAddresses[index] = reader.ReadUInt32Element("CrcEndAddress");
                }


                reader.ReadEndElement();
            }

            reader.ReadEndElement();

            reader.ReadEndElement();
        }


        /// <summary>
        /// Clears all data of PlatformSettingsClass.
        /// </summary>
        /// <creation>18.11.2007</creation> <change date="18.11.2007,18.11.2007" />
        public void Clear()
        {
            this.filePath = "";

            this.ProcedureId = 0;
            this.PlatformId = 0;
            this.PacketSize = DefaultPacketSize;
            this.EmptyState = DefaultEmptyState;
            this.ValidationTag = DefaultValidationTag;
            // On later calls with the count already 1, the arrays are kept. The loop zeroes start
            // addresses and sizes, but the CRC entries are not touched.
            this.HexFileCount = 1;

            for (int i = 0; i < hexFileCount; i++)
            {
                startAddresses[i] = 0;
                sizes[i] = 0;
            }
        }
    }
}
