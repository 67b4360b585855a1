namespace MelriNo.Dranerel.Device.Firmware {
    using System;
    /// <summary>
    /// The firmwareupdate definitions. Folderpathes are absolute.
    /// </summary>
    public class FirmwareUpdateDefinitions {
        /// <summary>
        /// The platform file local path.
        /// </summary>
        public const String PlatformFileLocalPath = "D:\\Projekte\\XmlConfigFiles\\";
        /// <summary>
        /// The platform file network path.
        /// </summary>
        public const String PlatformFileNetworkPath = "G:\\He_ftg\\ParaBase\\xml\\";
        /// <summary>
        /// The file name of the platformfile.
        /// </summary>
        public const String PlatformFileFileName = "Platform-{0}.xml";
        /// <summary>
        /// The extension.
        /// </summary>
        public const String Extension = "hefwf";
        /// <summary>
        /// The filter.
        /// </summary>
        public const String Filter = "Firmwareupdatedatei (*." + Extension + ")|*." + Extension;

    }
}
