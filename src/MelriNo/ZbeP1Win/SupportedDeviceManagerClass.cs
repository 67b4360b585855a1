using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The list of devices the program supports, read from the device information file shipped with it.
    /// </summary>
    public class SupportedDeviceManagerClass
    {
        /// <summary>
        /// The device information file in the program's folder.
        /// </summary>
        public const string DeviceInformationFileName = "SupportedDevices.xml";

        private List<DeviceInformationClass> deviceInformationList = new List<DeviceInformationClass>();

        /// <summary>
        /// Returns the live list, so changes made by callers affect the manager.
        /// </summary>
        public IList<DeviceInformationClass> DeviceInformationList
        {
            get { return deviceInformationList; }
        }

        /// <summary>
        /// Reads the device information file.
        /// </summary>
        public ResultClass InitFromFiles()
        {
            // The list is cleared first so that reloading does not duplicate entries.
            deviceInformationList.Clear();
            return XmlReaderClass.LoadFromTextFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceInformationFileName), ReadFromXml);
        }

        public void Clear()
        {
            deviceInformationList.Clear();
        }

        /// <summary>
        /// Returns the first device with the material number, or null.
        /// </summary>
        public DeviceInformationClass GetDeviceInformation(uint materialNumber)
        {
            // Find returns the first match, so any duplicate material numbers after it are never
            // returned.
            return deviceInformationList.Find(item => item.MaterialNumber == materialNumber);
        }

        /// <summary>
        /// Returns the device with the material number whose group is the given one, or null;
        /// devices without group (group 0) have no extended information.
        /// </summary>
        public DeviceInformationClass GetDeviceInformation(uint materialNumber, ushort groupId)
        {
            return deviceInformationList.Find(item => item.MaterialNumber == materialNumber &&
                (item.ExtendedDeviceInformation != null ? item.ExtendedDeviceInformation.GroupId : 0) == groupId);
        }

        /// <summary>
        /// Lists the devices configurable through the HPG protocol, one per line.
        /// </summary>
        public string GetHpgCompatibleDevices()
        {
            StringBuilder text = new StringBuilder();
            foreach (DeviceInformationClass item in deviceInformationList)
            {
                if (item.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
                {
                    text.AppendLine(item.ToString());
                }
            }
            return text.ToString();
        }

        private void ReadFromXml(XmlReaderClass reader)
        {
            // The loops follow the Count attributes, which must match the number of DeviceGroup
            // and entry elements. Enum.Parse throws on a DeviceKind or DeviceFamily name that is
            // not an enum member.
            reader.ReadStartElement("SupportedDevices");
            int groupCount = reader.ReadInt32Attribute("Count");
            for (int i = 0; i < groupCount; i++)
            {
                reader.ReadStartElement("DeviceGroup");
                DeviceKindEnum deviceKind = (DeviceKindEnum)Enum.Parse(typeof(DeviceKindEnum), reader.ReadStringAttribute("DeviceKind"));
                HpgConfigurableDeviceFamilyEnum deviceFamily = (HpgConfigurableDeviceFamilyEnum)Enum.Parse(typeof(HpgConfigurableDeviceFamilyEnum), reader.ReadStringAttribute("DeviceFamily"));
                ushort groupId = reader.ReadUInt16Attribute("GroupId");
                int entryCount = reader.ReadInt32Attribute("Count");
                for (int j = 0; j < entryCount; j++)
                {
                    // Only HPG-configurable entries are given the group id.
                    if (deviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
                    {
                        deviceInformationList.Add(DeviceInformationClass.CreateFromXml(deviceKind, reader, deviceFamily, groupId));
                    }
                    else
                    {
                        deviceInformationList.Add(DeviceInformationClass.CreateFromXml(deviceKind, reader, deviceFamily));
                    }
                }
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }
    }
}
