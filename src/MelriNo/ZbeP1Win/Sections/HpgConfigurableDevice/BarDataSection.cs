/*
 * Converts a level offset and a medium code to and from the five-byte data of a device section:
 * the four bytes written by WriteInt32, then one byte. GetSectionData writes into a buffer owned
 * by the instance. SetSectionData and ReadFromByteArray read from a new stream over the caller's
 * array and leave that buffer untouched.
 */
using System.IO;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice
{
    public class BarDataSectionClass : HpgConfigurableDeviceSectionClass
    {
        #region Properties
        /// <summary>
        /// Five bytes: four for LevelOffset and one for Medium. A MemoryStream over a fixed array
        /// cannot grow, so writing more than five bytes would fail.
        /// </summary>
        byte[] dataList = new byte[5];
        public int LevelOffset { get; set; }

        public int Medium { get; set; }
        #endregion

        #region Public methods

        public BarDataSectionClass()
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
            // Rewinds the shared stream so each call overwrites the same five bytes instead of
            // writing past the end. The returned array is this instance's buffer, so a later call
            // changes bytes that a caller may still hold.
            dlMs.Position = 0;

            writer.WriteInt32(LevelOffset);
            // Only the low eight bits of Medium are kept, so 300 is stored as 44.
            writer.WriteByte((byte)Medium);

            return dataList;
        }

        public void ReadFromBuffer(BufferReaderClass reader)
        {
            LevelOffset = reader.ReadInt32();
            Medium = reader.ReadByte();
        }

        public override void SetSectionData(byte[] sectionData)
        {
            MemoryStream dlMs = new MemoryStream(sectionData);

            BufferReaderClass reader = new BufferReaderClass(dlMs);

            LevelOffset = reader.ReadInt32();
            Medium = reader.ReadByte();
        }

        public override void RestoreDefaultParameter()
        {
            LevelOffset = 0;
            Medium = 0;
        }
        #endregion
    }
}
