/*
 * Base for device sections that convert their settings to and from raw bytes. Derived constructors
 * create the shared stream, writer and reader over their own buffer.
 */
using System.IO;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice
{
    public abstract class HpgConfigurableDeviceSectionClass
    {
        protected MemoryStream dlMs;
        protected BufferWriterClass writer;
        protected BufferReaderClass reader;

        public abstract byte[] GetSectionData();

        public abstract void SetSectionData(byte[] sectionData);

        public abstract void RestoreDefaultParameter();
    }
}
