namespace MelriNo.Dranerel.Jobs.ZbeP1 {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the localized texts of the ZBE P1 jobs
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
                    resourceMan = new ResourceManager("MelriNo.Dranerel.Jobs.ZbeP1.Texts", typeof(Texts).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ChjCommonError {
            get { return ResourceManager.GetString("ChjCommonError", resourceCulture); }
        }

        internal static string ChjFinishProgress {
            get { return ResourceManager.GetString("ChjFinishProgress", resourceCulture); }
        }

        internal static string ChjOtherCommandRunningError {
            get { return ResourceManager.GetString("ChjOtherCommandRunningError", resourceCulture); }
        }

        internal static string ChjStartProgress {
            get { return ResourceManager.GetString("ChjStartProgress", resourceCulture); }
        }

        internal static string ChjTimeoutError {
            get { return ResourceManager.GetString("ChjTimeoutError", resourceCulture); }
        }

        internal static string CilCommonError {
            get { return ResourceManager.GetString("CilCommonError", resourceCulture); }
        }

        internal static string CilFinishProgress {
            get { return ResourceManager.GetString("CilFinishProgress", resourceCulture); }
        }

        internal static string CilOtherCommandRunningError {
            get { return ResourceManager.GetString("CilOtherCommandRunningError", resourceCulture); }
        }

        internal static string CilStartProgress {
            get { return ResourceManager.GetString("CilStartProgress", resourceCulture); }
        }

        internal static string CilTimeoutError {
            get { return ResourceManager.GetString("CilTimeoutError", resourceCulture); }
        }

        internal static string ErrorDeviceNotConnectedToHpg3k {
            get { return ResourceManager.GetString("ErrorDeviceNotConnectedToHpg3k", resourceCulture); }
        }

        internal static string ErrorNoZbeP1 {
            get { return ResourceManager.GetString("ErrorNoZbeP1", resourceCulture); }
        }

        internal static string ErrorZbeP1Causes {
            get { return ResourceManager.GetString("ErrorZbeP1Causes", resourceCulture); }
        }

        internal static string EventOccurred {
            get { return ResourceManager.GetString("EventOccurred", resourceCulture); }
        }

        internal static string RcsjFinishProgress {
            get { return ResourceManager.GetString("RcsjFinishProgress", resourceCulture); }
        }

        internal static string RcsjStartProgress {
            get { return ResourceManager.GetString("RcsjStartProgress", resourceCulture); }
        }

        internal static string RipjCommonError {
            get { return ResourceManager.GetString("RipjCommonError", resourceCulture); }
        }

        internal static string RipjDeviceNotConnectedError {
            get { return ResourceManager.GetString("RipjDeviceNotConnectedError", resourceCulture); }
        }

        internal static string RipjFinishProgress {
            get { return ResourceManager.GetString("RipjFinishProgress", resourceCulture); }
        }

        internal static string RipjReceiveDataSizeError {
            get { return ResourceManager.GetString("RipjReceiveDataSizeError", resourceCulture); }
        }

        internal static string RipjStartProgress {
            get { return ResourceManager.GetString("RipjStartProgress", resourceCulture); }
        }

        internal static string RipjTimeoutError {
            get { return ResourceManager.GetString("RipjTimeoutError", resourceCulture); }
        }

        internal static string RipjZbeP1IsBusy {
            get { return ResourceManager.GetString("RipjZbeP1IsBusy", resourceCulture); }
        }

        internal static string StateCodeMask {
            get { return ResourceManager.GetString("StateCodeMask", resourceCulture); }
        }

        internal static string RscjStartProgress {
            get { return ResourceManager.GetString("RscjStartProgress", resourceCulture); }
        }

        internal static string RscjFinishProgress {
            get { return ResourceManager.GetString("RscjFinishProgress", resourceCulture); }
        }

        internal static string RscjCommonError {
            get { return ResourceManager.GetString("RscjCommonError", resourceCulture); }
        }
    }
}
