using System.Collections.Generic;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The information class about the device.
    /// </summary>
    public class DeviceInformationClass
    {
        /// <summary>
        /// Created on the first AddMeasurementInfo call, so it stays null for a device without
        /// measurements.
        /// </summary>
        private List<MeasurementInfoClass> measurementInfoList;

        /// <summary>
        /// Creates the device information class by the type key and the material number.
        /// </summary>
        /// <param name="typeKey">The type key (like ZBE53-100)</param>
        /// <param name="materialNumber">The material number (see internet documentation)</param>
        public DeviceInformationClass(DeviceKindEnum deviceKind, uint materialNumber, string typeKey)
        {
            this.DeviceKind = deviceKind;
            this.MaterialNumber = materialNumber;
            this.TypeKey = typeKey;
        }

        public DeviceInformationClass(DeviceKindEnum deviceKind,
                                      uint materialNumber,
                                      string typeKey,
                                      AdditionalInformationClass extendedDeviceInformation)
            : this(deviceKind, materialNumber, typeKey)
        {
            this.ExtendedDeviceInformation = extendedDeviceInformation;
        }

        public DeviceKindEnum DeviceKind { get; private set; }

        /// <summary>
        /// The material number (see internet documentation).
        /// </summary>
        public uint MaterialNumber { get; private set; }

        /// <summary>
        /// The type key (like ZBE53-100).
        /// </summary>
        public string TypeKey { get; private set; }

        /// <summary>
        /// The additional device information.
        /// </summary>
        public AdditionalInformationClass ExtendedDeviceInformation { get; private set; }

        /// <summary>
        /// The measurement information list of the device.
        /// </summary>
        public IList<MeasurementInfoClass> MeasurementInfoList
        {
            get
            {
                // With nothing added yet, a fresh empty read-only list is returned, so callers
                // never get null.
                if (measurementInfoList == null)
                {
                    return new List<MeasurementInfoClass>().AsReadOnly();
                }

                // The read-only wrapper shows later additions but rejects changes; add entries
                // only through AddMeasurementInfo.
                return measurementInfoList.AsReadOnly();
            }
        }

        #region Public Methods

        /// <summary>
        /// Adds the measurement information instance to the list.
        /// </summary>
        /// <param name="measurementInfo">The measurement info instance.</param>
        public void AddMeasurementInfo(MeasurementInfoClass measurementInfo)
        {
            if (measurementInfoList == null)
            {
                measurementInfoList = new List<MeasurementInfoClass>();
            }

            measurementInfoList.Add(measurementInfo);
        }

        /// <summary>
        /// Reads one "Entry" element in file order: the attributes, the additional information,
        /// then exactly MeasurementCount measurements, then the end tag. Here every measurement is
        /// read as an HpgConfigurableDevice entry, whatever deviceKind is.
        /// </summary>
        public static DeviceInformationClass CreateFromXml(DeviceKindEnum deviceKind, XmlReaderClass reader, HpgConfigurableDeviceFamilyEnum deviceFamily, ushort groupId)
        {
            DeviceInformationClass item = null;

            reader.ReadStartElement("Entry");

            uint materialNumber = reader.ReadUInt32Attribute("MaterialNumber");
            string typeKey = reader.ReadStringAttribute("TypeKey");
            // A count of zero or less reads no measurement elements.
            int numberOfMeasurements = reader.ReadInt32Attribute("MeasurementCount");
            // Must be read after the attributes and before the measurements, because the reader
            // only moves forward.
            AdditionalInformationClass extendedDeviceInformation = AdditionalInformationClass.CreateFromXml(reader, deviceFamily, groupId);
            
            item = new DeviceInformationClass(deviceKind, materialNumber, typeKey, extendedDeviceInformation);

            for (int i = 0; i < numberOfMeasurements; i++)
            {
                item.AddMeasurementInfo(HpgConfigurableDeviceMeasurementInfoClass.CreateFromXml(reader));
            }

            reader.ReadEndElement();

            return item;
        }

        /// <summary>
        /// Same layout without additional information, so ExtendedDeviceInformation stays null.
        /// Eds4000Device entries are read as Eds4k measurements, and all other kinds as
        /// HpgConfigurableDevice measurements.
        /// </summary>
        public static DeviceInformationClass CreateFromXml(DeviceKindEnum deviceKind, XmlReaderClass reader, HpgConfigurableDeviceFamilyEnum deviceFamily)
        {
            DeviceInformationClass item = null;

            reader.ReadStartElement("Entry");

            uint materialNumber = reader.ReadUInt32Attribute("MaterialNumber");
            string typeKey = reader.ReadStringAttribute("TypeKey");
            int numberOfMeasurements = reader.ReadInt32Attribute("MeasurementCount");

            item = new DeviceInformationClass(deviceKind, materialNumber, typeKey);

            for (int i = 0; i < numberOfMeasurements; i++)
            {
                if (deviceKind == DeviceKindEnum.Eds4000Device)
                {
                    item.AddMeasurementInfo(Eds4kDeviceMeasurementInfoClass.CreateFromXml(reader));
                }
                else
                {
                    item.AddMeasurementInfo(HpgConfigurableDeviceMeasurementInfoClass.CreateFromXml(reader));
                }

            }

            reader.ReadEndElement();

            return item;
        }
        #endregion

        #region Overrided Methodes

        /// <summary>
        /// Casts the device information class instance to a string.
        /// </summary>
        /// <returns>The type key followed by the material number in brackets.</returns>
        public override string ToString()
        {
            return TypeKey + " (" + MaterialNumber.Format(6) + ")";
        }
        #endregion
    }
}
