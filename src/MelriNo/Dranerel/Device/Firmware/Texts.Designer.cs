namespace MelriNo.Dranerel.Device.Firmware {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the localized firmware update texts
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
                    resourceMan = new ResourceManager("MelriNo.Dranerel.Device.Firmware.Texts", typeof(Texts).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string FirmwareUpdateFileCanNotLoadPlatform {
            get { return ResourceManager.GetString("FirmwareUpdateFileCanNotLoadPlatform", resourceCulture); }
        }

        internal static string FirmwareUpdateFileConfigurationNotFit {
            get { return ResourceManager.GetString("FirmwareUpdateFileConfigurationNotFit", resourceCulture); }
        }

        internal static string FirmwareUpdateFileCrc {
            get { return ResourceManager.GetString("FirmwareUpdateFileCrc", resourceCulture); }
        }

        internal static string FirmwareUpdateFileCrcError {
            get { return ResourceManager.GetString("FirmwareUpdateFileCrcError", resourceCulture); }
        }

        internal static string FirmwareUpdateFileInvalidCrc {
            get { return ResourceManager.GetString("FirmwareUpdateFileInvalidCrc", resourceCulture); }
        }

        internal static string FirmwareUpdateFileInvalidFormat {
            get { return ResourceManager.GetString("FirmwareUpdateFileInvalidFormat", resourceCulture); }
        }

        internal static string FirmwareUpdateFileMessageLineBreakNotAllowed {
            get { return ResourceManager.GetString("FirmwareUpdateFileMessageLineBreakNotAllowed", resourceCulture); }
        }

        internal static string FirmwareUpdateFileNotLoaded {
            get { return ResourceManager.GetString("FirmwareUpdateFileNotLoaded", resourceCulture); }
        }

        internal static string FirmwareUpdateFilePlatformSettingsNotFound {
            get { return ResourceManager.GetString("FirmwareUpdateFilePlatformSettingsNotFound", resourceCulture); }
        }

        internal static string FirmwareUpdateFileProcedureIdNotSupported {
            get { return ResourceManager.GetString("FirmwareUpdateFileProcedureIdNotSupported", resourceCulture); }
        }

        internal static string FwErrDetailsPlatformNotMatch {
            get { return ResourceManager.GetString("FwErrDetailsPlatformNotMatch", resourceCulture); }
        }

        internal static string FwErrDetailsProcedureIdNotMatch {
            get { return ResourceManager.GetString("FwErrDetailsProcedureIdNotMatch", resourceCulture); }
        }

        internal static string FwErrDetailsSegmentCount {
            get { return ResourceManager.GetString("FwErrDetailsSegmentCount", resourceCulture); }
        }

        internal static string FwErrFileNotMatchDevice {
            get { return ResourceManager.GetString("FwErrFileNotMatchDevice", resourceCulture); }
        }

        internal static string FwErrNoFileLoaded {
            get { return ResourceManager.GetString("FwErrNoFileLoaded", resourceCulture); }
        }

        internal static string FwErrNotIdentified {
            get { return ResourceManager.GetString("FwErrNotIdentified", resourceCulture); }
        }

        internal static string FwErrVerify {
            get { return ResourceManager.GetString("FwErrVerify", resourceCulture); }
        }
    }
}
