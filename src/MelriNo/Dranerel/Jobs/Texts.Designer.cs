namespace MelriNo.Dranerel.Jobs {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the localized texts of the jobs
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Texts {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Texts() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("MelriNo.Dranerel.Jobs.Texts", typeof(Texts).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ActivatePassThroughMode {
            get { return ResourceManager.GetString("ActivatePassThroughMode", resourceCulture); }
        }

        internal static string BootloaderInformationRead {
            get { return ResourceManager.GetString("BootloaderInformationRead", resourceCulture); }
        }

        internal static string BusAddressObtained {
            get { return ResourceManager.GetString("BusAddressObtained", resourceCulture); }
        }

        internal static string BusAddressTransmitted {
            get { return ResourceManager.GetString("BusAddressTransmitted", resourceCulture); }
        }

        internal static string CheckingTheTransmittedUpdate {
            get { return ResourceManager.GetString("CheckingTheTransmittedUpdate", resourceCulture); }
        }

        internal static string CommandTransmitted {
            get { return ResourceManager.GetString("CommandTransmitted", resourceCulture); }
        }

        internal static string DeactivatePassThroughMode {
            get { return ResourceManager.GetString("DeactivatePassThroughMode", resourceCulture); }
        }

        internal static string DeleteFileErrorWithState {
            get { return ResourceManager.GetString("DeleteFileErrorWithState", resourceCulture); }
        }

        internal static string DeletedFiles {
            get { return ResourceManager.GetString("DeletedFiles", resourceCulture); }
        }

        internal static string DeletingFiles {
            get { return ResourceManager.GetString("DeletingFiles", resourceCulture); }
        }

        internal static string DeviceDontAcceptedAllData {
            get { return ResourceManager.GetString("DeviceDontAcceptedAllData", resourceCulture); }
        }

        internal static string DeviceTypeNotSupported {
            get { return ResourceManager.GetString("DeviceTypeNotSupported", resourceCulture); }
        }

        internal static string ErrorDeviceSendUnknownErrorCode {
            get { return ResourceManager.GetString("ErrorDeviceSendUnknownErrorCode", resourceCulture); }
        }

        internal static string ErrorInvalidDataSize {
            get { return ResourceManager.GetString("ErrorInvalidDataSize", resourceCulture); }
        }

        internal static string ErrorReceivedInvalidData {
            get { return ResourceManager.GetString("ErrorReceivedInvalidData", resourceCulture); }
        }

        internal static string ErrorSectionNotFound {
            get { return ResourceManager.GetString("ErrorSectionNotFound", resourceCulture); }
        }

        internal static string EtfRunningTestfunction {
            get { return ResourceManager.GetString("EtfRunningTestfunction", resourceCulture); }
        }

        internal static string EtfUnknownError {
            get { return ResourceManager.GetString("EtfUnknownError", resourceCulture); }
        }

        internal static string FinishedReadinMeasurementRange {
            get { return ResourceManager.GetString("FinishedReadinMeasurementRange", resourceCulture); }
        }

        internal static string FinishedReadingAdditionalDeviceInfos {
            get { return ResourceManager.GetString("FinishedReadingAdditionalDeviceInfos", resourceCulture); }
        }

        internal static string FinishedReadingFile {
            get { return ResourceManager.GetString("FinishedReadingFile", resourceCulture); }
        }

        internal static string FinishedReadingId {
            get { return ResourceManager.GetString("FinishedReadingId", resourceCulture); }
        }

        internal static string FinishedReadingIds {
            get { return ResourceManager.GetString("FinishedReadingIds", resourceCulture); }
        }

        internal static string FinishedReadingInternalId {
            get { return ResourceManager.GetString("FinishedReadingInternalId", resourceCulture); }
        }

        internal static string FinishedReadingMenuItmens {
            get { return ResourceManager.GetString("FinishedReadingMenuItmens", resourceCulture); }
        }

        internal static string FinishedReadingMenus {
            get { return ResourceManager.GetString("FinishedReadingMenus", resourceCulture); }
        }

        internal static string FinishedReadingRecoringDirectory {
            get { return ResourceManager.GetString("FinishedReadingRecoringDirectory", resourceCulture); }
        }

        internal static string FinishedReadingSectionData {
            get { return ResourceManager.GetString("FinishedReadingSectionData", resourceCulture); }
        }

        internal static string FinishedReadingSections {
            get { return ResourceManager.GetString("FinishedReadingSections", resourceCulture); }
        }

        internal static string FinishedReadingSignature {
            get { return ResourceManager.GetString("FinishedReadingSignature", resourceCulture); }
        }

        internal static string FinishedReadingState {
            get { return ResourceManager.GetString("FinishedReadingState", resourceCulture); }
        }

        internal static string FinishedReadingTableData {
            get { return ResourceManager.GetString("FinishedReadingTableData", resourceCulture); }
        }

        internal static string FinishedReadingTableInformation {
            get { return ResourceManager.GetString("FinishedReadingTableInformation", resourceCulture); }
        }

        internal static string FinishedReadingTestBenchGroupIds {
            get { return ResourceManager.GetString("FinishedReadingTestBenchGroupIds", resourceCulture); }
        }

        internal static string FinishedReadingTexts {
            get { return ResourceManager.GetString("FinishedReadingTexts", resourceCulture); }
        }

        internal static string FinishedTestfunction {
            get { return ResourceManager.GetString("FinishedTestfunction", resourceCulture); }
        }

        internal static string FinishedWritingData {
            get { return ResourceManager.GetString("FinishedWritingData", resourceCulture); }
        }

        internal static string FinishedWritingTestState {
            get { return ResourceManager.GetString("FinishedWritingTestState", resourceCulture); }
        }

        internal static string FirmwareUpdateActivationCommandError {
            get { return ResourceManager.GetString("FirmwareUpdateActivationCommandError", resourceCulture); }
        }

        internal static string FirmwareUpdateActivationCommandSent {
            get { return ResourceManager.GetString("FirmwareUpdateActivationCommandSent", resourceCulture); }
        }

        internal static string FirmwareUpdateDataSent {
            get { return ResourceManager.GetString("FirmwareUpdateDataSent", resourceCulture); }
        }

        internal static string FirmwareUpdateEnableCommandError {
            get { return ResourceManager.GetString("FirmwareUpdateEnableCommandError", resourceCulture); }
        }

        internal static string FirmwareUpdateEnableCommandSent {
            get { return ResourceManager.GetString("FirmwareUpdateEnableCommandSent", resourceCulture); }
        }

        internal static string FirmwareupdateDataRead {
            get { return ResourceManager.GetString("FirmwareupdateDataRead", resourceCulture); }
        }

        internal static string FirmwareupdateIdentificationObtained {
            get { return ResourceManager.GetString("FirmwareupdateIdentificationObtained", resourceCulture); }
        }

        internal static string FirmwareupdateTransmitionSuccessful {
            get { return ResourceManager.GetString("FirmwareupdateTransmitionSuccessful", resourceCulture); }
        }

        internal static string IhdTextReadError {
            get { return ResourceManager.GetString("IhdTextReadError", resourceCulture); }
        }

        internal static string IjFinished {
            get { return ResourceManager.GetString("IjFinished", resourceCulture); }
        }

        internal static string IjReadingTextSupport {
            get { return ResourceManager.GetString("IjReadingTextSupport", resourceCulture); }
        }

        internal static string IjUnexpectedDataError {
            get { return ResourceManager.GetString("IjUnexpectedDataError", resourceCulture); }
        }

        internal static string InternalError {
            get { return ResourceManager.GetString("InternalError", resourceCulture); }
        }

        internal static string ItjFinished {
            get { return ResourceManager.GetString("ItjFinished", resourceCulture); }
        }

        internal static string ItjReadingTableInformation {
            get { return ResourceManager.GetString("ItjReadingTableInformation", resourceCulture); }
        }

        internal static string LowerRangeBiggerThanUpperRangeError {
            get { return ResourceManager.GetString("LowerRangeBiggerThanUpperRangeError", resourceCulture); }
        }

        internal static string MemoryAreaError {
            get { return ResourceManager.GetString("MemoryAreaError", resourceCulture); }
        }

        internal static string MemoryAreaSelected {
            get { return ResourceManager.GetString("MemoryAreaSelected", resourceCulture); }
        }

        internal static string NoCrc16Received {
            get { return ResourceManager.GetString("NoCrc16Received", resourceCulture); }
        }

        internal static string NoResponse {
            get { return ResourceManager.GetString("NoResponse", resourceCulture); }
        }

        internal static string ObtainingBusAddress {
            get { return ResourceManager.GetString("ObtainingBusAddress", resourceCulture); }
        }

        internal static string ObtainingFirmwarupdateIdentification {
            get { return ResourceManager.GetString("ObtainingFirmwarupdateIdentification", resourceCulture); }
        }

        internal static string ObtainingPortCountForPassThoughMode {
            get { return ResourceManager.GetString("ObtainingPortCountForPassThoughMode", resourceCulture); }
        }

        internal static string PortCountForPassThoughModeObtained {
            get { return ResourceManager.GetString("PortCountForPassThoughModeObtained", resourceCulture); }
        }

        internal static string PrepareForFirmwareupdateTransmit {
            get { return ResourceManager.GetString("PrepareForFirmwareupdateTransmit", resourceCulture); }
        }

        internal static string PrepareState {
            get { return ResourceManager.GetString("PrepareState", resourceCulture); }
        }

        internal static string ReadFileErrorWithState {
            get { return ResourceManager.GetString("ReadFileErrorWithState", resourceCulture); }
        }

        internal static string ReadingAdditionalDeviceInfos {
            get { return ResourceManager.GetString("ReadingAdditionalDeviceInfos", resourceCulture); }
        }

        internal static string ReadingBootloaderInformation {
            get { return ResourceManager.GetString("ReadingBootloaderInformation", resourceCulture); }
        }

        internal static string ReadingFileMask {
            get { return ResourceManager.GetString("ReadingFileMask", resourceCulture); }
        }

        internal static string ReadingFirmwareupdateData {
            get { return ResourceManager.GetString("ReadingFirmwareupdateData", resourceCulture); }
        }

        internal static string ReadingId {
            get { return ResourceManager.GetString("ReadingId", resourceCulture); }
        }

        internal static string ReadingIds {
            get { return ResourceManager.GetString("ReadingIds", resourceCulture); }
        }

        internal static string ReadingInputData {
            get { return ResourceManager.GetString("ReadingInputData", resourceCulture); }
        }

        internal static string ReadingInputPanel {
            get { return ResourceManager.GetString("ReadingInputPanel", resourceCulture); }
        }

        internal static string ReadingInternalId {
            get { return ResourceManager.GetString("ReadingInternalId", resourceCulture); }
        }

        internal static string ReadingMeasuredValueError {
            get { return ResourceManager.GetString("ReadingMeasuredValueError", resourceCulture); }
        }

        internal static string ReadingMeasuredValues {
            get { return ResourceManager.GetString("ReadingMeasuredValues", resourceCulture); }
        }

        internal static string ReadingMeasurementRange {
            get { return ResourceManager.GetString("ReadingMeasurementRange", resourceCulture); }
        }

        internal static string ReadingMeasuremntRangeError {
            get { return ResourceManager.GetString("ReadingMeasuremntRangeError", resourceCulture); }
        }

        internal static string ReadingMenuItems {
            get { return ResourceManager.GetString("ReadingMenuItems", resourceCulture); }
        }

        internal static string ReadingMenuItemsError {
            get { return ResourceManager.GetString("ReadingMenuItemsError", resourceCulture); }
        }

        internal static string ReadingMenus {
            get { return ResourceManager.GetString("ReadingMenus", resourceCulture); }
        }

        internal static string ReadingMenusErrorExtenedMenu {
            get { return ResourceManager.GetString("ReadingMenusErrorExtenedMenu", resourceCulture); }
        }

        internal static string ReadingMenusErrorStartMenu {
            get { return ResourceManager.GetString("ReadingMenusErrorStartMenu", resourceCulture); }
        }

        internal static string ReadingRecordingDirectory {
            get { return ResourceManager.GetString("ReadingRecordingDirectory", resourceCulture); }
        }

        internal static string ReadingSectionData {
            get { return ResourceManager.GetString("ReadingSectionData", resourceCulture); }
        }

        internal static string ReadingSections {
            get { return ResourceManager.GetString("ReadingSections", resourceCulture); }
        }

        internal static string ReadingSignature {
            get { return ResourceManager.GetString("ReadingSignature", resourceCulture); }
        }

        internal static string ReadingState {
            get { return ResourceManager.GetString("ReadingState", resourceCulture); }
        }

        internal static string ReadingTableData {
            get { return ResourceManager.GetString("ReadingTableData", resourceCulture); }
        }

        internal static string ReadingTableInformation {
            get { return ResourceManager.GetString("ReadingTableInformation", resourceCulture); }
        }

        internal static string ReadingTestBenchGroupIds {
            get { return ResourceManager.GetString("ReadingTestBenchGroupIds", resourceCulture); }
        }

        internal static string ReadingTexts {
            get { return ResourceManager.GetString("ReadingTexts", resourceCulture); }
        }

        internal static string ReceivedDataDontFit {
            get { return ResourceManager.GetString("ReceivedDataDontFit", resourceCulture); }
        }

        internal static string ReceivedTestBenchInputData {
            get { return ResourceManager.GetString("ReceivedTestBenchInputData", resourceCulture); }
        }

        internal static string RgjError {
            get { return ResourceManager.GetString("RgjError", resourceCulture); }
        }

        internal static string RgjFinished {
            get { return ResourceManager.GetString("RgjFinished", resourceCulture); }
        }

        internal static string RgjReadingGroups {
            get { return ResourceManager.GetString("RgjReadingGroups", resourceCulture); }
        }

        internal static string SectionDataTransmitted {
            get { return ResourceManager.GetString("SectionDataTransmitted", resourceCulture); }
        }

        internal static string SelectingMemoryArea {
            get { return ResourceManager.GetString("SelectingMemoryArea", resourceCulture); }
        }

        internal static string SendingFirmwareUpdateActivationCommand {
            get { return ResourceManager.GetString("SendingFirmwareUpdateActivationCommand", resourceCulture); }
        }

        internal static string SendingFirmwareUpdateData {
            get { return ResourceManager.GetString("SendingFirmwareUpdateData", resourceCulture); }
        }

        internal static string SendingFirmwareUpdateEnableCommand {
            get { return ResourceManager.GetString("SendingFirmwareUpdateEnableCommand", resourceCulture); }
        }

        internal static string StateDetailMask {
            get { return ResourceManager.GetString("StateDetailMask", resourceCulture); }
        }

        internal static string TestStateError {
            get { return ResourceManager.GetString("TestStateError", resourceCulture); }
        }

        internal static string TranmitInternalValuesError {
            get { return ResourceManager.GetString("TranmitInternalValuesError", resourceCulture); }
        }

        internal static string TranmittingFirmawareupdate {
            get { return ResourceManager.GetString("TranmittingFirmawareupdate", resourceCulture); }
        }

        internal static string TransferedTestBenchData {
            get { return ResourceManager.GetString("TransferedTestBenchData", resourceCulture); }
        }

        internal static string TransmitSectionError {
            get { return ResourceManager.GetString("TransmitSectionError", resourceCulture); }
        }

        internal static string TransmitedTestBenchOptions {
            get { return ResourceManager.GetString("TransmitedTestBenchOptions", resourceCulture); }
        }

        internal static string TransmittingCommand {
            get { return ResourceManager.GetString("TransmittingCommand", resourceCulture); }
        }

        internal static string TransmittingInternalValues {
            get { return ResourceManager.GetString("TransmittingInternalValues", resourceCulture); }
        }

        internal static string TransmittingSectionData {
            get { return ResourceManager.GetString("TransmittingSectionData", resourceCulture); }
        }

        internal static string WritingData {
            get { return ResourceManager.GetString("WritingData", resourceCulture); }
        }

        internal static string WritingIoOptionData {
            get { return ResourceManager.GetString("WritingIoOptionData", resourceCulture); }
        }

        internal static string WritingOuputData {
            get { return ResourceManager.GetString("WritingOuputData", resourceCulture); }
        }

        internal static string WritingOutputPanel {
            get { return ResourceManager.GetString("WritingOutputPanel", resourceCulture); }
        }

        internal static string WritingTestState {
            get { return ResourceManager.GetString("WritingTestState", resourceCulture); }
        }

        internal static string WritingTestStateError {
            get { return ResourceManager.GetString("WritingTestStateError", resourceCulture); }
        }

        internal static string ReadingTestState {
            get { return ResourceManager.GetString("ReadingTestState", resourceCulture); }
        }

        internal static string FinishedReadingTestState {
            get { return ResourceManager.GetString("FinishedReadingTestState", resourceCulture); }
        }

        internal static string TransmittingBusAddress {
            get { return ResourceManager.GetString("TransmittingBusAddress", resourceCulture); }
        }

        internal static string BusAddressError {
            get { return ResourceManager.GetString("BusAddressError", resourceCulture); }
        }

        internal static string ReadingInternalValuesInformation {
            get { return ResourceManager.GetString("ReadingInternalValuesInformation", resourceCulture); }
        }

        internal static string ReadingInternalValues {
            get { return ResourceManager.GetString("ReadingInternalValues", resourceCulture); }
        }

        internal static string FinishedReadingInternalValues {
            get { return ResourceManager.GetString("FinishedReadingInternalValues", resourceCulture); }
        }

        internal static string TransferringI2cData {
            get { return ResourceManager.GetString("TransferringI2cData", resourceCulture); }
        }

        internal static string I2cDataTransferred {
            get { return ResourceManager.GetString("I2cDataTransferred", resourceCulture); }
        }

        internal static string I2cError {
            get { return ResourceManager.GetString("I2cError", resourceCulture); }
        }
    }
}
