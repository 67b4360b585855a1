using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

namespace MelriNo.Plugin
{
    #region class PluginClass

    /// <summary>
    /// Stellt ein einzelnes Plugin dar, das z.B. von der Klasse PluginManagerClass verwaltet wird.
    /// </summary>
    public class PluginClass
    {
        #region private fields

        /// <summary>
        /// Der Pfad der Plugin-Assembly.
        /// </summary>
        private string assemblyPath;

        /// <summary>
        /// Stellt die Instanz des Plugins dar.
        /// </summary>
        private Type instanceType;

        /// <summary>
        /// Stellt den Interface-Typ des Plugins dar.
        /// </summary>
        private Type pluginType;

        /// <summary>
        /// Gibt den Namen des Herstellers des Plugins wieder.
        /// </summary>
        private string vendorName;

        /// <summary>
        /// Ruft die Versionskennung des Plugins ab.
        /// </summary>
        private string version;

        /// <summary>
        /// Gibt eine allgemeine Beschreibung des Plugins wieder.
        /// </summary>
        private string description;

        /// <summary>
        /// Gibt den Anzeigenamen des Plugins wieder.
        /// </summary>
        private string displayName;

        /// <summary>
        /// Gibt die Typenbezeichnung wieder.
        /// </summary>
        private string typeDenotation;

        /// <summary>
        /// Stellt die aktuelle Plugin Instanz dar.
        /// </summary>
        private IPlugin instance;
        #endregion private fields

        #region public constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse Plugin.
        /// </summary>
        /// <param name="type"></param>
        public PluginClass(string filePath, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            // With inherit false, a PluginAttribute on a base class does not count. Each plugin
            // class must carry its own attribute.
            object[] attributes = type.GetCustomAttributes(typeof(PluginAttribute), false);

            // AllowMultiple is false, so in practice this rejects only a missing attribute.
            if (attributes.Length != 1)
            {
                throw new ArgumentException(Texts.MissingPluginAttribute, "type");
            }

            PluginAttribute pluginAttribute = (PluginAttribute)attributes[0];

            // The plugin interface itself must carry PluginInterfaceAttribute. A failure here
            // reports the same message as a missing class attribute.
            object[] interfaceAttributes = pluginAttribute.PluginType.GetCustomAttributes(typeof(PluginInterfaceAttribute), false);

            if (interfaceAttributes.Length != 1)
            {
                throw new ArgumentException(Texts.MissingPluginAttribute, "type");
            }

            PluginInterfaceAttribute inferfaceAttribute = (PluginInterfaceAttribute)interfaceAttributes[0];

            List<Type> interfaces = new List<Type>(type.GetInterfaces());

            // GetInterfaces includes interfaces inherited through base classes and through
            // interface inheritance.
            if (!interfaces.Contains(pluginAttribute.PluginType))
            {
                throw new ArgumentException(Texts.PluginTypeMismatch, "type");
            }

            // The declared plugin interface must itself extend IPlugin, not merely be implemented
            // next to it.
            if (pluginAttribute.PluginType.GetInterface(typeof(IPlugin).Name) == null)
            {
                throw new ArgumentException(Texts.BasePluginNotImplemented, "type");
            }
            try
            {
                // check if all property attributes are valid
                IPlugin p = Activator.CreateInstance(type) as IPlugin;
                // A throwaway instance is created only to read Description and DisplayName. This
                // requires a public parameterless constructor. Instance stays null until Install
                // creates a separate object.
                description = p.Description;
                displayName = p.DisplayName;
                vendorName = pluginAttribute.VendorName;
                version = pluginAttribute.Version;
                pluginType = pluginAttribute.PluginType;
                instanceType = type;
                typeDenotation = inferfaceAttribute.Denotation;
                assemblyPath = filePath;
            }
            catch (Exception e)
            {
                // Any failure, including a plugin constructor or property getter that throws, is
                // wrapped with the original exception as inner exception.
                throw new ArgumentException(Texts.CannotInstantiate, "type", e);
            }
        }
        #endregion public constructors

