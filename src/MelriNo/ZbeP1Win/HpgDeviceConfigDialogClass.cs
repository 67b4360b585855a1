/*
 * Builds and runs a modal dialog that edits switch points, output modes, delays, units and an
 * offset on a configurable device object. It then either saves them as an HTML configuration file
 * or schedules a job that sends them to a connected device. The constructor builds one page whose
 * first combo box switches between a set-point panel and an extended panel that depends on the
 * device family. Per-output caches carry threshold values between the two panels. Switching menus
 * or units validates and caches the visible values first. Save and Transmit validate every group,
 * write the controls back with UpdateData, and only then save or send.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Dranerel;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Dranerel.Jobs;
using MelriNo.ZbeP1Win.Jobs;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The base class supplies BaseDialog, the device, job scheduling and the transmission
    /// callbacks overridden near the end. The ConfigurableDeviceClass passed in is kept by
    /// reference and edited in place. Values written by a Save or Transmit therefore stay in that
    /// object even if the dialog is later cancelled.
    /// </summary>
    public class HpgDeviceConfigDialogClass : DeviceDialogClass
    {
        /// <summary>
        /// Working copy of one switch point's thresholds in the device's raw integer form, plus an
        /// offset that is added only for display. RefreshSpDataFromCache shows raw + Offset, and
        /// CacheSpData subtracts Offset again, so the pair round-trips. For example, LowerValue 120
        /// with Offset 30 is shown as the formatted value of 150.
        /// </summary>
        struct SpCacheStruct
        {
            /// <summary>
            /// Raw lower threshold, in the same form as the device object's LowerThreshold.
            /// </summary>
            public int LowerValue;
            /// <summary>
            /// Raw upper threshold, in the same form as the device object's UpperThreshold.
            /// </summary>
            public int UpperValue;
            /// <summary>
            /// Zero except for ENS3000, where it holds the normalized level offset. InitCache and
            /// CacheBarData always give both primary caches the same value; the secondary caches
            /// keep zero.
            /// </summary>
            public int Offset;
        }

        #region Fields

        /// <summary>
        /// Names used to reach page controls. ValidateSp and ValidateSpDelays rebuild some of them
        /// with String.Format from a Primary/Secondary prefix and an output number. Names such as
        /// PrimaryUpper1TextBox or SecondaryDr2TextBox must therefore keep exactly that pattern, or
        /// validation will address controls that do not exist.
        /// </summary>
        private const string menuSelectComboListBoxName = "MenuSelectComboListBox";

        /// <summary>
        /// Mode and delay panels come in primary/secondary pairs. The visibility code shows only
        /// the member of each pair that matches the current output mapping.
        /// </summary>
        private const string primaryMode1PanelName = "PrimaryMode1Panel";
        private const string primaryMode1CaptionLabelName = "PrimaryMode1CaptionLabel";
        private const string primaryMode1ComboListBoxName = "PrimaryMode1ComboListBox";
        private const string primaryMode2PanelName = "PrimaryMode2Panel";
        private const string primaryMode2CaptionLabelName = "PrimaryMode2CaptionLabel";
        private const string primaryMode2ComboListBoxName = "PrimaryMode2ComboListBox";
        private const string mappingOutput1CaptionLabelName = "MappingOutput1CaptionLabel";
        private const string mappingOutput1ComboListBoxName = "MappingOutput1ComboListBox";
        private const string mappingOutput2CaptionLabelName = "MappingOutput2CaptionLabel";
        private const string mappingOutput2ComboListBoxName = "MappingOutput2ComboListBox";
        private const string primarySwitchingDelay1PanelName = "PrimarySwitchingDelay1Panel";
        private const string primaryDs1CaptionLabelName = "PrimaryDs1CaptionLabel";
        private const string primaryDs1TextBoxName = "PrimaryDs1TextBox";
        private const string primaryDr1CaptionLabelName = "PrimaryDr1CaptionLabel";
        private const string primaryDr1TextBoxName = "PrimaryDr1TextBox";
        private const string primarySwitchingDelay2PanelName = "PrimarySwitchingDelay2Panel";
        private const string primaryDs2CaptionLabelName = "PrimaryDs2CaptionLabel";
        private const string primaryDs2TextBoxName = "PrimaryDs2TextBox";
        private const string primaryDr2CaptionLabelName = "PrimaryDr2CaptionLabel";
        private const string primaryDr2TextBoxName = "PrimaryDr2TextBox";
        private const string secondaryMode1PanelName = "SecondaryMode1Panel";
        private const string secondaryMode1CaptionLabelName = "SecondaryMode1CaptionLabel";
        private const string secondaryMode1ComboListBoxName = "SecondaryMode1ComboListBox";
        private const string secondaryMode2PanelName = "SecondaryMode2Panel";
        private const string secondaryMode2CaptionLabelName = "SecondaryMode2CaptionLabel";
        private const string secondaryMode2ComboListBoxName = "SecondaryMode2ComboListBox";
        private const string secondarySwitchingDelay1PanelName = "SecondarySwitchingDelay1Panel";
        private const string secondaryDs1CaptionLabelName = "SecondaryDs1CaptionLabel";
        private const string secondaryDs1TextBoxName = "SecondaryDs1TextBox";
        private const string secondaryDr1CaptionLabelName = "SecondaryDr1CaptionLabel";
        private const string secondaryDr1TextBoxName = "SecondaryDr1TextBox";
        private const string secondarySwitchingDelay2PanelName = "SecondarySwitchingDelay2Panel";
        private const string secondaryDs2CaptionLabelName = "SecondaryDs2CaptionLabel";
        private const string secondaryDs2TextBoxName = "SecondaryDs2TextBox";
        private const string secondaryDr2CaptionLabelName = "SecondaryDr2CaptionLabel";
        private const string secondaryDr2TextBoxName = "SecondaryDr2TextBox";
        private const string programLockCaptionLabelName = "ProgramLockCaptionLabel";
        private const string programLockComboListBoxName = "ProgramLockComboListBox";
        private const string offsetCaptionLabelName = "OffsetCaptionLabel";
        private const string offsetTextBoxName = "OffsetTextBox";
        private const string mediumCaptionLabelName = "MediumCaptionLabel";
        private const string mediumListBoxName = "MediumListBox";

        /// <summary>
        /// Controls of the set-point panel, whose outer panel is shown while the menu combo is at
        /// index 0.
        /// </summary>
        private const string spSettingsPanelName = "SpSettingsPanel";
        private const string primaryOutput1PanelName = "PrimaryOutput1Panel";
        private const string primaryUpper1CaptionLabelName = "PrimaryUpper1CaptionLabel";
        private const string primaryUpper1TextBoxName = "PrimaryUpper1TextBox";
        private const string primaryLower1CaptionLabelName = "PrimaryLower1CaptionLabel";
        private const string primaryLower1TextBoxName = "PrimaryLower1TextBox";
        private const string primaryOutput2PanelName = "PrimaryOutput2Panel";
        private const string primaryUpper2CaptionLabelName = "PrimaryUpper2CaptionLabel";
        private const string primaryUpper2TextBoxName = "PrimaryUpper2TextBox";
        private const string primaryLower2CaptionLabelName = "PrimaryLower2CaptionLabel";
        private const string primaryLower2TextBoxName = "PrimaryLower2TextBox";
        private const string secondaryOutput1PanelName = "SecondaryOutput1Panel";
        private const string secondaryUpper1CaptionLabelName = "SecondaryUpper1CaptionLabel";
        private const string secondaryUpper1TextBoxName = "SecondaryUpper1TextBox";
        private const string secondaryLower1CaptionLabelName = "SecondaryLower1CaptionLabel";
        private const string secondaryLower1TextBoxName = "SecondaryLower1TextBox";
        private const string secondaryOutput2PanelName = "SecondaryOutput2Panel";
        private const string secondaryUpper2CaptionLabelName = "SecondaryUpper2CaptionLabel";
        private const string secondaryUpper2TextBoxName = "SecondaryUpper2TextBox";
        private const string secondaryLower2CaptionLabelName = "SecondaryLower2CaptionLabel";
        private const string secondaryLower2TextBoxName = "SecondaryLower2TextBox";

        /// <summary>
        /// Controls of the extended panel, shown while the menu combo is at index 1. Which of them
        /// exist depends on the device family.
        /// </summary>
        private const string extMenuPanelName = "ExtMenuPanel";
        private const string defaultExtPanelName = "DefaultExtPanel";
        private const string displayMappingCaptionLabelName = "DisplayMappingCaptionLabel";
        private const string displayMappingComboListBoxName = "DisplayMappingComboListBox";
        private const string primaryUnitCaptionLabelName = "PrimaryUnitCaptionLabel";
        private const string primaryUnitComboListBoxName = "PrimaryUnitComboListBox";
        private const string secondaryUnitCaptionLabelName = "SecondaryUnitCaptionLabel";
        private const string secondaryUnitComboListBoxName = "SecondaryUnitComboListBox";

        /// <summary>
        /// The single page built by CreatePage. Every handler, refresh and validation method reads
        /// and writes controls through it by name.
        /// </summary>
        private PageClass page;

        /// <summary>
        /// Menu index whose data is currently on screen. It starts at -1, so the first menu change
        /// neither validates nor caches anything, because no panel has been filled by the user yet.
        /// </summary>
        private int lastMenuIndex = -1;

        /// <summary>
        /// Caches for the set-point panel. Values move between them and the text boxes through
        /// CacheSpData and RefreshSpDataFromCache, so edits survive unit changes and menu switches.
        /// </summary>
        private SpCacheStruct PrimarySp1Cache;
        private SpCacheStruct PrimarySp2Cache;
        private SpCacheStruct SecondarySp1Cache;
        private SpCacheStruct SecondarySp2Cache;

        /// <summary>
        /// Extended information whose DeviceFamily selects the layout: the EDS824 layout, the
        /// 3000-family layout, or, for the default enum value, no extended panel at all.
        /// </summary>
        private AdditionalInformationClass hpgDeviceInfo;

        private ConfigurableDeviceClass configurableDevice;
        /// <summary>
        /// Index into the measurement ranges of measurement 0 (secondaryUnitIndex uses measurement
        /// 1). It picks the unit used by Format, Normalize, Customize and the range limits, so
        /// cached raw values do not depend on the displayed unit.
        /// </summary>
        private int primaryUnitIndex;
        private int secondaryUnitIndex;
        /// <summary>
        /// 0 assigns output 1 (or 2) to measurement 0, and 1 assigns it to measurement 1. These
        /// values match the item order of the mapping combo boxes and drive every primary/secondary
        /// panel choice.
        /// </summary>
        private int mappingOut1;
        private int mappingOut2;

        /// <summary>
        /// Last file chosen for Save. ShowModal loads it from the application settings and writes
        /// it back there.
        /// </summary>
        private PathClass savePath;
        #endregion

        #region Contructors
        /// <summary>
        /// Order matters here. configurableDevice and hpgDeviceInfo must be set before CreatePage,
        /// which branches on the family and on the measurement count. The page must exist before
        /// the refresh methods fill its controls.
        /// </summary>
        public HpgDeviceConfigDialogClass(DeviceClass device, ConfigurableDeviceClass configurableDevice)
             : base("HpgDeviceConfigDialog", device, true)
        {
            this.suppressTransmissionErrors = true;
            this.configurableDevice = configurableDevice;

            this.hpgDeviceInfo = configurableDevice.DeviceInformation.ExtendedDeviceInformation;

            //Header zusetzen
            this.BaseDialog.Header.Caption = Texts.CdHeaderCaption + " " + configurableDevice.MaterialNumber;
            // Footer buttons are added in the order Transmit, Save, Cancel; only the first two
            // have branches in FooterButtonClick.
            this.BaseDialog.Header.Icon = Icons.Settings_32;

            // CreatePage also stores the page in the page field, which every later call depends
            // on.
            this.BaseDialog.PageBox.Add(CreatePage());
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);

            // Init calls InitCache again after loading the indices, so the caches come from the
            // device object in either case.
            InitCache();
            // Init sets primaryUnitIndex before RefreshEds3kExtData formats the offset and before
            // RefreshSpDataFromCache formats the thresholds.
            Init();
            // Fills the extended controls of the family that CreatePage built. For the default
            // family no extended controls exist and nothing is filled.
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS824)
            {
                RefreshEds824ExtData();
            }
            else if (hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                RefreshEds3kExtData();
            }
            // Shows the cached thresholds in the units chosen by Init, with the ENS3000 offset
            // added to primary values.
            RefreshSpDataFromCache();
            // Moves the menu to the set-point page. Because lastMenuIndex is still -1, the menu
            // handler skips validation and caching when it runs for this change.
            page.SetSelectedIndex(menuSelectComboListBoxName, 0);

            // Transmit is enabled only when a device was passed and its connection's port is open.
            // Save and Cancel do not depend on a connection.
            bool isOpen = false;

            if (device != null)
            {
                isOpen = device.Connection.Port.IsOpen;
            }
            BaseDialog.Footer.SetEnabled(FooterButtonEnum.Transmit, isOpen);

            // Every footer click goes through FooterButtonClick; Cancel has no branch there.
            this.BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
        }

        /// <summary>
        /// Loads the unit indices and output mappings from the family's miscellaneous data. For the
        /// three 3000 families both come from Eds3000MiscellaneousData. For any other family,
        /// EDS824 and the default one included, the units stay at 0 and the mappings come from
        /// Eds824MiscellaneousData.
        /// </summary>
        private void Init()
        {
            this.primaryUnitIndex = 0;
            this.secondaryUnitIndex = 0;

            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS3000 ||
                hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000 ||
                hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ETS3000)
            {
                this.primaryUnitIndex = configurableDevice.Eds3000MiscellaneousData.PrimaryRange;
                this.secondaryUnitIndex = configurableDevice.Eds3000MiscellaneousData.SecondaryRange;
                this.mappingOut1 = configurableDevice.Eds3000MiscellaneousData.MappingOutput1;
                this.mappingOut2 = configurableDevice.Eds3000MiscellaneousData.MappingOutput2;
                
            }
            else
            {
                this.mappingOut1 = configurableDevice.Eds824MiscellaneousData.MappingOutput1;
                this.mappingOut2 = configurableDevice.Eds824MiscellaneousData.MappingOutput2;
                
            }
            InitCache();
        }

        #endregion

        #region FooterListener
        /// <summary>
        /// Save and Transmit follow the same pattern. Validate every group, stop and show the
        /// collected errors if any, otherwise copy the controls into the device object with
        /// UpdateData. Validation must come first, because UpdateData parses the text boxes without
        /// checking them.
        /// </summary>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Save)
            {

                ValidateData();

                // HasError covers the whole page box, so an error in any group blocks the save.
                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();

                    // The prompt starts at the last saved path and offers .html files.
                    MelriNo.Io.PathClass selectedPath =
                        MelriNo.Forms.StandardWindows.PromptForSave(savePath, ".html", Texts.ConfigFileFilter);

                    // An empty path leaves savePath unchanged and writes nothing.
                    if (!PathClass.IsNullOrEmpty(selectedPath))
                    {
                        savePath = selectedPath;
                        // Parameter-set texts are rebuilt after UpdateData has stored the new
                        // values and before the file is written.
                        configurableDevice.CreateHpgParasetTexts();
                        HtmlConfigurationFileClass file = new HtmlConfigurationFileClass();
                        ResultClass result = file.SaveToFile(savePath, "", this.configurableDevice);
                        // ResultClass is used as a bool here; only a failed save produces a
                        // message.
                        if (!result)
                        {
                            MelriNo.Forms.StandardWindows.ShowResultMessage(result);
                        }
                    }
                }
                else
                {
                    // Shows the messages that the validators attached to the offending controls.
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
            else if (e.Button == FooterButtonEnum.Transmit)
            {

                ValidateData();

                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();

                    // Devices of the Hpg3000 class receive the whole parameter set, built from
                    // freshly created texts. Any other device class receives the section ids and
                    // the section data list that UpdateData has just refreshed.
                    if (device.ClassNumber == (int)DeviceClassEnum.Hpg3000)
                    {
                        configurableDevice.CreateHpgParasetTexts();
                        Schedule(new TransmitHpgParasetJobClass(device, configurableDevice), ProgressSequenceEnum.Dialog);
                    }
                    else
                    {
                        Schedule(new TransmitExtendedSectionDataJobClass(device, configurableDevice.SectionIds, configurableDevice.SectionDataList), ProgressSequenceEnum.Dialog);
                    }
                }
                else
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
        }
        #endregion

        #region Page
        private PageClass CreatePage()
        {
            // The page object is created here and kept in the field before any control is
            // inserted.
            page = new PageClass("", "", 1);

            // Auswahl inzustags- oder -erweiterungseinstellungen
            page.InsertComboListBox(menuSelectComboListBoxName, -1, 10,
                new string[] { Texts.HmdStdMenu, Texts.HmdExtMenu });
            // Attached right after the menu combo is inserted, the same way every handler in this
            // class follows its combo.
            page.AddIndexChangedEvent(new PageEventHandler(MenuSelectComboListBoxChanged));
            page.Stretch();

            // The set-point panel is built before the extended panel, and both live inside the
            // same page.
            CreateSpSettingsPanel(page);
            // When DeviceFamily has its default value, no extended panel is built. The mode,
            // delay, unit and mapping controls then do not exist.
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS824)
            {                
                CreateEds824ExtendedSettingsPanel(page);
            }
            else if (hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                CreateEds3kExtendedSettingsPanel(page);
            }
            return page;
        }

        /// <summary>
        /// Extended panel for the EDS824 family. It holds optional output-mapping combos, then the
        /// mode panels and the delay panels, all nested inside extMenuPanelName so the menu can
        /// show or hide them together.
        /// </summary>
        private void CreateEds824ExtendedSettingsPanel(PageClass page)
        {
            page.BeginSubpanel(extMenuPanelName, 1, 1);
            page.BeginSubpanel(defaultExtPanelName, 1, 2);

            // Mapping is offered only with a second measurement. Otherwise mappingOut1 and
            // mappingOut2 keep the values from Init.
            if (this.HasSecondaryMeasurement())
            {
                page.InsertCaptionLabel(mappingOutput1CaptionLabelName,
                                        SevenSegmentTextConverterClass.ConvertText("Src1"), 20);
                // Caption labels join the shared CaptionLabels width group, as every caption in
                // this class does.
                page.SetWidthGroup("CaptionLabels");
                // The casts assume the measurement entries are
                // HpgConfigurableDeviceMeasurementInfoClass instances.
                HpgConfigurableDeviceMeasurementInfoClass primaryConfigurableDeviceMeasurementInfo =
                        (HpgConfigurableDeviceMeasurementInfoClass)
                            (configurableDevice.DeviceInformation.MeasurementInfoList[0]);
                HpgConfigurableDeviceMeasurementInfoClass secondaryConfigurableDeviceMeasurementInfo =
                        (HpgConfigurableDeviceMeasurementInfoClass)
                            (configurableDevice.DeviceInformation.MeasurementInfoList[1]);
                // The items are the two measurement texts in list order, so the selected index
                // equals the measurement index stored in mappingOut1.
                page.InsertComboListBox(mappingOutput1ComboListBoxName, 0, 20,
                   new String[] { primaryConfigurableDeviceMeasurementInfo.Text, secondaryConfigurableDeviceMeasurementInfo.Text });
                // Both mapping combos share one handler, which rereads both selections and
                // recomputes all mode and delay panel visibility.
                page.AddIndexChangedEvent(new PageEventHandler(this.MappingOutputComboListBoxChanged));
                page.Stretch();

                page.InsertCaptionLabel(mappingOutput2CaptionLabelName,
                                        SevenSegmentTextConverterClass.ConvertText("Src2"));
                page.InsertComboListBox(mappingOutput2ComboListBoxName, 0, 20,
                    new String[] { primaryConfigurableDeviceMeasurementInfo.Text, secondaryConfigurableDeviceMeasurementInfo.Text });
                page.AddIndexChangedEvent(new PageEventHandler(this.MappingOutputComboListBoxChanged));
                page.Stretch();
            }
            // Closes the default subpanel; the mode and delay panels are added beside it inside
            // the outer extended panel.
            page.EndSubPanel();

            CreateModePanels(page);

            CreateSwitchingDelayPanels(page);

            page.EndSubPanel();
        }

        /// <summary>
        /// Extended panel for the 3000 families. Besides the EDS824 content it has a unit combo per
        /// measurement, a program-lock combo and, for ENS3000 only, an offset text box and a medium
        /// combo. ENS3000 with two measurements also gets a display-mapping combo.
        /// </summary>
        private void CreateEds3kExtendedSettingsPanel(PageClass page)
        {
            page.BeginSubpanel(extMenuPanelName, 1, 1);

            page.BeginSubpanel(defaultExtPanelName, 1, 2);

            // Display mapping exists only for ENS3000 with two measurements. RefreshEds3kExtData
            // and UpdateData test the same condition before touching it.
            if (this.HasSecondaryMeasurement() && hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                page.InsertCaptionLabel(displayMappingCaptionLabelName,
                                SevenSegmentTextConverterClass.ConvertText("SELd"), 20);
                page.SetWidthGroup("CaptionLabels");
                List<string> items = new List<string>();
                items.Add(((HpgConfigurableDeviceMeasurementInfoClass)configurableDevice.DeviceInformation.MeasurementInfoList[0]).Text);
                items.Add(((HpgConfigurableDeviceMeasurementInfoClass)configurableDevice.DeviceInformation.MeasurementInfoList[1]).Text);

                // The selected index is stored unchanged as
                // Eds3000MiscellaneousData.DisplayMapping.
                page.InsertComboListBox(displayMappingComboListBoxName,
                                           0, 20, items);
                page.Stretch();

            }

            // Einheiten Mapping
            List<string> unitItems = new List<string>();
            // Adds one item per measurement range of measurement 0, in range order. The selected
            // index can then be used directly as a unit index for Format, Normalize and
            // GetMeasurementRange.
            for (int i = 0; i < configurableDevice.DeviceInformation.MeasurementInfoList[0].MeasurementRangeCount;
                 i++)
            {
                unitItems.Add(configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(i).Unit);
            }

            HpgConfigurableDeviceMeasurementInfoClass primaryConfigurableDeviceMeasurementInfo =
                    (HpgConfigurableDeviceMeasurementInfoClass)
                        (configurableDevice.DeviceInformation.MeasurementInfoList[0]);

            // The caption text is "uni." followed by the measurement's code, passed through the
            // seven-segment converter.
            page.InsertCaptionLabel(primaryUnitCaptionLabelName,
                                       SevenSegmentTextConverterClass.ConvertText("uni." +primaryConfigurableDeviceMeasurementInfo.Code), 
                                       20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertComboListBox(primaryUnitComboListBoxName,
                                       -1, 20, unitItems);
            // A unit change revalidates the offset and re-expresses the offset and set points; see
            // PrimaryUnitComboListBoxIndexChanged.
            page.AddIndexChangedEvent(new PageEventHandler(PrimaryUnitComboListBoxIndexChanged));
            page.Stretch();
            // The secondary unit combo exists only with a second measurement and is built from
            // measurement 1's ranges in the same way.
            if (HasSecondaryMeasurement())
            {
                unitItems = new List<string>();
                for (int i = 0; i < configurableDevice.DeviceInformation.MeasurementInfoList[1].MeasurementRangeCount;
                     i++)
                {
                    unitItems.Add(
                        configurableDevice.DeviceInformation.MeasurementInfoList[1].GetMeasurementRange(i).Unit);
                }

                HpgConfigurableDeviceMeasurementInfoClass secondaryConfigurableDeviceMeasurementInfo =
                        (HpgConfigurableDeviceMeasurementInfoClass)
                            (configurableDevice.DeviceInformation.MeasurementInfoList[1]);

                page.InsertCaptionLabel(secondaryUnitCaptionLabelName,
                                           SevenSegmentTextConverterClass.ConvertText("uni." + secondaryConfigurableDeviceMeasurementInfo.Code),
                                           20);
                page.SetWidthGroup("CaptionLabels");
                page.InsertComboListBox(secondaryUnitComboListBoxName,
                                           -1, 20, unitItems);
                page.AddIndexChangedEvent(new PageEventHandler(this.SecondaryUnitComboListBoxIndexChanged));
                page.Stretch();
            }

            // The mapping combos are built as in the EDS824 panel. The primary measurement info
            // fetched above for the unit caption supplies the first item.
            if (HasSecondaryMeasurement())
            {
                page.InsertCaptionLabel(mappingOutput1CaptionLabelName,
                                       SevenSegmentTextConverterClass.ConvertText("Src1"),
                                       20);
                page.SetWidthGroup("CaptionLabels");
                HpgConfigurableDeviceMeasurementInfoClass secondaryConfigurableDeviceMeasurementInfo =
                        (HpgConfigurableDeviceMeasurementInfoClass)
                            (configurableDevice.DeviceInformation.MeasurementInfoList[1]);
                page.InsertComboListBox(mappingOutput1ComboListBoxName, 0, 20,
                   new String[] { primaryConfigurableDeviceMeasurementInfo.Text, secondaryConfigurableDeviceMeasurementInfo.Text });
                page.AddIndexChangedEvent(new PageEventHandler(this.MappingOutputComboListBoxChanged));
                page.Stretch();

                page.InsertCaptionLabel(mappingOutput2CaptionLabelName,
                                      SevenSegmentTextConverterClass.ConvertText("Src2"));
                page.InsertComboListBox(mappingOutput2ComboListBoxName, 0, 20,
                   new String[] { primaryConfigurableDeviceMeasurementInfo.Text, secondaryConfigurableDeviceMeasurementInfo.Text });
                page.AddIndexChangedEvent(new PageEventHandler(this.MappingOutputComboListBoxChanged));
                page.Stretch();
            }

            page.EndSubPanel();

            // The mode panels come between the default subpanel and the program-lock subpanel,
            // unlike the EDS824 layout where the delay panels follow directly.
            CreateModePanels(page);

            // This subpanel has no name, so it cannot be shown or hidden by name; it is visible
            // whenever the extended panel is.
            page.BeginSubpanel("", 1, 2);

            //program lock
            page.InsertCaptionLabel(programLockCaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("PrG"));
            page.SetWidthGroup("CaptionLabels");
            // The selected index is stored unchanged as Eds3000MiscellaneousData.ProgramLock.
            page.InsertComboListBox(programLockComboListBoxName,
                                    -1, 20,
                               new String[] {
                                                SevenSegmentTextConverterClass.ConvertText("FrEE"),
                                                SevenSegmentTextConverterClass.ConvertText("Loc")});
            page.Stretch();

            //offset
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                // Offset and medium exist only for ENS3000. Every method that reads or writes
                // offsetTextBoxName or mediumListBoxName checks the same family first.
                page.InsertCaptionLabel(offsetCaptionLabelName,
                                        SevenSegmentTextConverterClass.ConvertText("Ofs"));
                page.SetWidthGroup("CaptionLabels");
                // The offset text is in the selected primary unit. CacheBarData and UpdateData
                // normalize it to the raw integer form.
                page.InsertTextBox(offsetTextBoxName, "", 20, false);
                page.Stretch();

                page.InsertCaptionLabel(mediumCaptionLabelName,
                                        SevenSegmentTextConverterClass.ConvertText("Med"));
                page.SetWidthGroup("CaptionLabels");
                // The selected index is stored as BarData.Medium.
                page.InsertComboListBox(mediumListBoxName,
                                        -1, 20,
                                   new String[] {
                                                SevenSegmentTextConverterClass.ConvertText("a"),
                                                SevenSegmentTextConverterClass.ConvertText("o")});
                page.Stretch();
            }
            page.EndSubPanel();

            CreateSwitchingDelayPanels(page);
            page.EndSubPanel();
        }

        /// <summary>
        /// Switches the primary unit without losing data. The offset is validated and cached while
        /// primaryUnitIndex still names the old unit, because CacheBarData normalizes with that
        /// index. Only then does the index change, and the offset and set points are reformatted
        /// from the cache in the new unit. The set-point cache is current here, since this combo is
        /// only visible after leaving the set-point menu, which runs CacheSpData.
        /// </summary>
        private void PrimaryUnitComboListBoxIndexChanged(PageClass sender, PageEventArgs e)
        {
            int selectedIndex = sender.GetSelectedIndex(e.Name);
            // If the SetSelectedIndex call below raises this event again, this check ends that
            // call at once.
            if (selectedIndex == primaryUnitIndex)
                return; // keine Änderung vorgenommen

            // The offset limits depend on the current unit's range, so the check runs against the
            // old unit.
            ValidateBarData();

            if (!BaseDialog.PageBox.HasError())
            {

                // The order of these four calls matters: cache in the old unit, switch the index,
                // then display in the new one.
                CacheBarData();
                primaryUnitIndex = selectedIndex;
                RefreshBarDataFromCache();
                RefreshSpDataFromCache();
            }
            else
            {
                // With an invalid offset the selection is set back, so the shown values stay in
                // the unit they were typed in.
                sender.SetSelectedIndex(e.Name, primaryUnitIndex);
                BaseDialog.PageBox.ShowErrorMessages();
            }

        }

        /// <summary>
        /// Shows the cached offset in the current primary unit. The value comes from
        /// PrimarySp1Cache, since both primary caches hold the same offset.
        /// </summary>
        private void RefreshBarDataFromCache()
        {
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                page.SetText(offsetTextBoxName,
                    configurableDevice.DeviceInformation.MeasurementInfoList[0].Format(PrimarySp1Cache.Offset, primaryUnitIndex));
            }
        }

        /// <summary>
        /// Secondary values carry no offset, so a unit change only needs reformatting from the
        /// cache. Nothing is validated or cached here; the secondary set points must already be
        /// cached, which leaving the set-point menu ensures.
        /// </summary>
        private void SecondaryUnitComboListBoxIndexChanged(PageClass sender, PageEventArgs e)
        {
            secondaryUnitIndex = sender.GetSelectedIndex(e.Name);
            RefreshSpDataFromCache();

        }

        /// <summary>
        /// Builds the output-1 and output-2 mode combos for each measurement. Items 0 to 3 encode
        /// Mode and Direction as index = Mode * 2 + Direction; see GetMode and GetDirection.
        /// Outside EDS824, output 2 has two more items, 4 and 5, which UpdateData stores as
        /// Out2Mode 1 with Out2AnalogMode 0 or 1.
        /// </summary>
        private void CreateModePanels(PageClass page)
        {
            page.BeginCoveredSubpanel(primaryMode1PanelName, 1, 2);
            page.InsertCaptionLabel(primaryMode1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("ou1"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertComboListBox(primaryMode1ComboListBoxName, 0, 20,
                                   new String[] { 
                                                SevenSegmentTextConverterClass.ConvertText("Hno"),
                                                SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                                SevenSegmentTextConverterClass.ConvertText("Fno"),
                                                SevenSegmentTextConverterClass.ConvertText("Fnc"),
                                               });
            // Both output-1 combos share this handler. It picks the captions to change from
            // mappingOut1, not from the combo that fired.
            page.AddIndexChangedEvent(new PageEventHandler(this.Mode1ComboListBoxChanged));
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondaryMode1PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryMode1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("ou1"),
                                    20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertComboListBox(secondaryMode1ComboListBoxName, 0, 20,
                                   new String[] {
                                                SevenSegmentTextConverterClass.ConvertText("Hno"),
                                                SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                                SevenSegmentTextConverterClass.ConvertText("Fno"),
                                                SevenSegmentTextConverterClass.ConvertText("Fnc"),
                                               });
            page.AddIndexChangedEvent(new PageEventHandler(this.Mode1ComboListBoxChanged));
            page.Stretch();
            page.EndSubPanel();

            page.BeginCoveredSubpanel(primaryMode2PanelName, 1, 2);
            page.InsertCaptionLabel(primaryMode2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("ou2"), 20);
            page.SetWidthGroup("CaptionLabels");
            // On EDS824, output 2 offers only the four switching items.
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS824)
            {
                page.InsertComboListBox(primaryMode2ComboListBoxName, 0, 20,
                               new String[] {
                                            SevenSegmentTextConverterClass.ConvertText("Hno"),
                                            SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                            SevenSegmentTextConverterClass.ConvertText("Fno"),
                                            SevenSegmentTextConverterClass.ConvertText("Fnc")
                                           });
            }
            else if (hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                // Indexes 4 and 5 exist only here. Whenever the selected index is above 3, the
                // output-2 set points and delays are hidden, skipped in validation and not written
                // by UpdateData.
                page.InsertComboListBox(primaryMode2ComboListBoxName, 0, 20,
                               new String[] {
                                            SevenSegmentTextConverterClass.ConvertText("Hno"),
                                            SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                            SevenSegmentTextConverterClass.ConvertText("Fno"),
                                            SevenSegmentTextConverterClass.ConvertText("Fnc"),
                                            SevenSegmentTextConverterClass.ConvertText("i"),
                                            SevenSegmentTextConverterClass.ConvertText("u"),

                                           });
            }
            page.AddIndexChangedEvent(new PageEventHandler(this.Mode2ComboListBoxChanged));
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondaryMode2PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryMode2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("ou2"), 20);
            page.SetWidthGroup("CaptionLabels");
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS824)
            {
                page.InsertComboListBox(secondaryMode2ComboListBoxName, 0, 20,
                               new String[] {
                                            SevenSegmentTextConverterClass.ConvertText("Hno"),
                                            SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                            SevenSegmentTextConverterClass.ConvertText("Fno"),
                                            SevenSegmentTextConverterClass.ConvertText("Fnc")
                                           });
            }
            else if (hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                page.InsertComboListBox(secondaryMode2ComboListBoxName, 0, 20,
                               new String[] {
                                            SevenSegmentTextConverterClass.ConvertText("Hno"),
                                            SevenSegmentTextConverterClass.ConvertText("Hnc"),
                                            SevenSegmentTextConverterClass.ConvertText("Fno"),
                                            SevenSegmentTextConverterClass.ConvertText("Fnc"),
                                            SevenSegmentTextConverterClass.ConvertText("i"),
                                            SevenSegmentTextConverterClass.ConvertText("u"),
                                           });
            }
            page.AddIndexChangedEvent(new PageEventHandler(this.Mode2ComboListBoxChanged));
            page.Stretch();
            page.EndSubPanel();

            // Only the primary variants start visible. MappingOutputComboListBoxChanged switches
            // to the secondary ones when a mapping selects measurement 1.
            page.SetVisibility(primaryMode1PanelName, true);
            page.SetVisibility(primaryMode2PanelName, true);
            page.SetVisibility(secondaryMode1PanelName, false);
            page.SetVisibility(secondaryMode2PanelName, false);
        }



        /// <summary>
        /// Builds a delay pair, the dS and dr boxes, for each output and measurement. It uses the
        /// same primary/secondary pairing and initial visibility as the mode panels.
        /// ValidateSpDelays accepts values from 0 to 9999, or 0 to 99 for a measurement whose code
        /// is P.
        /// </summary>
        private void CreateSwitchingDelayPanels(PageClass page)
        {
            page.BeginCoveredSubpanel(primarySwitchingDelay1PanelName, 1, 2);
            page.InsertCaptionLabel(primaryDs1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dS1"), 20);
            page.SetWidthGroup("CaptionLabels");
            // Filled by RefreshSwitchingDelayData and read back by UpdateData with the same three
            // decimals.
            page.InsertTextBox(primaryDs1TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(primaryDr1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dr1"));
            page.InsertTextBox(primaryDr1TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondarySwitchingDelay1PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryDs1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dS1"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryDs1TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(secondaryDr1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dr1"));
            page.InsertTextBox(secondaryDr1TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();


            page.BeginCoveredSubpanel(primarySwitchingDelay2PanelName, 1, 2);
            page.InsertCaptionLabel(primaryDs2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dS2"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryDs2TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(primaryDr2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dr2"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryDr2TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondarySwitchingDelay2PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryDs2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dS2"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryDs2TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(secondaryDr2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("dr2"));
            page.InsertTextBox(secondaryDr2TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            // Initial state: only the primary delay panels are visible.
            page.SetVisibility(primarySwitchingDelay1PanelName, true);
            page.SetVisibility(primarySwitchingDelay2PanelName, true);
            page.SetVisibility(secondarySwitchingDelay1PanelName, false);
            page.SetVisibility(secondarySwitchingDelay2PanelName, false);
        }


        /// <summary>
        /// Set-point panel with an upper and a lower threshold box for each output and measurement.
        /// The outer panel is shown for menu index 0. MenuSelectComboListBoxChanged then shows the
        /// inner panel that matches each output's mapping, and hides output 2 entirely when its
        /// mode index is 4 or 5.
        /// </summary>
        private void CreateSpSettingsPanel(PageClass page)
        {
            page.BeginCoveredSubpanel(spSettingsPanelName, 1, 1);

            // Text in these boxes is in the selected unit, with any ENS3000 offset already added.
            page.BeginCoveredSubpanel(primaryOutput1PanelName, 1, 2);
            page.InsertCaptionLabel(primaryUpper1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("SP1"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryUpper1TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(primaryLower1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("rP1"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryLower1TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondaryOutput1PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryUpper1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("SP2"), 20);
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryUpper1TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(secondaryLower1CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("rP2"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryLower1TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();


            page.BeginCoveredSubpanel(primaryOutput2PanelName, 1, 2);
            page.InsertCaptionLabel(primaryUpper2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("SP2"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryUpper2TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(primaryLower2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("rP2"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(primaryLower2TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            page.BeginSubpanel(secondaryOutput2PanelName, 1, 2);
            page.InsertCaptionLabel(secondaryUpper2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("SP2"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryUpper2TextBoxName, "", 20);
            page.Stretch();
            page.InsertCaptionLabel(secondaryLower2CaptionLabelName,
                                    SevenSegmentTextConverterClass.ConvertText("rP2"));
            page.SetWidthGroup("CaptionLabels");
            page.InsertTextBox(secondaryLower2TextBoxName, "", 20);
            page.Stretch();
            page.EndSubPanel();

            page.EndSubPanel();
        }

        /// <summary>
        /// True when the device describes more than one measurement. It gates the secondary
        /// controls and most reads of MeasurementInfoList[1]. The other reads of index 1 happen
        /// only when a mapping value is 1.
        /// </summary>
        private bool HasSecondaryMeasurement()
        {
            return (configurableDevice.DeviceInformation.MeasurementInfoList.Count > 1);
        }

        /// <summary>
        /// Relabels the output-1 threshold captions to match the chosen mode. Indexes 0 and 1 give
        /// the SP1/rP1 pair, and 2 and 3 give the FH1/FL1 pair. The captions changed belong to the
        /// measurement that output 1 is mapped to.
        /// </summary>
        private void Mode1ComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            if (HasSecondaryMeasurement())
            {
                // Reads the mapping fresh from its combo, since the mapping may have changed since
                // the last visibility update.
                this.mappingOut1 = page.GetSelectedIndex(mappingOutput1ComboListBoxName);
            }

            int selectedIndex = sender.GetSelectedIndex(e.Name);

            // Only four items exist for output 1, so these two branches cover every valid index.
            if (selectedIndex <= 1)
            {
                if (mappingOut1 == 0)
                {
                    sender.SetText(primaryUpper1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("SP1"));
                    sender.SetText(primaryLower1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("rP1"));
                }
                else
                {
                    sender.SetText(secondaryUpper1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("SP1"));
                    sender.SetText(secondaryLower1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("rP1"));
                }
            }
            else if (selectedIndex >= 2 && selectedIndex <= 3)
            {
                if (mappingOut1 == 0)
                {
                    sender.SetText(primaryUpper1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FH1"));
                    sender.SetText(primaryLower1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FL1"));
                }
                else
                {
                    sender.SetText(secondaryUpper1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FH1"));
                    sender.SetText(secondaryLower1CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FL1"));
                }
            }
        }


        /// <summary>
        /// Same as Mode1ComboListBoxChanged, but for output 2. Indexes 4 and 5 match neither
        /// branch, so the captions keep their last text. Hiding the output-2 panels for those
        /// indexes is done by MappingOutputComboListBoxChanged and MenuSelectComboListBoxChanged,
        /// not here.
        /// </summary>
        private void Mode2ComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            if (HasSecondaryMeasurement())
            {
                this.mappingOut2 = page.GetSelectedIndex(mappingOutput2ComboListBoxName);
            }

            int selectedIndex = sender.GetSelectedIndex(e.Name);

            if (selectedIndex <= 1)
            {
                if (mappingOut2 == 0)
                {
                    sender.SetText(primaryUpper2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("SP2"));
                    sender.SetText(primaryLower2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("rP2"));
                }
                else
                {
                    sender.SetText(secondaryUpper2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("SP2"));
                    sender.SetText(secondaryLower2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("rP2"));
                }
            }
            else if (selectedIndex >= 2 && selectedIndex <= 3)
            {
                if (mappingOut2 == 0)
                {
                    sender.SetText(primaryUpper2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FH2"));
                    sender.SetText(primaryLower2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FL2"));
                }
                else
                {
                    sender.SetText(secondaryUpper2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FH2"));
                    sender.SetText(secondaryLower2CaptionLabelName,
                                   SevenSegmentTextConverterClass.ConvertText("FL2"));
                }
            }
        }



        /// <summary>
        /// Recomputes the visibility of the mode and delay panels after either mapping changes.
        /// Example: with mappingOut1 = 0, mappingOut2 = 1 and the secondary output-2 mode at index
        /// 4, the primary mode-1 and delay-1 panels are shown along with the secondary mode-2
        /// panel. Both delay-2 panels are hidden.
        /// </summary>
        private void MappingOutputComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            if (HasSecondaryMeasurement())
            {
                this.mappingOut1 = page.GetSelectedIndex(mappingOutput1ComboListBoxName);
                this.mappingOut2 = page.GetSelectedIndex(mappingOutput2ComboListBoxName);
            }

            // Stays true for EDS824 and the default family, whose output-2 combos have no index
            // above 3.
            bool showOut2Panels = true;
            if (hpgDeviceInfo.DeviceFamily != HpgConfigurableDeviceFamilyEnum.EDS824 &&
                hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                string mode2ComboListBoxName = primaryMode2ComboListBoxName;
                if (mappingOut2 == 1)
                {
                    mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                }
                // Reads the mode combo of the measurement that output 2 is mapped to, since only
                // that one is visible.
                showOut2Panels = (page.GetSelectedIndex(mode2ComboListBoxName) <= 3);
            }
            // Each pair gets exactly one visible member, as long as the mapping is 0 or 1.
            page.SetVisibility(primaryMode1PanelName, mappingOut1 == 0);
            page.SetVisibility(secondaryMode1PanelName, mappingOut1 == 1);

            page.SetVisibility(primaryMode2PanelName, mappingOut2 == 0);
            page.SetVisibility(secondaryMode2PanelName, mappingOut2 == 1);

            page.SetVisibility(primarySwitchingDelay1PanelName, mappingOut1 == 0);
            // The output-2 delay panel needs both the matching mapping and a switching mode,
            // meaning index 0 to 3.
            page.SetVisibility(primarySwitchingDelay2PanelName, (mappingOut2 == 0) ? showOut2Panels : false);
            page.SetVisibility(secondarySwitchingDelay1PanelName, mappingOut1 == 1);
            page.SetVisibility(secondarySwitchingDelay2PanelName, (mappingOut2 == 1) ? showOut2Panels : false);
        }


        /// <summary>
        /// Switching menus first validates and caches the data of the page being left, so values
        /// entered on one page are applied to the other. Leaving the set-point page caches the
        /// thresholds. Leaving the extended page validates delays and offset and caches the offset,
        /// which changes what the set-point page shows under ENS3000.
        /// </summary>
        private void MenuSelectComboListBoxChanged(PageClass sender, PageEventArgs e)
        {

            int selectedIndex = sender.GetSelectedIndex(menuSelectComboListBoxName);
            if (selectedIndex == lastMenuIndex)
                return; //  Keine Änderung, keine Aktion

            // Umschalten von Sp-Daten auf Ext-Daten                    
            if (lastMenuIndex == 0)
            {
                // Checks the threshold boxes with the current mapping and units before anything is
                // cached.
                ValidateSpData();

                //Bei Fehler ComboListBox-Auswahl nicht verändern, sonst CacheDaten
                if (BaseDialog.PageBox.HasError())
                {
                    sender.SetSelectedIndex(menuSelectComboListBoxName, lastMenuIndex);
                    BaseDialog.PageBox.ShowErrorMessages();
                    // lastMenuIndex stays unchanged, so the next attempt validates the same page
                    // again.
                    return;
                }
                // The thresholds now live in the cache in raw form, independent of later unit or
                // offset changes.
                CacheSpData();
            }
            //Umschalteen von Ext-Daten auf Sp-Daten
            else if (lastMenuIndex == 1)
            {
                // Delays are validated here but not cached. They stay in their text boxes until
                // UpdateData reads them.
                ValidateSpSwitchingDelayData();
                ValidateBarData();

                //Bei Fehler ComboListBox-Auswahl nicht verändern, sonst CacheDaten
                if (BaseDialog.PageBox.HasError())
                {
                    sender.SetSelectedIndex(menuSelectComboListBoxName, lastMenuIndex);
                    BaseDialog.PageBox.ShowErrorMessages();
                    return;
                }
                // Only the offset is cached. RefreshSpDataFromCache below adds it to the displayed
                // primary thresholds.
                CacheBarData();
            }

            // Exactly one of the two outer panels is visible after this.
            page.SetVisibility(spSettingsPanelName, (selectedIndex == 0));
            page.SetVisibility(extMenuPanelName, (selectedIndex == 1));


            if (selectedIndex == 0)
            {
                // Shows the set-point boxes of the measurement that each output is mapped to. The
                // mapping values were refreshed by the validation of the page just left, or by the
                // mapping handler.
                page.SetVisibility(primaryOutput1PanelName, mappingOut1 == 0);
                page.SetVisibility(primaryOutput2PanelName, mappingOut2 == 0);
                page.SetVisibility(secondaryOutput1PanelName, mappingOut1 == 1);
                page.SetVisibility(secondaryOutput2PanelName, mappingOut2 == 1);

                if (hpgDeviceInfo.DeviceFamily != HpgConfigurableDeviceFamilyEnum.EDS824 &&
                    hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
                {
                    string mode2ComboListBoxName = primaryMode2ComboListBoxName;
                    if (mappingOut2 == 1)
                    {
                        mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                    }
                    // Mode indexes above 3 leave output 2 without switch points, so both of its
                    // set-point panels are hidden. UpdateData likewise writes no output-2
                    // switch-point data in that case.
                    if (page.GetSelectedIndex(mode2ComboListBoxName) > 3)
                    {
                        page.SetVisibility(primaryOutput2PanelName, false);
                        page.SetVisibility(secondaryOutput2PanelName, false);
                    }
                }
                // Reformats from the cache, so a unit or offset chosen on the extended page shows
                // up here.
                RefreshSpDataFromCache();
            }
            // Updated only after a successful switch; the early returns above keep the old value.
            lastMenuIndex = selectedIndex;

        }

        /// <summary>
        /// Writes the cached thresholds into the text boxes in the selected units. Primary values
        /// get Offset added, which is zero except for ENS3000. For example, UpperValue 400 with
        /// Offset -50 shows the formatted value of 350. Secondary values are shown without any
        /// offset.
        /// </summary>
        private void RefreshSpDataFromCache()
        {
            MeasurementInfoClass measurementInfo = configurableDevice.DeviceInformation.MeasurementInfoList[0];

            page.SetText(primaryUpper1TextBoxName,
                             measurementInfo.Format(PrimarySp1Cache.UpperValue + PrimarySp1Cache.Offset, primaryUnitIndex));
            page.SetText(primaryLower1TextBoxName,
                             measurementInfo.Format(PrimarySp1Cache.LowerValue + PrimarySp1Cache.Offset, primaryUnitIndex));
            page.SetText(primaryUpper2TextBoxName,
                             measurementInfo.Format(PrimarySp2Cache.UpperValue + PrimarySp2Cache.Offset, primaryUnitIndex));
            page.SetText(primaryLower2TextBoxName,
                             measurementInfo.Format(PrimarySp2Cache.LowerValue + PrimarySp2Cache.Offset, primaryUnitIndex));

            if (HasSecondaryMeasurement())
            {
                // Measurement 1 is read only here, under the secondary-measurement check.
                MeasurementInfoClass measurementInfo2 = configurableDevice.DeviceInformation.MeasurementInfoList[1];

                page.SetText(secondaryUpper1TextBoxName,
                                 measurementInfo2.Format(SecondarySp1Cache.UpperValue, secondaryUnitIndex));
                page.SetText(secondaryLower1TextBoxName,
                                 measurementInfo2.Format(SecondarySp1Cache.LowerValue, secondaryUnitIndex));
                page.SetText(secondaryUpper2TextBoxName,
                                 measurementInfo2.Format(SecondarySp2Cache.UpperValue, secondaryUnitIndex));
                page.SetText(secondaryLower2TextBoxName,
                                 measurementInfo2.Format(SecondarySp2Cache.LowerValue, secondaryUnitIndex));
            }
        }
        #endregion

        #region Handling von DatensatzObjekt 
        /// <summary>
        /// Loads the caches from the device object's switch-point data. Offsets are reset to zero,
        /// and then, for ENS3000 only, both primary caches receive BarData.LevelOffset. The
        /// secondary caches stay untouched without a second measurement.
        /// </summary>
        private void InitCache()
        {
            PrimarySp1Cache.LowerValue = this.configurableDevice.PrimarySwitchPointData1.LowerThreshold;
            PrimarySp1Cache.UpperValue = this.configurableDevice.PrimarySwitchPointData1.UpperThreshold;
            PrimarySp1Cache.Offset = 0;

            PrimarySp2Cache.LowerValue = this.configurableDevice.PrimarySwitchPointData2.LowerThreshold;
            PrimarySp2Cache.UpperValue = this.configurableDevice.PrimarySwitchPointData2.UpperThreshold;
            PrimarySp2Cache.Offset = 0;

            // Without a second measurement the device object's secondary switch-point data is not
            // read.
            if (HasSecondaryMeasurement())
            {
                SecondarySp1Cache.LowerValue = this.configurableDevice.SecondarySwitchPointData1.LowerThreshold;
                SecondarySp1Cache.UpperValue = this.configurableDevice.SecondarySwitchPointData1.UpperThreshold;
                SecondarySp1Cache.Offset = 0;

                SecondarySp2Cache.LowerValue = this.configurableDevice.SecondarySwitchPointData2.LowerThreshold;
                SecondarySp2Cache.UpperValue = this.configurableDevice.SecondarySwitchPointData2.UpperThreshold;
                SecondarySp2Cache.Offset = 0;
            }

            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                PrimarySp1Cache.Offset = configurableDevice.BarData.LevelOffset;
                PrimarySp2Cache.Offset = configurableDevice.BarData.LevelOffset;
            }
        }

        /// <summary>
        /// Reverses RefreshSpDataFromCache. Each text is parsed, normalized to raw form in the
        /// current unit and, under ENS3000, reduced by the cached offset. Example: an upper text
        /// normalizing to 350 with Offset -50 is cached as 400, which RefreshSpDataFromCache shows
        /// as 350 again. It parses without checking, so callers validate first.
        /// </summary>
        private void CacheSpData()
        {
            double upper, lower;

            // Eingabemaske => Datenobjekt

            upper = page.GetText(primaryUpper1TextBoxName).ParseDouble();
            // Both boxes of each output are read even when that output's panel is hidden.
            lower = page.GetText(primaryLower1TextBoxName).ParseDouble();
            // Normalized values go through a short cast, the same width used for the device
            // thresholds in UpdateData.
            this.PrimarySp1Cache.LowerValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
            this.PrimarySp1Cache.UpperValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);

            upper = page.GetText(primaryUpper2TextBoxName).ParseDouble();
            lower = page.GetText(primaryLower2TextBoxName).ParseDouble();
            this.PrimarySp2Cache.LowerValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
            this.PrimarySp2Cache.UpperValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);

            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                // Offset muss generell abgezogen werden bevor ein Wert gespeichert wird
                this.PrimarySp1Cache.LowerValue -= this.PrimarySp1Cache.Offset;
                this.PrimarySp1Cache.UpperValue -= this.PrimarySp1Cache.Offset;
                this.PrimarySp2Cache.LowerValue -= this.PrimarySp2Cache.Offset;
                this.PrimarySp2Cache.UpperValue -= this.PrimarySp2Cache.Offset;
            }

            // Secondary values are normalized with secondaryUnitIndex and never get an offset
            // subtracted.
            if (HasSecondaryMeasurement())
            {
                upper = page.GetText(secondaryUpper1TextBoxName).ParseDouble();
                lower = page.GetText(secondaryLower1TextBoxName).ParseDouble();
                this.SecondarySp1Cache.LowerValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(lower, secondaryUnitIndex);
                this.SecondarySp1Cache.UpperValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(upper, secondaryUnitIndex);

                upper = page.GetText(secondaryUpper2TextBoxName).ParseDouble();
                lower = page.GetText(secondaryLower2TextBoxName).ParseDouble();
                this.SecondarySp2Cache.LowerValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(lower, secondaryUnitIndex);
                this.SecondarySp2Cache.UpperValue = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(upper, secondaryUnitIndex);
            }
        }


        /// <summary>
        /// Stores the offset from the text box, normalized with the current primary unit, in both
        /// primary caches. Callers must run it before changing primaryUnitIndex, since the text is
        /// still in the old unit.
        /// </summary>
        private void CacheBarData()
        {
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                double offset = page.GetText(offsetTextBoxName).ParseDouble();
                this.PrimarySp1Cache.Offset = configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(offset, primaryUnitIndex);
                this.PrimarySp2Cache.Offset = this.PrimarySp1Cache.Offset;
            }

        }

        /// <summary>
        /// Shows the stored on and off delays of every switch point. They are converted with three
        /// decimals, the same count UpdateData uses when converting back, so unchanged values
        /// round-trip.
        /// </summary>
        private void RefreshSwitchingDelayData()
        {
            page.SetText(primaryDs1TextBoxName,
                            FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.PrimarySwitchPointData1.OnDelay, 3)));
            page.SetText(primaryDr1TextBoxName,
                            FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.PrimarySwitchPointData1.OffDelay, 3)));

            page.SetText(primaryDs2TextBoxName,
                            FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.PrimarySwitchPointData2.OnDelay, 3)));
            page.SetText(primaryDr2TextBoxName,
                            FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.PrimarySwitchPointData2.OffDelay, 3)));

            // Secondary delay boxes are filled only when a second measurement exists.
            if (HasSecondaryMeasurement())
            {
                page.SetText(secondaryDs1TextBoxName,
                             FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.SecondarySwitchPointData1.OnDelay, 3)));
                page.SetText(secondaryDr1TextBoxName,
                             FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.SecondarySwitchPointData1.OffDelay, 3)));

                page.SetText(secondaryDs2TextBoxName,
                             FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.SecondarySwitchPointData2.OnDelay, 3)));
                page.SetText(secondaryDr2TextBoxName,
                             FormatExtensions.Format(ConvertExtensions.ToDouble(configurableDevice.SecondarySwitchPointData2.OffDelay, 3)));
            }
        }

        /// <summary>
        /// Loads the EDS824 extended controls from the device object. The mapping values are read
        /// first, because they decide whose switch-point data gives each mode index and which combo
        /// receives it. The index is rebuilt as Mode * 2 + Direction, with any non-zero Mode or
        /// Direction counting as 1. For example, Mode 1 with Direction 0 gives index 2.
        /// </summary>
        private void RefreshEds824ExtData()
        {
            if (HasSecondaryMeasurement())
            {
                page.SetSelectedIndex(mappingOutput1ComboListBoxName, configurableDevice.Eds824MiscellaneousData.MappingOutput1);
                page.SetSelectedIndex(mappingOutput2ComboListBoxName, configurableDevice.Eds824MiscellaneousData.MappingOutput2);

                // The fields are updated along with the combos, so the code below and later
                // handlers see the same mapping.
                mappingOut1 = configurableDevice.Eds824MiscellaneousData.MappingOutput1;
                mappingOut2 = configurableDevice.Eds824MiscellaneousData.MappingOutput2;
            }

            int mode1SelectedIndex = 0;
            if (mappingOut1 == 0)
            {

                if (configurableDevice.PrimarySwitchPointData1.Mode == 0)
                {
                    mode1SelectedIndex = (configurableDevice.PrimarySwitchPointData1.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode1SelectedIndex = (configurableDevice.PrimarySwitchPointData1.Direction == 0) ? 2 : 3;
                }
            }
            else
            {

                if (configurableDevice.SecondarySwitchPointData1.Mode == 0)
                {
                    mode1SelectedIndex = (configurableDevice.SecondarySwitchPointData1.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode1SelectedIndex = (configurableDevice.SecondarySwitchPointData1.Direction == 0) ? 2 : 3;
                }
            }

            // Output 2 has no index above 3 on EDS824, so the result is always 0 to 3.
            int mode2SelectedIndex = 0;
            if (mappingOut2 == 0)
            {

                if (mode2SelectedIndex == 0)
                {

                    if (configurableDevice.PrimarySwitchPointData2.Mode == 0)
                    {
                        mode2SelectedIndex = (configurableDevice.PrimarySwitchPointData2.Direction == 0) ? 0 : 1;
                    }
                    else
                    {
                        mode2SelectedIndex = (configurableDevice.PrimarySwitchPointData2.Direction == 0) ? 2 : 3;
                    }
                }
            }
            else
            {
                if (mode2SelectedIndex == 0)
                {
                    if (configurableDevice.SecondarySwitchPointData2.Mode == 0)
                    {
                        mode2SelectedIndex = (configurableDevice.SecondarySwitchPointData2.Direction == 0) ? 0 : 1;
                    }
                    else
                    {
                        mode2SelectedIndex = (configurableDevice.SecondarySwitchPointData2.Direction == 0) ? 2 : 3;
                    }
                }
            }
            // Only the combo of the mapped measurement is set; the other keeps its current
            // selection.
            if (mappingOut1 == 0)
            {
                page.SetSelectedIndex(primaryMode1ComboListBoxName, mode1SelectedIndex);
            }
            else
            {
                page.SetSelectedIndex(secondaryMode1ComboListBoxName, mode1SelectedIndex);
            }

            if (mappingOut2 == 0)
            {
                page.SetSelectedIndex(primaryMode2ComboListBoxName, mode2SelectedIndex);
            }
            else
            {
                page.SetSelectedIndex(secondaryMode2ComboListBoxName, mode2SelectedIndex);
            }

            // Delays are filled for every switch point, whatever the mapping.
            RefreshSwitchingDelayData();
        }

        /// <summary>
        /// Does the same as RefreshEds824ExtData for the 3000 families, and also fills offset,
        /// medium, display mapping, unit combos and program lock. The offset is formatted with
        /// primaryUnitIndex, which Init set from PrimaryRange beforehand.
        /// </summary>
        private void RefreshEds3kExtData()
        {
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {

                page.SetText(offsetTextBoxName,
                                configurableDevice.DeviceInformation.MeasurementInfoList[0].Format(configurableDevice.BarData.LevelOffset,
                                                                                                   primaryUnitIndex));

                // Stored medium value is used directly as the combo index.
                page.SetSelectedIndex(mediumListBoxName, configurableDevice.BarData.Medium);
            }

            if (HasSecondaryMeasurement() && hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                page.SetSelectedIndex(displayMappingComboListBoxName,
                                configurableDevice.Eds3000MiscellaneousData.DisplayMapping);
            }

            // Init read the same PrimaryRange into primaryUnitIndex, so if this raises the unit
            // handler, that handler returns at once.
            page.SetSelectedIndex(primaryUnitComboListBoxName,
                                    configurableDevice.Eds3000MiscellaneousData.PrimaryRange);

            if (HasSecondaryMeasurement())
            {
                page.SetSelectedIndex(secondaryUnitComboListBoxName,
                                         configurableDevice.Eds3000MiscellaneousData.SecondaryRange);
                page.SetSelectedIndex(mappingOutput1ComboListBoxName,
                                            configurableDevice.Eds3000MiscellaneousData.MappingOutput1);
                page.SetSelectedIndex(mappingOutput2ComboListBoxName,
                                       configurableDevice.Eds3000MiscellaneousData.MappingOutput2);
                mappingOut1 = configurableDevice.Eds3000MiscellaneousData.MappingOutput1;
                mappingOut2 = configurableDevice.Eds3000MiscellaneousData.MappingOutput2;
            }

            int mode1SelectedIndex = 0;
            if (mappingOut1 == 0)
            {

                if (configurableDevice.PrimarySwitchPointData1.Mode == 0)
                {
                    mode1SelectedIndex = (configurableDevice.PrimarySwitchPointData1.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode1SelectedIndex = (configurableDevice.PrimarySwitchPointData1.Direction == 0) ? 2 : 3;
                }
            }
            else
            {
                if (configurableDevice.SecondarySwitchPointData1.Mode == 0)
                {
                    mode1SelectedIndex = (configurableDevice.SecondarySwitchPointData1.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode1SelectedIndex = (configurableDevice.SecondarySwitchPointData1.Direction == 0) ? 2 : 3;
                }
            }

            int mode2SelectedIndex = 0;
            // Out2Mode 1 takes precedence. Index 4 is chosen for Out2AnalogMode 0 and index 5
            // otherwise, and output 2's switch-point data is not consulted.
            if (configurableDevice.Eds3000MiscellaneousData.Out2Mode == 1)
            {
                mode2SelectedIndex = (configurableDevice.Eds3000MiscellaneousData.Out2AnalogMode == 0) ? 4 : 5;
            }
            else if (mappingOut2 == 0)
            {

                if (configurableDevice.PrimarySwitchPointData2.Mode == 0)
                {
                    mode2SelectedIndex = (configurableDevice.PrimarySwitchPointData2.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode2SelectedIndex = (configurableDevice.PrimarySwitchPointData2.Direction == 0) ? 2 : 3;
                }
            }
            else
            {

                if (configurableDevice.SecondarySwitchPointData2.Mode == 0)
                {
                    mode2SelectedIndex = (configurableDevice.SecondarySwitchPointData2.Direction == 0) ? 0 : 1;
                }
                else
                {
                    mode2SelectedIndex = (configurableDevice.SecondarySwitchPointData2.Direction == 0) ? 2 : 3;
                }
            }
            // As in the EDS824 version, only the combos of the mapped measurements receive the
            // computed indexes.
            if (mappingOut1 == 0)
            {
                page.SetSelectedIndex(primaryMode1ComboListBoxName, mode1SelectedIndex);
            }
            else
            {
                page.SetSelectedIndex(secondaryMode1ComboListBoxName, mode1SelectedIndex);
            }
            if (mappingOut2 == 0)
            {
                page.SetSelectedIndex(primaryMode2ComboListBoxName, mode2SelectedIndex);
            }
            else
            {
                page.SetSelectedIndex(secondaryMode2ComboListBoxName, mode2SelectedIndex);
            }

            // Program lock exists for every 3000 family, so it is set without a family check.
            page.SetSelectedIndex(programLockComboListBoxName,
                                    configurableDevice.Eds3000MiscellaneousData.ProgramLock);

            RefreshSwitchingDelayData();
        }

        /// <summary>
        /// Copies the settings from the controls into the device object and finally rebuilds its
        /// section data list. Only the switch-point data of the measurement each output is mapped
        /// to is written; the other measurement's data keep their previous values. Output 2 is
        /// skipped entirely when its mode index is above 3. Text boxes are read directly, not
        /// through the cache.
        /// </summary>
        private void UpdateData()
        {
            double upper, lower;

            // When mapping combos exist, the mapping comes from them. Otherwise the values from
            // Init are written back unchanged.
            if (HasSecondaryMeasurement())
            {
                this.mappingOut1 = page.GetSelectedIndex(mappingOutput1ComboListBoxName);
                this.mappingOut2 = page.GetSelectedIndex(mappingOutput2ComboListBoxName);
            }
            // Mapping values go to the miscellaneous data of the family. The default family writes
            // neither block.
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.EDS824)
            {
                configurableDevice.Eds824MiscellaneousData.MappingOutput1 = mappingOut1;
                configurableDevice.Eds824MiscellaneousData.MappingOutput2 = mappingOut2;
            }
            else if (hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                configurableDevice.Eds3000MiscellaneousData.MappingOutput1 = mappingOut1;
                configurableDevice.Eds3000MiscellaneousData.MappingOutput2 = mappingOut2;

                // Unit and program-lock indexes are stored as the raw combo indexes.
                configurableDevice.Eds3000MiscellaneousData.PrimaryRange =
                    page.GetSelectedIndex(primaryUnitComboListBoxName);
                configurableDevice.Eds3000MiscellaneousData.ProgramLock =
                    page.GetSelectedIndex(programLockComboListBoxName);

                if (HasSecondaryMeasurement())
                {
                    // Secondary range and display mapping are written only when their combos were
                    // built.
                    configurableDevice.Eds3000MiscellaneousData.SecondaryRange = page.GetSelectedIndex(secondaryUnitComboListBoxName);
                    if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
                    {
                        configurableDevice.Eds3000MiscellaneousData.DisplayMapping = page.GetSelectedIndex(displayMappingComboListBoxName);
                    }
                }

                // The offset is written before the thresholds, because the ENS3000 conversion
                // below subtracts BarData.LevelOffset. It is normalized with PrimaryRange, just
                // taken from the unit combo, whose index primaryUnitIndex follows.
                if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
                {
                    double offset = page.GetText(offsetTextBoxName).ParseDouble();
                    configurableDevice.BarData.LevelOffset =
                        configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(offset,
                                                                                              configurableDevice.
                                                                                                  Eds3000MiscellaneousData.
                                                                                                  PrimaryRange);

                    // The medium combo index is stored as-is.
                    configurableDevice.BarData.Medium = page.GetSelectedIndex(mediumListBoxName);
                }
            }


            // Output 1 is always written, to the primary or secondary switch point according to
            // its mapping.
            if (mappingOut1 == 0)
            {
                upper = page.GetText(primaryUpper1TextBoxName).ParseDouble();
                lower = page.GetText(primaryLower1TextBoxName).ParseDouble();

                if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
                {
                    // Bei ENS Offset berücksichtigen (Abgezogen auf Roh-Daten)
                    int roLower = configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
                    // Example: a lower text normalizing to 350 with LevelOffset -50 becomes
                    // LowerThreshold 400. This matches how CacheSpData and RefreshSpDataFromCache
                    // treat the offset.
                    int roUpper = configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);
                    roLower -= configurableDevice.BarData.LevelOffset;
                    roUpper -= configurableDevice.BarData.LevelOffset;

                    configurableDevice.PrimarySwitchPointData1.LowerThreshold = (short)roLower;
                    configurableDevice.PrimarySwitchPointData1.UpperThreshold = (short)roUpper;

                }
                else
                {
                    configurableDevice.PrimarySwitchPointData1.LowerThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
                    configurableDevice.PrimarySwitchPointData1.UpperThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);
                }

                // Delays convert from the displayed number with three decimals, the inverse of
                // RefreshSwitchingDelayData.
                configurableDevice.PrimarySwitchPointData1.OnDelay =
                    ConvertExtensions.ToUInt32(page.GetText(primaryDs1TextBoxName).ParseDouble(), 3, false);
                configurableDevice.PrimarySwitchPointData1.OffDelay =
                    ConvertExtensions.ToUInt32(page.GetText(primaryDr1TextBoxName).ParseDouble(), 3, false);

                // Mode and Direction are decoded from the single combo index; see GetMode and
                // GetDirection.
                configurableDevice.PrimarySwitchPointData1.Mode = GetMode(page, primaryMode1ComboListBoxName);
                configurableDevice.PrimarySwitchPointData1.Direction = GetDirection(page, primaryMode1ComboListBoxName);
            }
            else
            {
                // Secondary thresholds use measurement 1 and secondaryUnitIndex, with no offset.
                double tmpUpper = page.GetText(secondaryUpper1TextBoxName).ParseDouble();
                lower = page.GetText(secondaryLower1TextBoxName).ParseDouble();

                configurableDevice.SecondarySwitchPointData1.LowerThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(lower, secondaryUnitIndex);
                configurableDevice.SecondarySwitchPointData1.UpperThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(tmpUpper, secondaryUnitIndex);


                configurableDevice.SecondarySwitchPointData1.OnDelay =
                    ConvertExtensions.ToUInt32(page.GetText(secondaryDs1TextBoxName).ParseDouble(), 3, false);
                configurableDevice.SecondarySwitchPointData1.OffDelay =
                    ConvertExtensions.ToUInt32(page.GetText(secondaryDr1TextBoxName).ParseDouble(), 3, false);

                configurableDevice.SecondarySwitchPointData1.Mode = GetMode(page, secondaryMode1ComboListBoxName);
                configurableDevice.SecondarySwitchPointData1.Direction = GetDirection(page, secondaryMode1ComboListBoxName);
            }
            // Stays true for EDS824 and the default family, whose output 2 has only the four
            // switching modes.
            bool showOut2Panels = true;

            if (hpgDeviceInfo.DeviceFamily != HpgConfigurableDeviceFamilyEnum.EDS824 && hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {

                string mode2ComboListBoxName = primaryMode2ComboListBoxName;
                if (mappingOut2 == 1)
                {
                    mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                }
                else
                {
                    mode2ComboListBoxName = primaryMode2ComboListBoxName;
                }

                // The same mode combo decides both whether output-2 switch-point data is written
                // and how Out2Mode is stored.
                showOut2Panels = (page.GetSelectedIndex(mode2ComboListBoxName) <= 3);

                if (mappingOut2 == 1)
                {
                    mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                }
                else
                {
                    mode2ComboListBoxName = primaryMode2ComboListBoxName;
                }

                // Indexes 0 to 3 store Out2Mode 0. Indexes 4 and 5 store Out2Mode 1, with
                // Out2AnalogMode 0 for index 4 and 1 for index 5.
                configurableDevice.Eds3000MiscellaneousData.Out2Mode = (page.GetSelectedIndex(mode2ComboListBoxName) <= 3) ? 0 : 1;

                // Out2AnalogMode is left unchanged while Out2Mode is 0.
                if (configurableDevice.Eds3000MiscellaneousData.Out2Mode > 0)
                {
                    configurableDevice.Eds3000MiscellaneousData.Out2AnalogMode = (page.GetSelectedIndex(mode2ComboListBoxName) == 4) ? 0 : 1;
                }
            }


            // Output-2 switch-point data is written only while output 2 has a switching mode,
            // which matches what ValidateSpData checked.
            if (showOut2Panels)
            {
                if (mappingOut2 == 0)
                {

                    upper = page.GetText(primaryUpper2TextBoxName).ParseDouble();
                    lower = page.GetText(primaryLower2TextBoxName).ParseDouble();


                    if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
                    {
                        // Bei ENS Offset berücksichtigen (Abgezogen auf Roh-Daten)
                        int roLower = configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
                        int roUpper = configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);
                        roLower -= configurableDevice.BarData.LevelOffset;
                        roUpper -= configurableDevice.BarData.LevelOffset;

                        configurableDevice.PrimarySwitchPointData2.LowerThreshold = (short)roLower;
                        configurableDevice.PrimarySwitchPointData2.UpperThreshold = (short)roUpper;

                    }
                    else
                    {
                        configurableDevice.PrimarySwitchPointData2.LowerThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(lower, primaryUnitIndex);
                        configurableDevice.PrimarySwitchPointData2.UpperThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[0].Normalize(upper, primaryUnitIndex);
                    }

                    configurableDevice.PrimarySwitchPointData2.OnDelay =
                        ConvertExtensions.ToUInt32(page.GetText(primaryDs2TextBoxName).ParseDouble(), 3, false);
                    configurableDevice.PrimarySwitchPointData2.OffDelay =
                        ConvertExtensions.ToUInt32(page.GetText(primaryDr2TextBoxName).ParseDouble(), 3, false);
                    configurableDevice.PrimarySwitchPointData2.Mode = GetMode(page, primaryMode2ComboListBoxName);
                    configurableDevice.PrimarySwitchPointData2.Direction = GetDirection(page, primaryMode2ComboListBoxName);
                }
                else
                {
                    double tmpUpper = page.GetText(secondaryUpper2TextBoxName).ParseDouble();
                    lower = page.GetText(secondaryLower2TextBoxName).ParseDouble();

                    configurableDevice.SecondarySwitchPointData2.LowerThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(lower, secondaryUnitIndex);
                    configurableDevice.SecondarySwitchPointData2.UpperThreshold = (short)configurableDevice.DeviceInformation.MeasurementInfoList[1].Normalize(tmpUpper, secondaryUnitIndex);

                    configurableDevice.SecondarySwitchPointData2.OnDelay =
                        ConvertExtensions.ToUInt32(page.GetText(secondaryDs2TextBoxName).ParseDouble(), 3, false);
                    configurableDevice.SecondarySwitchPointData2.OffDelay =
                        ConvertExtensions.ToUInt32(page.GetText(secondaryDr2TextBoxName).ParseDouble(), 3, false);
                    configurableDevice.SecondarySwitchPointData2.Mode = GetMode(page, secondaryMode2ComboListBoxName);
                    configurableDevice.SecondarySwitchPointData2.Direction = GetDirection(page, secondaryMode2ComboListBoxName);
                }
            }

            // Called last, after every field is set. The transmit branch for non-Hpg3000 devices
            // passes SectionDataList to its job right after UpdateData returns.
            configurableDevice.UpdateSectionDataList();
        }

        /// <summary>
        /// Returns 1 for mode indexes 2 and above, and 0 for 0 and 1. Indexes 4 and 5 would also
        /// give 1, but output-2 switch-point data is only written when the index is 3 or less.
        /// </summary>
        private int GetMode(PageClass page, string name)
        {
            int selectedIndex = page.GetSelectedIndex(name);
            if (selectedIndex > 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 for indexes 0 and 2, and 1 for any other index. Together with GetMode, indexes
        /// 0 to 3 decode as index = Mode * 2 + Direction; index 3, for example, gives Mode 1 and
        /// Direction 1.
        /// </summary>
        private int GetDirection(PageClass page, string name)
        {
            int selectedIndex = page.GetSelectedIndex(name);
            if (selectedIndex == 0 || selectedIndex == 2)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        #endregion

        #region Validierer

        /// <summary>
        /// Runs all three groups, so every error on the page is marked at once. Callers then check
        /// PageBox.HasError. The first two also refresh mappingOut1 and mappingOut2 from their
        /// combos.
        /// </summary>
        private void ValidateData()
        {
            ValidateSpData();
            ValidateSpSwitchingDelayData();
            ValidateBarData();
        }

        /// <summary>
        /// Checks the ENS3000 offset text against limits from the selected primary range. The
        /// minimum is the range's lower value and the maximum is three or four times its span. The
        /// span is compared with 50 when the unit is "cm" and with 20 for any other unit, with both
        /// sides converted using the range's decimals. A smaller span allows four times the span,
        /// otherwise three times.
        /// </summary>
        private void ValidateBarData()
        {
            if (hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000)
            {
                int decimals = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(primaryUnitIndex).Decimals;
                string baseeunit = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(primaryUnitIndex).Unit;

                // Range limits are stored as integers and turned into display numbers with the
                // range's decimals.
                double lower = ConvertExtensions.ToDouble(configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(primaryUnitIndex).LowerValue, decimals);
                double upper = ConvertExtensions.ToDouble(configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(primaryUnitIndex).UpperValue, decimals);

                double range = upper - lower;

                // The offset may go as low as the lower value of the selected range.
                double minOffset = lower;
                double maxOffset = 100;

                int rangePerMin = (ConvertExtensions.ToInt32(range, decimals, false));
                int fourMillimeterCm = ConvertExtensions.ToInt32(50f, decimals, false);
                int fourMillimeterDm = ConvertExtensions.ToInt32(20f, decimals, false);

                //cm
                if (baseeunit == "cm")
                {
                    // Example with unit cm, lower 0, upper 40 and no decimals: the span 40 is
                    // below 50, so the offset may lie between 0 and 160.
                    if (rangePerMin < fourMillimeterCm)
                    {
                        maxOffset = range * 4;
                    }
                    else
                    {
                        maxOffset = range * 3;
                    }
                }
                //dm
                else
                {
                    if (rangePerMin < fourMillimeterDm)
                    {
                        maxOffset = range * 4;
                    }
                    else
                    {
                        maxOffset = range * 3;
                    }
                }

                // The result's message is set even on success, so any earlier error text on the
                // box is replaced by the empty one.
                ResultClass res = Validator.ValidateFloatInput(page.GetText(offsetTextBoxName), minOffset, maxOffset);
                page.SetError(offsetTextBoxName, "", res.ErrorMessage);

            }
        }

        /// <summary>
        /// Validates the delay boxes of the measurement each output is mapped to, after refreshing
        /// the mapping values from their combos. On a 3000-family device, output 2 is skipped when
        /// its mode index is above 3, matching the hidden delay panel.
        /// </summary>
        private void ValidateSpSwitchingDelayData()
        {
            if (HasSecondaryMeasurement())
            {
                this.mappingOut1 = page.GetSelectedIndex(mappingOutput1ComboListBoxName);
                this.mappingOut2 = page.GetSelectedIndex(mappingOutput2ComboListBoxName);
            }
            bool showOut2Panels = true;
            if (hpgDeviceInfo.DeviceFamily != HpgConfigurableDeviceFamilyEnum.EDS824 &&
                hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                string mode2ComboListBoxName = primaryMode2ComboListBoxName;
                if (mappingOut2 == 1)
                {
                    mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                }
                showOut2Panels = (page.GetSelectedIndex(mode2ComboListBoxName) <= 3);
            }

            if (mappingOut1 == 0)
            {
                // ValidateSpDelays builds the box names from prefix and output number; "Primary"
                // and 1 give PrimaryDs1TextBox and PrimaryDr1TextBox.
                ValidateSpDelays(page, 1, configurableDevice.DeviceInformation.MeasurementInfoList[0], "Primary");
            }
            else
            {
                ValidateSpDelays(page, 1, configurableDevice.DeviceInformation.MeasurementInfoList[1], "Secondary");
            }

            if (showOut2Panels)
            {
                if (mappingOut2 == 0)
                {
                    ValidateSpDelays(page, 2, configurableDevice.DeviceInformation.MeasurementInfoList[0], "Primary");
                }
                else
                {
                    ValidateSpDelays(page, 2, configurableDevice.DeviceInformation.MeasurementInfoList[1], "Secondary");
                }
            }
        }

        /// <summary>
        /// Uses the same selection logic as ValidateSpSwitchingDelayData, applied to the threshold
        /// boxes with the unit index of the chosen measurement.
        /// </summary>
        private void ValidateSpData()
        {
            if (HasSecondaryMeasurement())
            {
                this.mappingOut1 = page.GetSelectedIndex(mappingOutput1ComboListBoxName);
                this.mappingOut2 = page.GetSelectedIndex(mappingOutput2ComboListBoxName);
            }
            bool showOut2Panels = true;
            if (hpgDeviceInfo.DeviceFamily != HpgConfigurableDeviceFamilyEnum.EDS824 &&
                hpgDeviceInfo.DeviceFamily != default(HpgConfigurableDeviceFamilyEnum))
            {
                string mode2ComboListBoxName = primaryMode2ComboListBoxName;
                if (mappingOut2 == 1)
                {
                    mode2ComboListBoxName = secondaryMode2ComboListBoxName;
                }
                showOut2Panels = (page.GetSelectedIndex(mode2ComboListBoxName) <= 3);
            }

            if (mappingOut1 == 0)
            {
                // The unit index passed must belong to the same measurement, since ValidateSp
                // reads that measurement's range with it.
                ValidateSp(page, 1, configurableDevice.DeviceInformation.MeasurementInfoList[0], "Primary", primaryUnitIndex);
            }
            else
            {
                ValidateSp(page, 1, configurableDevice.DeviceInformation.MeasurementInfoList[1], "Secondary", secondaryUnitIndex);
            }

            if (showOut2Panels)
            {
                if (mappingOut2 == 0)
                {
                    ValidateSp(page, 2, configurableDevice.DeviceInformation.MeasurementInfoList[0], "Primary", primaryUnitIndex);
                }
                else
                {
                    ValidateSp(page, 2, configurableDevice.DeviceInformation.MeasurementInfoList[1], "Secondary", secondaryUnitIndex);
                }
            }
        }

        /// <summary>
        /// Checks one output's upper and lower thresholds against the selected range, with a margin
        /// of 1% of the span, then checks that lower plus that margin does not exceed upper. For
        /// ENS3000 primary boxes every limit is shifted by the cached offset. Example with range 0
        /// to 100, no decimals and no offset: the margin is 1, upper must lie in 2 to 100 and lower
        /// in 1 to 99. Lower 50 with upper 50 fails the final check; upper 51 passes.
        /// </summary>
        private void ValidateSp(PageClass page, int sp, MeasurementInfoClass measurementInfo, string prefix, int unitIndex)
        {
            ResultClass res;

            /// Range lower/upper limits
            int decimals = measurementInfo.GetMeasurementRange(unitIndex).Decimals;
            // Limits come from the range selected by unitIndex, so they follow the unit the text
            // was typed in.
            double lower = ConvertExtensions.ToDouble(measurementInfo.GetMeasurementRange(unitIndex).LowerValue, decimals);
            double upper = ConvertExtensions.ToDouble(measurementInfo.GetMeasurementRange(unitIndex).UpperValue, decimals);
            double hysterese = (upper - lower) * 0.01; // 1% der Range

            // The composed names must match the constants, e.g. "Secondary" and 2 give
            // SecondaryUpper2TextBox.
            string upperTextBox = String.Format("{0}Upper{1}TextBox", prefix, sp);
            string lowerTextBox = String.Format("{0}Lower{1}TextBox", prefix, sp);

            double offset = 0.0f;

            // Im Falle ENS Addieren des Offsets
            if ((hpgDeviceInfo.DeviceFamily == HpgConfigurableDeviceFamilyEnum.ENS3000) && (prefix == "Primary"))
            {
                // Converts the cached raw offset with the primary unit, so the limits are shifted
                // by the same amount that RefreshSpDataFromCache added to the shown values.
                offset = configurableDevice.DeviceInformation.MeasurementInfoList[0].Customize(this.PrimarySp1Cache.Offset, primaryUnitIndex);
            }
            // Upper needs room for two margins above the range's lower value, one more than lower
            // needs, so a valid lower below it remains possible.
            res = Validator.ValidateFloatInput(page.GetText(upperTextBox), lower + 2 * hysterese + offset, upper + offset);
            page.SetError(upperTextBox, "", res.ErrorMessage);

            res = Validator.ValidateFloatInput(page.GetText(lowerTextBox), lower + hysterese + offset, upper - hysterese + offset);
            page.SetError(lowerTextBox, "", res.ErrorMessage);


            // The cross check runs only when the whole page has no error. An error anywhere,
            // including on output 1 while output 2 is checked, skips it. When it does run, it
            // either sets or clears the lower box's error.
            if (!BaseDialog.PageBox.HasError())
            {
                double doubleLower = page.GetText(lowerTextBox).ParseDouble();
                double doubleUpper = page.GetText(upperTextBox).ParseDouble();

                // Both sides are converted with the range's decimals before comparing.
                int lower2 = ConvertExtensions.ToInt32(doubleLower + hysterese, decimals, false);
                int upper2 = ConvertExtensions.ToInt32(doubleUpper, decimals, false);

                if (lower2 > upper2)
                {
                    page.SetError(lowerTextBox, "", Texts.CdErrorSpHysterese);
                }
                else
                {
                    page.SetError(lowerTextBox, "", "");
                }
            }
        }

        /// <summary>
        /// Both delays of one output must parse as numbers from 0 to 9999, or 0 to 99 when the
        /// measurement's code is P.
        /// </summary>
        private void ValidateSpDelays(PageClass page, int sp, MeasurementInfoClass measurementInfo, string prefix)
        {
            ResultClass res;

            double limit = 9999f;

            // The cast assumes HpgConfigurableDeviceMeasurementInfoClass entries, as the panel
            // builders also do.
            if (((HpgConfigurableDeviceMeasurementInfoClass)measurementInfo).Code == "P")
            {
                limit = 99f;
            }

            // Names are composed as in ValidateSp, e.g. "Primary" and 2 give PrimaryDs2TextBox.
            string dsTextBox = String.Format("{0}Ds{1}TextBox", prefix, sp);
            string drTextBox = String.Format("{0}Dr{1}TextBox", prefix, sp);

            res = Validator.ValidateFloatInput(page.GetText(dsTextBox), 0, limit);
            page.SetError(dsTextBox, "", res.ErrorMessage);

            res = Validator.ValidateFloatInput(page.GetText(drTextBox), 0, limit);
            page.SetError(drTextBox, "", res.ErrorMessage);
        }

        #endregion

        /// <summary>
        /// Restores savePath from the settings section named after the dialog, shows the dialog
        /// until it closes, then stores savePath back. The last Save location thus carries over to
        /// the next time the dialog is opened.
        /// </summary>
        public MessageResultEnum ShowModal()
        {
            ReadFromApplicationSettings(Name);
            MessageResultEnum result = BaseDialog.ShowModal();
            WriteToApplicationSettings(Name);
            return result;
        }

        #region DeviceDialogClass Overridden Members

        /// <summary>
        /// Left empty; this dialog does nothing when the transmitter becomes ready.
        /// </summary>
        protected override void OnTransmitterReady()
        {
        }

        /// <summary>
        /// Both job types lead to the same confirmation. Any other job type shows nothing.
        /// </summary>
        protected override void OnTransmissionSuccess()
        {
            if (CurrentJob is TransmitHpgParasetJobClass)
            {
                StandardWindows.ShowMessage(MessageIconEnum.InformationMessage, Texts.MfNote,
                                            Texts.CdTransmitDataSuccesful);
            }
            else if (CurrentJob is TransmitExtendedSectionDataJobClass)
            {
                StandardWindows.ShowMessage(MessageIconEnum.InformationMessage, Texts.MfNote,
                                            Texts.CdTransmitDataSuccesful);
            }
       }

        /// <summary>
        /// After a failed job the error is shown, the owning form is told to disconnect and the
        /// dialog closes. The owner is cast to MainForm, so the dialog must be shown with a
        /// MainForm as its owner.
        /// </summary>
        protected override void OnTransmissionError()
        {
            if (!JobResult)
            {
                // The message joins the transmit error text with the connection hint, and the
                // job's own error message is passed as the detail.
                ResultClass result = new ResultClass(Texts.ErrorTransmitData + Texts.ErrorMessageCausesConnected,
                                                     JobResult.ErrorMessage);
                StandardWindows.ShowResultMessage(result);
                ((MainForm)(this.BaseDialog.Form.Owner)).Disconnect();
                this.Close();
            }
        }

        #endregion

        #region Common Persistence Utilities

        /// <summary>
        /// Stores savePath under the key SavePath. SelectSection must come first, because the write
        /// goes to the selected section.
        /// </summary>
        private void WriteToApplicationSettings(string sectionName)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            ApplicationSettings.Ini.WriteString("SavePath", savePath);
        }


        /// <summary>
        /// An empty stored value falls back to the current directory, so Save starts from there on
        /// first use.
        /// </summary>
        private void ReadFromApplicationSettings(string sectionName)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            string save = ApplicationSettings.Ini.ReadString("SavePath", "");
            if (save != "")
            {
                savePath = save;
            }
            else
            {
                DirectoryUtilities.GetCurrentDirectory(out savePath);
            }
        }
        #endregion
    }
}
