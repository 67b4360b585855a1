using System;

namespace MelriNo.Plugin
{
    #region Attribute
    /// <summary>
    /// Das Plugin-Attribute markiert alle Klassen, die etwaige von der Plugin-Schnittstelle 
    /// implementieren so, dass sie im PluginManager registriert werden können, siehe auch 
    /// <see cref="PluginManagerClass">MelriNo.Plugin.PluginManagerClass</see>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PluginAttribute : Attribute
    {
        #region private fields
        private Type pluginType;
        private string vendorName;
        private string version;
        #endregion private fields

        #region public constructors
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PluginAttribute">MelriNo.Plugin.PluginAttribute</see>
        /// Klasse
        /// </summary>
        /// <param name="pluginType">Der <see cref="Type">System.Type</see>, der das Plugin eindeutig identifiziert.</param>
        /// <param name="vendorName">Der Name des Herstellers.</param>
        /// <param name="version">Versionskennung des Plugins, z.B. 1.0.1 für die Version 1 Release 0 Modifikation 1.</param>
        public PluginAttribute(Type pluginType, string vendorName, string version)
		{
            // No checks are done here. PluginClass later requires pluginType to be an interface
            // that carries PluginInterfaceAttribute, extends IPlugin, and is implemented by the
            // attributed class. Otherwise it throws ArgumentException.
            this.pluginType = pluginType;
            this.vendorName = vendorName;
            // The version is kept as free text and is never parsed.
            this.version = version;
		}
        #endregion public constructors

        #region public properties
        /// <summary>
        /// Der <see cref="Type">System.Type</see>, der das Plugin eindeutig identifiziert.
        /// </summary>
        public Type PluginType
        {
            get
            {
                return pluginType;
            }
        }

        /// <summary>
        /// Der Name des Herstellers.
        /// </summary>
        public string VendorName
        {
            get
            {
                return vendorName;
            }
        }

        /// <summary>
        /// Versionskennung des Plugins, z.B. 1.0.1 für die Version 1 Release 0 Modifikation 1.
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
        }
        #endregion public properties
    }
    #endregion Attribute
}
