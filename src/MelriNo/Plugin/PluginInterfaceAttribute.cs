using System;

namespace MelriNo.Plugin
{
    #region Attribute
    /// <summary>
    /// Das PluginInterface-Attribut markiert alle Schnittstellen, die von der Plugin-Schnittstelle 
    /// abgeleitet sind, siehe auch 
    /// <see cref="PluginManagerClass">MelriNo.Plugin.PluginManagerClass</see>
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class PluginInterfaceAttribute : Attribute
    {
        #region private fields
        private string denotation;
        #endregion private fields

        #region public constructors
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse PluginInterfaceAttribute.
        /// </summary>
        /// <param name="denotation">Die Typenbezeichnung der Schnittstelle.</param>
        public PluginInterfaceAttribute(string denotation)
        {
            // PluginClass copies this value into TypeDenotation. It requires exactly one such
            // attribute on the interface named by PluginAttribute.PluginType.
            this.denotation = denotation;
        }
        #endregion public constructors

        #region public properties
        /// <summary>
        /// Typenbezeichnung
        /// </summary>
        public string Denotation
        {
            get { return denotation; }
        }
        #endregion public properties
    }
    #endregion Attribute
}
