using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace MelriNo.Plugin
{
    /// <summary>
    /// Stark typisierte Ressourcenklasse für die Texte der Plugin-Verwaltung.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Texts
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Texts()
        {
        }

        /// <summary>
        /// Gibt die zwischengespeicherte ResourceManager-Instanz zurück.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("MelriNo.Plugin.Texts", typeof(Texts).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle Ressourcenzuordnungen.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string BasePluginNotImplemented
        {
            get { return ResourceManager.GetString("BasePluginNotImplemented", resourceCulture); }
        }

        internal static string CannotInstantiate
        {
            get { return ResourceManager.GetString("CannotInstantiate", resourceCulture); }
        }

        internal static string Description
        {
            get { return ResourceManager.GetString("Description", resourceCulture); }
        }

        internal static string Install
        {
            get { return ResourceManager.GetString("Install", resourceCulture); }
        }

        internal static string Installed
        {
            get { return ResourceManager.GetString("Installed", resourceCulture); }
        }

        internal static string MissingPluginAttribute
        {
            get { return ResourceManager.GetString("MissingPluginAttribute", resourceCulture); }
        }

        internal static string Name
        {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        internal static string No
        {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        internal static string PluginTypeMismatch
        {
            get { return ResourceManager.GetString("PluginTypeMismatch", resourceCulture); }
        }

        internal static string Uninstall
        {
            get { return ResourceManager.GetString("Uninstall", resourceCulture); }
        }

        internal static string Vendor
        {
            get { return ResourceManager.GetString("Vendor", resourceCulture); }
        }

        internal static string Version
        {
            get { return ResourceManager.GetString("Version", resourceCulture); }
        }

        internal static string Yes
        {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }
    }
}