        #region public properties

        /// <summary>
        /// Der Pfad der Assembly von welcher das Plugin geladen wurde.
        /// </summary>
        public string AssemblyPath
        {
            get { return assemblyPath; }
        }

        /// <summary>
        /// Ruft den Typ ab, der das Plugin implementiert.
        /// </summary>
        public Type InstanceType
        {
            get { return instanceType; }
        }

        /// <summary>
        /// Ruft den Typ ab, der eine von außen sichtbare Schnittstelle für dieses Plugin bereitstellt.
        /// </summary>
        public Type PluginType
        {
            get { return pluginType; }
        }

        /// <summary>
        /// Ruft den Typenbezeichnen ab.
        /// </summary>
        public string TypeDenotation
        {
            get { return typeDenotation; }
        }

        /// <summary>
        /// Ruft den Anzeigenamen ab.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Ruft den Namen des Herstellers des Plugins ab.
        /// </summary>
        public string VendorName
        {
            get { return vendorName; }
        }

        /// <summary>
        /// Ruft die Versionskennung des Plugins ab.
        /// </summary>
        public string Version
        {
            get { return version; }
        }

        /// <summary>
        /// Ruft eine allgemeine Beschreibung des Plugins ab.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Ruft die Plugin-Instanz ab.
        /// </summary>
        public IPlugin Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob das Plugins installiert ist.
        /// </summary>
        public bool IsInstalled
        {
            // This reflects Install and Uninstall only, not the probe instance created by the
            // constructor.
            get { return (instance != null); }
        }
        #endregion public properties

        #region internal methods

        /// <summary>
        /// Installiert das Plugin.
        /// </summary>
        internal void Install()
        {
            // Install is idempotent: repeated calls keep the existing instance.
            if (instance == null)
            {
                object o = Activator.CreateInstance(instanceType);
                instance = o as IPlugin;
            }
        }

        /// <summary>
        /// Deinstalliert das Plugin.
        /// </summary>
        internal void Uninstall()
        {
            // This only drops the reference. The plugin gets no callback and is not disposed.
            instance = null;
        }
        #endregion internal methods

        #region public methods

        /// <summary>
        /// Bestimmt, ob dieses PluginInfo und das angegebene Objekt identisch sind.
        /// </summary>
        /// <param name="obj">
        /// ComponentInfo oder NULL.
        /// </param>
        public override bool Equals(object obj)
        {
            bool equal = false;

            if (obj is PluginClass)
            {
                // Equality depends only on the implementing type. Two entries for the same type
                // loaded from different paths compare equal.
                equal = Equals((PluginClass)obj);
            }
            return equal;
        }

        /// <summary>
        /// Bestimmt, ob dieses PluginInfo und das angegebene plugin identisch sind.
        /// </summary>
        /// <param name="plugin">
        /// PluginInfo oder NULL.
        /// </param>
        public bool Equals(PluginClass plugin)
        {
            // plugin must not be null. The object overload filters null out through its is check.
            return instanceType.Equals(plugin.instanceType);
        }

        /// <summary>
        /// Gibt den Hashcode für diesen PluginInfo zurück.
        /// </summary>
        public override int GetHashCode()
        {
            // This matches Equals by hashing only the implementing type.
            return instanceType.GetHashCode();
        }

        /// <summary>
        /// Gibt einen <see cref="string">String</see> zurück, der dieses PluginInfo repräsentiert.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // For example: "VendorName=X,Version=1.0.1,IsInstalled=False".
            sb.AppendFormat("VendorName={0},", VendorName);
            sb.AppendFormat("Version={0},", Version);
            sb.AppendFormat("IsInstalled={0}", IsInstalled);

            return sb.ToString();
        }
        #endregion public methods
    }
    #endregion class PluginClass
}
