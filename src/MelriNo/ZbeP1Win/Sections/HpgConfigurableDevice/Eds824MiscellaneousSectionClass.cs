/*
 * Holds two output mapping values of an EDS824 configurable device as a 2-byte section, one byte
 * each, in the order MappingOutput1, MappingOutput2. ReadFromByteArray, ReadFromBuffer and
 * SetSectionData parse that block. GetSectionData rewrites a private reusable array and returns
 * it, and RestoreDefaultParameter sets both values to zero.
 */
using System.IO;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice
{
    public class Eds824MiscellaneousSectionClass : HpgConfigurableDeviceSectionClass
    {
        public int MappingOutput1 {get; set;}
        public int MappingOutput2 { get; set; }

        public Eds824MiscellaneousSectionClass()
        {
            dlMs = new MemoryStream(dataList);
            writer = new BufferWriterClass(dlMs);
            reader = new BufferReaderClass(dlMs);
        }

        public void ReadFromByteArray(byte[] dataList)
        {
            MemoryStream ms = new MemoryStream(dataList);
            BufferReaderClass mr = new BufferReaderClass(ms);
            ReadFromBuffer(mr);
        }
        byte[] dataList = new byte[2];

        public override byte[] GetSectionData()
        {
            // The same 2-byte array is returned on every call and overwritten by the next one.
            dlMs.Position = 0;

            // In the default unchecked context the cast keeps only the low byte, so 257 is stored
            // as 1. Values read back are always 0 to 255.
            writer.WriteByte((byte)MappingOutput1);
            writer.WriteByte((byte)MappingOutput2);
            
            return dataList;
        }

        public void ReadFromBuffer(BufferReaderClass reader)
        {
            MappingOutput1 = reader.ReadByte();
            MappingOutput2 = reader.ReadByte();
        }
        public override void  SetSectionData(byte[] sectionData)
        {
            MemoryStream ms = new MemoryStream(sectionData);
            BufferReaderClass mr = new BufferReaderClass(ms);
            MappingOutput1 = mr.ReadByte();
            MappingOutput2 = mr.ReadByte();
        }

        public override void RestoreDefaultParameter()
        {
            MappingOutput1 = 0;
            MappingOutput2 = 0;
        }

    }
}
