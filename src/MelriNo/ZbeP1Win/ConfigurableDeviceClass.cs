/*
 * Holds one configurable sensor's configuration in three forms: its device information, a list of
 * section ids with the raw bytes of each section, and typed section objects. UpdateInternalData
 * copies the raw bytes into the section objects, and UpdateSectionDataList copies them back. Both
 * act only for EDS 81x devices and known HPG devices, and leave other kinds untouched.
 * UpdateFromConfigurationFile replaces the device information and the raw data and then pushes the
 * data into the objects. The HTML output is built either from the EDS 81x switch points or from
 * the parameter set texts that CreateHpgParasetTexts fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Io;
using MelriNo.ZbeP1Win.Sections.HpgConfigurableDevice;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The configuration of one configurable sensor: its device information, the raw data of its sections
    /// and the section objects the configuration dialogs edit.
    /// </summary>
    /// <remarks>
    /// The sections of a known HPG configurable device follow its section ids in this order: switch points 1 and 2,
    /// the switch points 1 and 2 of the secondary measurement (devices with two measurements only), then the
    /// miscellaneous section of the family, and for the ENS3000 the bar data.
    /// </remarks>
    public class ConfigurableDeviceClass
    {
        private SupportedDeviceManagerClass supportedDeviceManager;
        /// <summary>
        /// When true, a configuration file is accepted only for the same material number and group
        /// id as the current device.
        /// </summary>
        private bool isConnectedFromDranerel;
        /// <summary>
        /// Ids come from the device information or the configuration file. Raw data is added
        /// separately, so a caller must keep the two lists in the same order.
        /// </summary>
        private List<int> sectionIds = new List<int>();
        private List<byte[]> sectionDataList = new List<byte[]>();

        /// <summary>
        /// All section objects are created for every device kind, so these properties are never
        /// null. A null deviceInformation leaves the ids empty, but DeviceKind and the other
        /// members that read DeviceInformation then cannot be used.
        /// </summary>
        public ConfigurableDeviceClass(SupportedDeviceManagerClass supportedDeviceManager, DeviceInformationClass deviceInformation, bool isConnectedFromDranerel, string deviceId)
        {
            this.supportedDeviceManager = supportedDeviceManager;
            this.isConnectedFromDranerel = isConnectedFromDranerel;
            HpgParasetTexts = new HpgParasetTextsClass();
            Eds810LParameters = new Eds81xParameterClass();
            PrimarySwitchPointData1 = new SwitchPointSectionClass();
            PrimarySwitchPointData2 = new SwitchPointSectionClass();
            SecondarySwitchPointData1 = new SwitchPointSectionClass();
            SecondarySwitchPointData2 = new SwitchPointSectionClass();
            Eds3000MiscellaneousData = new Eds3000MiscellaneousSectionClass();
            Eds824MiscellaneousData = new Eds824MiscellaneousSectionClass();
            BarData = new BarDataSectionClass();
            SetDeviceInformation(deviceInformation);
        }

        public DeviceInformationClass DeviceInformation { get; private set; }

        public DeviceKindEnum DeviceKind
        {
            get { return DeviceInformation.DeviceKind; }
        }

        public int MaterialNumber
        {
            get { return (int)DeviceInformation.MaterialNumber; }
        }

        public int GroupId
        {
            // 0 when the device has no extended information.
            get { return DeviceInformation.ExtendedDeviceInformation != null ? DeviceInformation.ExtendedDeviceInformation.GroupId : 0; }
        }

        /// <summary>
        /// The section ids, parallel to SectionDataList.
        /// </summary>
        public IList<int> SectionIds
        {
            get { return sectionIds; }
        }

        /// <summary>
        /// The raw data of the sections.
        /// </summary>
        public IList<byte[]> SectionDataList
        {
            get { return sectionDataList; }
        }

        public HpgParasetTextsClass HpgParasetTexts { get; private set; }

        public Eds81xParameterClass Eds810LParameters { get; private set; }

        public SwitchPointSectionClass PrimarySwitchPointData1 { get; private set; }

        public SwitchPointSectionClass PrimarySwitchPointData2 { get; private set; }

        public SwitchPointSectionClass SecondarySwitchPointData1 { get; private set; }

        public SwitchPointSectionClass SecondarySwitchPointData2 { get; private set; }

        public Eds3000MiscellaneousSectionClass Eds3000MiscellaneousData { get; private set; }

        public Eds824MiscellaneousSectionClass Eds824MiscellaneousData { get; private set; }

        public BarDataSectionClass BarData { get; private set; }

        /// <summary>
        /// Sets the factory defaults of the device's parameters.
        /// </summary>
        public void RestoreDefaultParameter()
        {
            // EDS 81x defaults depend on the first measurement. The raw list is rebuilt afterwards
            // so that it holds the new values too. Other device kinds are left unchanged.
            if (DeviceKind == DeviceKindEnum.Eds81xDevice)
            {
                Eds810LParameters.RestoreDefaultParameter(DeviceInformation.MeasurementInfoList[0]);
                UpdateSectionDataList();
            }
            else if (DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
            {
                // GetSections picks the sections that apply to the family and measurement count,
                // so sections the device does not have keep their values.
                foreach (HpgConfigurableDeviceSectionClass section in GetSections())
                {
                    section.RestoreDefaultParameter();
                }
                UpdateSectionDataList();
            }
        }

        /// <summary>
        /// Takes the device and the section data of a configuration file.
        /// </summary>
        public ResultClass UpdateFromConfigurationFile(HtmlConfigurationFileClass configurationFile)
        {
            // The lookup uses the material number and group id of the file.
            DeviceInformationClass deviceInformation = supportedDeviceManager.GetDeviceInformation((uint)configurationFile.MaterialNumber, (ushort)configurationFile.GroupId);
            // A file for a device the manager does not know becomes an unknown HPG device with the
            // file's section ids. UpdateInternalData then leaves its raw data as it is.
            if (deviceInformation == null)
            {
                int[] fileSectionIds = new int[configurationFile.SectionIds.Count];
                configurationFile.SectionIds.CopyTo(fileSectionIds, 0);
                deviceInformation = new DeviceInformationClass(DeviceKindEnum.UnknownHpgConfigurableDevice, (uint)configurationFile.MaterialNumber, "",
                    new AdditionalInformationClass(HpgConfigurableDeviceFamilyEnum.Unknown, (ushort)configurationFile.GroupId, fileSectionIds));
            }

            // Returns before anything is assigned, so a rejected file changes nothing. Example: a
            // connected device with group 2 rejects a file with group 3 even if the material
            // number matches.
            if (isConnectedFromDranerel && DeviceInformation != null &&
                (deviceInformation.MaterialNumber != DeviceInformation.MaterialNumber || configurationFile.GroupId != GroupId))
            {
                return new ResultClass(string.Format(Texts.FileErrorInvalidDeviceInformation, DeviceInformation.TypeKey, DeviceInformation.MaterialNumber,
                    deviceInformation.TypeKey, deviceInformation.MaterialNumber));
            }

            DeviceInformation = deviceInformation;
            // The ids are taken from the file, not from the looked-up device information.
            sectionIds.Clear();
            sectionIds.AddRange(configurationFile.SectionIds);
            sectionDataList.Clear();
            sectionDataList.AddRange(configurationFile.SectionDataList);
            // Texts from an earlier file are cleared even when this file has none.
            HpgParasetTexts.Clear();
            if (configurationFile.HpgParasetTexts != null)
            {
                HpgParasetTexts.ReadFromBuffer(new BufferReaderClass(new System.IO.MemoryStream(configurationFile.HpgParasetTexts)));
            }
            UpdateInternalData();
            return true;
        }

        /// <summary>
        /// Only the raw data is cleared; the section ids stay.
        /// </summary>
        public void ClearSectionDataList()
        {
            sectionDataList.Clear();
        }

        /// <summary>
        /// Adds the rest of the buffer as the data of the next section.
        /// </summary>
        public void AddSectionDataFromBuffer(BufferReaderClass reader)
        {
            // The order of calls decides the index, so section i pairs with SectionIds[i].
            sectionDataList.Add(reader.ReadData(reader.UnreadBytes));
        }

        /// <summary>
        /// Sets the section objects from the raw section data.
        /// </summary>
        public void UpdateInternalData()
        {
            // At most as many entries as there are sections are used. Extra entries are ignored,
            // and sections without an entry keep their earlier values.
            if (DeviceKind == DeviceKindEnum.Eds81xDevice)
            {
                for (int i = 0; i < Eds81xParameterClass.SwitchPointCount && i < sectionDataList.Count; i++)
                {
                    Eds810LParameters.SwitchPointSections[i].Initialize(sectionDataList[i]);
                }
            }
            else if (DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
            {
                IList<HpgConfigurableDeviceSectionClass> sections = GetSections();
                for (int i = 0; i < sections.Count && i < sectionDataList.Count; i++)
                {
                    // Entry i goes to sections[i], so the raw data must follow the order of
                    // GetSections, which the remarks on the class describe.
                    sections[i].SetSectionData(sectionDataList[i]);
                }
            }
        }

        /// <summary>
        /// Sets the raw section data from the section objects.
        /// </summary>
        public void UpdateSectionDataList()
        {
            if (DeviceKind == DeviceKindEnum.Eds81xDevice)
            {
                // The list is cleared only inside a known kind, so other kinds keep their raw
                // data.
                sectionDataList.Clear();
                foreach (Sections.Eds81x.SwitchPointSectionClass section in Eds810LParameters.SwitchPointSections)
                {
                    // The bytes are cloned, so later edits to a section object do not change the
                    // stored data.
                    sectionDataList.Add((byte[])section.GetSectionData().Clone());
                }
            }
            else if (DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
            {
                sectionDataList.Clear();
                foreach (HpgConfigurableDeviceSectionClass section in GetSections())
                {
                    sectionDataList.Add((byte[])section.GetSectionData().Clone());
                }
            }
        }

        /// <summary>
        /// Builds the parameter set texts of a known device from its section objects, in the layout the HPG menu gives them.
        /// </summary>
        public void CreateHpgParasetTexts()
        {
            // Builds an "SP" marker, then name and value pairs for each switch point, then an "EF"
            // marker. MeasurementInfoList must not be empty. Each switch point adds 10 entries, so
            // one measurement gives 1 + 20 + 1 = 22 entries and two measurements give 42.
            HpgParasetTexts.Clear();
            HpgParasetTexts.HpgParasetTextList.Add("SP");
            IList<MeasurementInfoClass> measurementInfos = DeviceInformation.MeasurementInfoList;
            AddSwitchPointTexts("1", PrimarySwitchPointData1, measurementInfos[0]);
            AddSwitchPointTexts("2", PrimarySwitchPointData2, measurementInfos[0]);
            if (measurementInfos.Count > 1)
            {
                AddSwitchPointTexts("3", SecondarySwitchPointData1, measurementInfos[1]);
                AddSwitchPointTexts("4", SecondarySwitchPointData2, measurementInfos[1]);
            }
            HpgParasetTexts.HpgParasetTextList.Add("EF");
        }

        /// <summary>
        /// The HTML body of an EDS 81x configuration file.
        /// </summary>
        public string GetBodytext()
        {
            StringBuilder result = new StringBuilder();
            AppendHeader(result);
            // Every switch point is formatted with the first measurement.
            for (int i = 0; i < Eds81xParameterClass.SwitchPointCount; i++)
            {
                result.Append(Eds810LParameters.SwitchPointSections[i].WriteHtmlText(string.Format(Texts.EcdSwitchPointCaption, i + 1), DeviceInformation.MeasurementInfoList[0]));
            }
            return result.ToString();
        }

        /// <summary>
        /// The HTML body of an HPG configuration file: the menu entries of the parameter set texts with their values.
        /// </summary>
        public string GetBodytextFromHpgParasetTexts()
        {
            // Reads the flat list built by CreateHpgParasetTexts. Each "SP" or "EF" marker opens a
            // new table and closes the previous one, and any other entry is read as a name
            // followed by its value. Example: ["SP", "SP1", "5.0", "EF"] gives a standard-menu
            // table with one row and an empty extended-menu table.
            StringBuilder result = new StringBuilder();
            AppendHeader(result);
            List<string> texts = HpgParasetTexts.HpgParasetTextList;
            bool tableOpen = false;
            for (int i = 0; i < texts.Count; i++)
            {
                if (texts[i] == "SP" || texts[i] == "EF")
                {
                    if (tableOpen)
                    {
                        result.AppendLine("</table>");
                    }
                    result.AppendLine("<h3>" + (texts[i] == "SP" ? Texts.HmdStdMenu : Texts.HmdExtMenu) + "</h3>");
                    result.AppendLine("<table border=\"0\">");
                    tableOpen = true;
                }
                else if (tableOpen && i + 1 < texts.Count)
                {
                    result.AppendLine("<tr><td width=\"250\">" + SevenSegmentTextConverterClass.ConvertText(texts[i]) + "</td><td>" + texts[i + 1] + "</td></tr>");
                    // Skips the value, so values are never read as names or markers.
                    i++;
                }
            }
            if (tableOpen)
            {
                result.AppendLine("</table>");
            }
            return result.ToString();
        }

        private void SetDeviceInformation(DeviceInformationClass deviceInformation)
        {
            DeviceInformation = deviceInformation;
            sectionIds.Clear();
            // Ids come from the extended information when it has them. An EDS 81x device without
            // them gets one zero id per switch point, so the ids still line up with its sections.
            // Any other case leaves the list empty.
            if (deviceInformation != null && deviceInformation.ExtendedDeviceInformation != null && deviceInformation.ExtendedDeviceInformation.SectionIds != null)
            {
                sectionIds.AddRange(deviceInformation.ExtendedDeviceInformation.SectionIds);
            }
            else if (deviceInformation != null && deviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
            {
                sectionIds.AddRange(new int[Eds81xParameterClass.SwitchPointCount]);
            }
        }

        /// <summary>
        /// Needs ExtendedDeviceInformation to be set. Example: an ENS3000 with one measurement
        /// gives switch point 1, switch point 2, the Eds3000 miscellaneous section and the bar
        /// data, which is 4 sections.
        /// </summary>
        private IList<HpgConfigurableDeviceSectionClass> GetSections()
        {
            List<HpgConfigurableDeviceSectionClass> sections = new List<HpgConfigurableDeviceSectionClass>();
            sections.Add(PrimarySwitchPointData1);
            sections.Add(PrimarySwitchPointData2);
            if (DeviceInformation.MeasurementInfoList.Count > 1)
            {
                sections.Add(SecondarySwitchPointData1);
                sections.Add(SecondarySwitchPointData2);
            }
            HpgConfigurableDeviceFamilyEnum family = DeviceInformation.ExtendedDeviceInformation.DeviceFamily;
            // EDS824 uses its own miscellaneous section. Every other family, ENS3000 included,
            // uses the Eds3000 one.
            if (family == HpgConfigurableDeviceFamilyEnum.EDS824)
            {
                sections.Add(Eds824MiscellaneousData);
            }
            else
            {
                sections.Add(Eds3000MiscellaneousData);
            }
            if (family == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                sections.Add(BarData);
            }
            return sections;
        }

        private void AddSwitchPointTexts(string number, SwitchPointSectionClass switchPoint, MeasurementInfoClass measurementInfo)
        {
            List<string> texts = HpgParasetTexts.HpgParasetTextList;
            texts.Add("SP" + number);
            texts.Add(measurementInfo.Format(switchPoint.UpperThreshold, 0));
            texts.Add("rP" + number);
            texts.Add(measurementInfo.Format(switchPoint.LowerThreshold, 0));
            texts.Add("dS" + number);
            texts.Add(FormatExtensions.Format(ConvertExtensions.ToDouble(switchPoint.OnDelay, 3)));
            texts.Add("dr" + number);
            texts.Add(FormatExtensions.Format(ConvertExtensions.ToDouble(switchPoint.OffDelay, 3)));
            texts.Add("ou" + number);
            texts.Add((switchPoint.Mode == 0 ? "H" : "F") + (switchPoint.Direction == 0 ? "no" : "nc"));
        }

        private void AppendHeader(StringBuilder result)
        {
            result.AppendLine("<h1>" + Texts.HtmlCaption + "</h1>");
            result.AppendLine("<table>");
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlDeviceId + "</td><td>" + DeviceInformation.TypeKey + "</td></tr>");
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlMaterialNumber + "</td><td>" + DeviceInformation.MaterialNumber + "</td></tr>");
            // The current local time at generation, so two bodies built for the same device differ
            // in this row.
            result.AppendLine("<tr><td width=\"250\">" + Texts.HtmlDateTime + "</td><td>" + DateTime.Now + "</td></tr>");
            result.AppendLine("</table>");
        }
    }
}
