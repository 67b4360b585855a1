namespace MelriNo.Dranerel.Connection {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the localized connection texts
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
                    resourceMan = new ResourceManager("MelriNo.Dranerel.Connection.Texts", typeof(Texts).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Dez {
            get { return ResourceManager.GetString("Dez", resourceCulture); }
        }

        internal static string DezExtension {
            get { return ResourceManager.GetString("DezExtension", resourceCulture); }
        }

        internal static string Hex {
            get { return ResourceManager.GetString("Hex", resourceCulture); }
        }

        internal static string HexConverterError {
            get { return ResourceManager.GetString("HexConverterError", resourceCulture); }
        }

        internal static string HexExtension {
            get { return ResourceManager.GetString("HexExtension", resourceCulture); }
        }

        internal static string ManualEntryVersionError {
            get { return ResourceManager.GetString("ManualEntryVersionError", resourceCulture); }
        }

        internal static string MsgUserAbort {
            get { return ResourceManager.GetString("MsgUserAbort", resourceCulture); }
        }

        internal static string ReceiveErrNoValidAnswer {
            get { return ResourceManager.GetString("ReceiveErrNoValidAnswer", resourceCulture); }
        }

        internal static string ReceiveErrTimeout {
            get { return ResourceManager.GetString("ReceiveErrTimeout", resourceCulture); }
        }

        internal static string ReceiveErrUnexpected {
            get { return ResourceManager.GetString("ReceiveErrUnexpected", resourceCulture); }
        }

        internal static string TransmitErrTimeoutDeviceNotAvailable {
            get { return ResourceManager.GetString("TransmitErrTimeoutDeviceNotAvailable", resourceCulture); }
        }

        internal static string TransmitErrUnknown {
            get { return ResourceManager.GetString("TransmitErrUnknown", resourceCulture); }
        }

        internal static string CaptionBaudrate {
            get { return ResourceManager.GetString("CaptionBaudrate", resourceCulture); }
        }

        internal static string CaptionConnectionSettings {
            get { return ResourceManager.GetString("CaptionConnectionSettings", resourceCulture); }
        }

        internal static string CaptionHart {
            get { return ResourceManager.GetString("CaptionHart", resourceCulture); }
        }

        internal static string CaptionPort {
            get { return ResourceManager.GetString("CaptionPort", resourceCulture); }
        }

        internal static string CaptionPreamble {
            get { return ResourceManager.GetString("CaptionPreamble", resourceCulture); }
        }

        internal static string CaptionSertialPort {
            get { return ResourceManager.GetString("CaptionSertialPort", resourceCulture); }
        }

        internal static string PeambleByteTooltip {
            get { return ResourceManager.GetString("PeambleByteTooltip", resourceCulture); }
        }
    }
}
