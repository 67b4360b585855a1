using System.Collections.Generic;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The header of a parameter set stored in an HPG 3000: whether it is used, the device's material number,
    /// group number and the ids of its sections.
    /// </summary>
    public class HpgParasetClass
    {
        /// <summary>
        /// Filled from the device or from a buffer; both paths clear it first, so ids never pile up
        /// across reads.
        /// </summary>
        private List<int> sectionIds = new List<int>();

        /// <summary>
        /// Creates the header of the parameter set with the given number.
        /// </summary>
        public HpgParasetClass(byte parasetNumber)
        {
            ParasetNumber = parasetNumber;
        }

        public byte ParasetNumber { get; private set; }

        public bool ParasetExists { get; private set; }

        public uint MaterialNumber { get; private set; }

        public ushort GroupNumber { get; private set; }

        public IList<int> SectionIds
        {
            get { return sectionIds; }
        }

        /// <summary>
        /// Takes material number, group and sections of a known device.
        /// </summary>
        public void ReadInformationsFromDeviceInformation(DeviceInformationClass deviceInformation)
        {
            MaterialNumber = deviceInformation.MaterialNumber;
            GroupNumber = deviceInformation.ExtendedDeviceInformation.GroupId;
            sectionIds.Clear();
            sectionIds.AddRange(deviceInformation.ExtendedDeviceInformation.SectionIds);
            // A header taken from a known device always counts as used.
            ParasetExists = true;
        }

        /// <summary>
        /// Reads the header: used flag, material number, group number, then one byte per section id.
        /// </summary>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            // Any nonzero byte reads as used; WriteToBuffer only ever writes 1 or 0.
            ParasetExists = reader.ReadByte() != 0;
            MaterialNumber = reader.ReadUInt32();
            GroupNumber = reader.ReadUInt16();
            sectionIds.Clear();
            // Section ids run to the end of the reader, so the header must be the last data in the
            // buffer, and every trailing byte becomes a section id.
            while (reader.UnreadBytes > 0)
            {
                sectionIds.Add(reader.ReadByte());
            }
        }

        public void WriteToBuffer(BufferWriterClass writer)
        {
            writer.WriteByte((byte)(ParasetExists ? 1 : 0));
            writer.WriteUInt32(MaterialNumber);
            writer.WriteUInt16(GroupNumber);
            foreach (int sectionId in sectionIds)
            {
                // Each id is cut to one byte, so an id above 255 does not read back as written.
                writer.WriteByte((byte)sectionId);
            }
        }
    }
}
