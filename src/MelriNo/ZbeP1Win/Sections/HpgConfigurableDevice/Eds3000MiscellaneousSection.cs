/*
 * Converts eight device settings to and from an eight-byte section, one byte per setting in a
 * fixed order. GetSectionData writes them into a buffer owned by the instance and returns that
 * same array on every call. SetSectionData and ReadFromBuffer decode the same order from a
 * caller-supplied source. RestoreDefaultParameter zeroes every setting, so the next GetSectionData
 * returns eight zero bytes.
 */
using System.IO;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice
{
    public class Eds3000MiscellaneousSectionClass : HpgConfigurableDeviceSectionClass
    {
        #region Properties
        /// <summary>
        /// One byte per property in the order PrimaryRange through ProgramLock. The non-growable
        /// stream over this array limits the section to exactly eight bytes.
        /// </summary>
        byte[] dataList = new byte[8];
        public int PrimaryRange { get; set; }

        public int SecondaryRange { get; set; }

        public int MappingOutput1 { get; set; } // Mapping Output 1

        public int MappingOutput2 { get; set; } // Mapping Output 2
        
        public int Out2Mode { get; set; }

        public int Out2AnalogMode { get; set; }

        public int DisplayMapping { get; set; }

        public int ProgramLock { get; set; }
        #endregion

        #region Public methods

        public Eds3000MiscellaneousSectionClass()
        {
            dlMs = new MemoryStream(dataList);
            writer = new BufferWriterClass(dlMs);
            reader = new BufferReaderClass(dlMs);
        }

        public void ReadFromByteArray(byte[] dataList)
        {
            MemoryStream ms = new MemoryStream(dataList);
            BufferReaderClass buffer = new BufferReaderClass(ms);

            ReadFromBuffer(buffer);
        }

        public override byte[] GetSectionData()
        {
            // Rewinds the shared stream so repeated calls overwrite the buffer instead of running
            // past its end. Callers holding an earlier result will see it change.
            dlMs.Position = 0;

            // Each cast keeps only the low eight bits, so 256 is stored as 0 and -1 as 255. This
            // write order must match the read order in ReadFromBuffer and SetSectionData.
            writer.WriteByte((byte)PrimaryRange);
            writer.WriteByte((byte)SecondaryRange);
            writer.WriteByte((byte)MappingOutput1);
            writer.WriteByte((byte)MappingOutput2);
            writer.WriteByte((byte)Out2Mode);
            writer.WriteByte((byte)Out2AnalogMode);
            writer.WriteByte((byte)DisplayMapping);
            writer.WriteByte((byte)ProgramLock);

            return dataList;
        }

        /// <summary>
        /// Reads eight consecutive bytes in the same order GetSectionData writes them. The reader
        /// must already be positioned at the section's first byte.
        /// </summary>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            PrimaryRange = reader.ReadByte();
            SecondaryRange = reader.ReadByte();
            MappingOutput1 = reader.ReadByte();
            MappingOutput2 = reader.ReadByte();
            Out2Mode = reader.ReadByte();
            Out2AnalogMode = reader.ReadByte();
            DisplayMapping = reader.ReadByte();
            ProgramLock = reader.ReadByte();
        }

        public override void SetSectionData(byte[] sectionData)
        {
            // The local stream and reader hide the fields of the same names, so parsing the
            // caller's array leaves the instance buffer and its position unchanged.
            MemoryStream dlMs = new MemoryStream(sectionData);

            BufferReaderClass reader = new BufferReaderClass(dlMs);

            PrimaryRange = reader.ReadByte();
            SecondaryRange = reader.ReadByte();
            MappingOutput1 = reader.ReadByte();
            MappingOutput2 = reader.ReadByte();
            Out2Mode = reader.ReadByte();
            Out2AnalogMode = reader.ReadByte();
            DisplayMapping = reader.ReadByte();
            ProgramLock = reader.ReadByte();
        }

        public override void RestoreDefaultParameter()
        {
            PrimaryRange = 0;
            SecondaryRange = 0;
            MappingOutput1 = 0;
            MappingOutput2 = 0;
            Out2Mode = 0;
            Out2AnalogMode = 0;
            DisplayMapping = 0;
            ProgramLock = 0;
        }
        #endregion

    }
}
