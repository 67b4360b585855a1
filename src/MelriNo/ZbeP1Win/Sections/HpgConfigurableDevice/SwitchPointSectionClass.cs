/*
 * Holds a switch-point configuration for an HPG configurable device as a 14-byte section,
 * 4+4+2+2+1+1: on and off delay as UInt32, lower and upper threshold as Int16, then mode and
 * direction as one byte each. ReadFromByteArray, ReadFromBuffer and SetSectionData parse that
 * order. GetSectionData writes it into a private reusable array using the unswapped writer
 * methods.
 */
using System;
using System.IO;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice
{
    public class SwitchPointSectionClass : HpgConfigurableDeviceSectionClass
    {
        /// <summary>
        /// OnDelay: 4 bytes
        /// </summary>
        public UInt32 OnDelay {get; set;}
        /// <summary>
        /// OffDelay: 4 bytes
        /// </summary>
        public UInt32 OffDelay {get; set;}
        
        /// <summary>
        /// unterer Schwellwert: 2 bytes
        /// </summary>
        public Int16 LowerThreshold {get; set;}
        /// <summary>
        /// oberer Schwellwert: 2 bytes
        /// </summary>
        public Int16 UpperThreshold {get; set;}

        /// <summary>
        /// 0: Schwellwert
        /// 1: Fenster
        /// </summary>
        public Int32 Mode {get; set;}
        /// <summary>
        /// 0: Schliesser
        /// 1: Oeffner
        /// </summary>
        public Int32 Direction {get; set;}

        public SwitchPointSectionClass()
        {
            // dlMs, writer and reader are not declared here, so they come from
            // HpgConfigurableDeviceSectionClass; all three share the dataList array.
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
        byte[] dataList = new byte[14];

        public override byte[] GetSectionData()
        {
            // The returned array is the same instance on every call and is overwritten by the next
            // call.
            dlMs.Position = 0;
            writer.WriteUInt32(OnDelay);
            writer.WriteUInt32(OffDelay);
            writer.WriteInt16(LowerThreshold);
            writer.WriteInt16(UpperThreshold);
            // Mode and Direction are Int32, but only their low byte is written.
            writer.WriteByte((byte)Mode);
            writer.WriteByte((byte)Direction);
            return dataList;
        }

        public void ReadFromBuffer(BufferReaderClass reader)
        {
            OnDelay = reader.ReadUInt32();
            OffDelay = reader.ReadUInt32();
            LowerThreshold = reader.ReadInt16();
            UpperThreshold = reader.ReadInt16();
            Mode = reader.ReadByte();
            Direction = reader.ReadByte();
        }
        public override void  SetSectionData(byte[] sectionData)
        {
            MemoryStream ms = new MemoryStream(sectionData);
            BufferReaderClass mr = new BufferReaderClass(ms);
            OnDelay = mr.ReadUInt32();
            OffDelay = mr.ReadUInt32();
            LowerThreshold = mr.ReadInt16();
            UpperThreshold = mr.ReadInt16();
            Mode = mr.ReadByte();
            Direction = mr.ReadByte();
        }
        public override void RestoreDefaultParameter()
        {
            OnDelay = 0;
            OffDelay = 0;
            // The defaults are a threshold range of 1000 to 9000 as raw Int16 values, zero delays,
            // mode 0 and direction 0.
            LowerThreshold = 1000;
            UpperThreshold = 9000;
            Mode = 0;
            Direction = 0;
        }
    }
}
