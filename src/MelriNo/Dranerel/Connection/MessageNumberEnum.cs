/*
 * Message numbers written into byte 3 of each frame by BpConnectionClass and matched against byte
 * 3 of a reply; since they are cast to byte, every value must lie within 0 to 255. Several groups
 * reuse the same numbers, so a value alone does not show which group is meant.
 */
using System;


namespace MelriNo.Dranerel.Connection
{
public enum MessageNumberEnum
{
	/// <summary>
	/// No other member uses 0xFF.
	/// </summary>
	Undefined=0xFF,

	// Telegrammarten BC-Protokoll

    DeviceId = 0,
    DeviceState = 1,
    DeviceInfos = 2,
    MeasuredValues = 3,
    CreateDirectory = 4,
    DirectoryEntry = 5,
    RequestFile = 6,
    FileToMaster = 7,
    DeleteFile = 8,
    SensorConstellation = 9,
    Text = 10,
    SectionElements = 11,
    SectionOptions = 12,
    SectionDataToMaster = 13,
    SectionDataToSlave = 14,
    ExtendedFeatures = 15,
    GroupLists = 16,
    Command = 17,
    Busaddress = 18,
    PassThrough = 19,
    PrepareFileTransfer = 20,
    FileToSlave = 21,
    SwitchMasterMode = 22,
    TextMessage = 23,
    TextMessageState = 24,
    InputValues = 25,
    SwitchPorts = 26,
    DateTime = 27,
    Progress = 28,
    DeleteAllFiles = 29,


	// Telegrammarten HPG-Protokoll

    HpgMeasurementRanges = 90,
    HpgSegmentText = 91,
    HpgMeasurementValues = 92,
    HpgMenu = 93,
    HpgMenuItem = 94,
    HpgChangeValue = 95,
    HpgSectionIds = 96,
    /// <summary>
    /// 100 to 105 are also taken by Hmg3k members below; when members share a value, ToString and
    /// Enum.GetName may return either name, so traces can show a name from the other group.
    /// </summary>
    HpgParasetInformationsToMaster = 100,
    HpgParasetInformationsToSlave = 101,
    HpgParasetToMaster = 102,
    HpgParasetToSlave = 103,
    HpgParasetTextsToMaster = 104,
    HpgParasetTextsToSlave = 105,
    /// <summary>
    /// These four only add second names for existing numbers.
    /// </summary>
    ReceiveHpgParaSetTexts = HpgParasetTextsToMaster,
    TransmitHpgParaSetTexts = HpgParasetTextsToSlave,
    ReceiveExtendedSectionData = SectionDataToMaster,
    TransmitExtendedSectionData = SectionDataToSlave,


	// Telegrammarten Geräte 3xxx

    Hmg3kVersionInfos = 100,
    /// <summary>
    /// This group starts again at 100 and runs without gaps to 129.
    /// </summary>
    Hmg3kMeasuredConfig = 101,

    Hmg3kSensorConfig = 102,
    Hmg3kSubChannelCount = 103,
    Hmg3kSubChannelName = 104,
    Hmg3kExtSensorId = 105,

    Hmg3kMeasuredValues = 106,
    Hmg3kResetMinMax = 107,

    Hmg3kRequestRecordingHeader = 108,
    Hmg3kReceiveRecordingHeader = 109,
    Hmg3kRequestRecording = 110,
    Hmg3kReceiveRecording = 111,

    Hmg3RemoteLoadSetup = 112,
    Hmg3RemoteSaveSetup = 113,

    Hmg3kRequestRecordingDirectory = 114,
    Hmg3kRequestSetupDirectory = 115,
    Hmg3kReceiveDirectory = 116,
    Hmg3kDeleteFile = 117,

    Hmg3kSensorSetupToMaster = 118,
    Hmg3kSensorSetupToSlave = 119,
    Hmg3kTriggerSetupToMaster = 120,
    Hmg3kTriggerSetupToSlave = 121,
    Hmg3kRecordingSetupToMaster = 122,
    Hmg3kRecordingSetupToSlave = 123,
    Hmg3kDisplaySetupToMaster = 124,
    Hmg3kDisplaySetupToSlave = 125,
    Hmg3kCanSetupToMaster = 126,
    Hmg3kCanSetupToSlave = 127,

    Hmg3kMeasuringUnitSetupToMaster = 128,
    Hmg3kMeasuringUnitSetupToSlave = 129,


	// Telegrammarten Rostelli

    EnableCom = 160,

    // Telegrammarten für ZBE F/O/T1

    ResetConnection =		0x6e, // = 'n'
    ConnectIoLink =			0x6f, // = 'o'
    ConnectDranerel =			0x70, // = 'p'
    ConnectionStateToMaster =	0x71, // = 'q'

    /// <summary>
    /// 0x72 to 0x77 are left unused before this block.
    /// </summary>
    TransferIoLinkProcessData = 0x78, // = 'x'
    TransferIoLinkParameter =	0x79, // = 'y'
    CancelIoLinkParameterCommand = 0x7a, // = 'z'
    TransferIoLinkEventsCommand = 0x7b, // = '{'

    /// <summary>
    /// 0x83 and 0x84 equal 131 and 132, just past the 128 and 129 pair.
    /// </summary>
    StartOnlineRecording = 0x83, // Online-Datenübertragung starten
    ReceiveOnlineValues = 0x84, // Online-Daten übertragen

    
	// Telegrammarten Firmware-Update

    FwuIdentify=220,
    /// <summary>
    /// Firmware-update numbers run 220 to 227, between the test group and the CmProgram group.
    /// </summary>
    FwuEnable=221,
    FwuSelect=222,
    FwuDataToSlave=223,
    FwuDataToMaster=224,
    FwuActivate=225,
    FwuBootloaderInfo=226,
    I2cTunnel=227,


	// Telegrammarten Test

	TestState=200,
    /// <summary>
    /// Test numbers run 200 to 212 with 209 left out.
    /// </summary>
    IoGroupIds=201,
    IoInputPanel=202,
    IoOutputPanel=203,
    IoInput=204,
    IoOutput=205,
    IoOptions=206,
    TestFunction=207,
    InternalValues=208,
    InternalTableInfos=210,
    InternalTableToMaster=211,
    InternalTableToSlave=212,


	// Telegrammarten CmProgram

    CmpProperties=230,
    CmpPreparePCodeTransfer=231,
    CmpPCodeToSlave=232,
    CmpPCodeToMaster=233,
    CmpInfosToSlave=234,
    CmpInfosToMaster=235,
    CmpVariables=236,
    CmpPrepareSourceTransfer=237,
    CmpSourceToSlave=238,
    CmpSourceToMaster=239
}
}
