/*
 * Holds extra settings for a configurable device in one of two forms: a device family, group id
 * and list of section ids, or a bare switching-point variant. Each constructor fills only its own
 * form and sets the other form's fields to None, 0 or null. The properties can't be changed after
 * construction.
 */
using System;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    public class AdditionalInformationClass
    {
        private int[] sectionIds = null;

        /// <summary>
        /// Form used by CreateFromXml; the caller's section id array is stored by reference, so
        /// later changes to that array show through SectionIds.
        /// </summary>
        public AdditionalInformationClass(HpgConfigurableDeviceFamilyEnum deviceFamily, ushort groupId, int[] sectionIds)
        {
            DeviceFamily = deviceFamily;
            SwitchingPointVariant = 0;
            GroupId = groupId;
            this.sectionIds = sectionIds;
        }

        public AdditionalInformationClass(int switchingPointVariant)
        {
            DeviceFamily = HpgConfigurableDeviceFamilyEnum.None;
            SwitchingPointVariant = switchingPointVariant;
            GroupId = 0;
            sectionIds = null;
        }

        public HpgConfigurableDeviceFamilyEnum DeviceFamily
        {
            get;
            private set;
        }

        public int SwitchingPointVariant
        {
            get;
            private set;
        }

        public ushort GroupId
        {
            get;
            private set;
        }

        public int[] SectionIds
        {
            get
            {
                return sectionIds;
            }
        }

        /// <summary>
        /// Reads a Group element: the SectionCount attribute sizes the array that
        /// ReadInt32ArrayElement fills from SectionIds. The end element is read only after the
        /// object is built.
        /// </summary>
        public static AdditionalInformationClass CreateFromXml(XmlReaderClass reader, HpgConfigurableDeviceFamilyEnum deviceFamily, ushort groupId)
        {
            reader.ReadStartElement("Group");

            Int32 sectionCount = reader.ReadInt32Attribute("SectionCount");
            int[] sectionIds = new int[sectionCount];
            reader.ReadInt32ArrayElement("SectionIds", sectionIds);

            AdditionalInformationClass result = new AdditionalInformationClass(deviceFamily, groupId, sectionIds);
            
            reader.ReadEndElement();

            return result;
        }

        /// <summary>
        /// Splits on commas only, so "3,7" gives {3, 7}, and a doubled comma passes an empty word
        /// to ParseInt32.
        /// </summary>
        protected static int[] GetSectionIds(string p)
        {
            string[] words = p.Split(new char[] { ','});
            int[] result = new int[words.Length];
            for(int pos = 0; pos < words.Length; pos++)
            {
                result[pos] = words[pos].ParseInt32();
            }
            return result;
        }

    }
}
