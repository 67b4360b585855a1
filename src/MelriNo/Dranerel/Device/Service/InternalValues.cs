/*
 * Collects a device's read and write value descriptors and fills in their values from buffers. The
 * expected order is to read the two counts, add one descriptor per count, and then read the
 * values. The counts, not the list lengths, drive the value loops, so each list must hold at least
 * as many entries as its count.
 */
using System;
using System.Collections.Generic;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Service
{
    public class InternalValuesClass
    {
        public List<InternalWriteValueClass> WriteValuesList = new List<InternalWriteValueClass>();
        public List<InternalReadValueClass> ReadValuesList = new List<InternalReadValueClass>();

        public int ReadValuesCount { get; private set; }
        public int WriteValuesCount { get; private set; }

        public void ReadReadValuesCountFromBuffer(BufferReaderClass reader)
        {
            ReadValuesCount = reader.ReadByte();
        }

        public void ReadWriteValuesCountFromBuffer(BufferReaderClass reader)
        {
            WriteValuesCount = reader.ReadByte();
        }

        public void AddReadValuesListElementFromBuffer(BufferReaderClass reader)
        {
            ReadValuesList.Add(InternalReadValueClass.CreateFromBuffer(reader));
        }

        public void AddWriteValuesListElementFromBuffer(BufferReaderClass reader)
        {
            WriteValuesList.Add(InternalWriteValueClass.CreateFromBuffer(reader));
        }

        public void ReadWirteValuesFromBuffer(BufferReaderClass reader)
        {
            // Each value is read only if enough bytes remain for its type. A value that does not
            // fit is skipped and keeps its old content, while later, smaller values may still be
            // read.
            for (int i = 0; i < WriteValuesCount; i++)
            {
                int dataSize = ((DialogElementEnum)WriteValuesList[i].DataType).GetDataSize();

                // falls es einen Wert weniger gibt
                // ist im Dranerel Server noch ein Fehler Out of Index vorhanden
                if (reader.UnreadBytes >= dataSize)
                    WriteValuesList[i].ReadValueFromBuffer(reader);
            }
        }
        public void ReadReadValuesFromBuffer(BufferReaderClass reader)
        {
            if (ReadValuesCount != ReadValuesList.Count)
                Console.WriteLine(ReadValuesCount - ReadValuesList.Count);
            
            for (int i = 0; i < ReadValuesCount; i++)
            {
                int dataSize = ((DialogElementEnum)ReadValuesList[i].DataType).GetDataSize();
                
                // falls es einen Wert weniger gibt
                // ist im Dranerel Server noch ein Fehler Out of Index vorhanden
                if (reader.UnreadBytes >= dataSize)
                    ReadValuesList[i].ReadValueFromBuffer(reader);
            }
        }
        /// <summary>
        /// Adds up the per-type sizes of the first ReadValuesCount descriptors, giving the byte
        /// length that a full read-values buffer should have.
        /// </summary>
        public int GetReadValuesListDataSize()
        {
            int size = 0;

            for (int i = 0; i < ReadValuesCount; i++)
            {
                size += ((DialogElementEnum)ReadValuesList[i].DataType).GetDataSize();
            }
            return size;
        }
    }
}
