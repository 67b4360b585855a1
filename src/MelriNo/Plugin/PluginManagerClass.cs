using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MelriNo.Plugin
{
    /// <summary>
    /// Stellt einen Manager für Plugins bereit.
    /// </summary>
    public class PluginManagerClass
    {
        #region private fields
        private List<PluginClass> installedPlugins = new List<PluginClass>();
        private List<PluginClass> availablePlugins = new List<PluginClass>();
        private List<string> pluginSearchPaths = new List<string>();
        private List<Type> supportedPluginTypes = new List<Type>();
        private bool autoSetupEnabled;
        #endregion private fields

        #region public events
        /// <summary>
        /// Tritt ein, sobald ein Plugin installiert wird.
        /// </summary>
        public event SetupEventHandler PluginInstalled;

        /// <summary>
        /// Tritt ein, sobald die Installation eines Plugins aufgehoben wird.
        /// </summary>
        public event SetupEventHandler PluginUninstalled;
        #endregion public events

        #region public properties
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob die Installation der Plugins automatisch vom PluginManager
        /// verwaltet wird oder ob das Laden und entfernen der Plugins manuell erfolgen muss.
        /// </summary>
        public bool IsAutoSetupEnabled
        {
            // Changing this installs or uninstalls nothing at once; it affects the next Refresh
            // and makes manual Install and Uninstall throw.
            get { return autoSetupEnabled; }
            set { autoSetupEnabled = value; }
        }

        /// <summary>
        /// Ruft eine Liste der Pfade ab, von denen Plugins geladen werden können.
        /// </summary>
        public IList<string> PluginSearchPaths
        {
            // Live, mutable list; changes take effect at the next Refresh.
            get { return pluginSearchPaths; }
        }

        /// <summary>
        /// Ruft die Liste der von diesem Manager unterstützten Plugin-Schnittstellen ab.
        /// </summary>
        public IList<Type> SupportedPluginTypes
        {
            // An empty list means every type found is accepted.
            get { return supportedPluginTypes; }
        }

        /// <summary>
        /// Ruft die Anzahl der installierten Plugins ab.
        /// </summary>
        public int InstalledPluginCount
        {
            get { return installedPlugins.Count; }
        }

        /// <summary>
        /// Ruft die Pluginliste der installierten Plugins ab.
        /// </summary>
        public IList<PluginClass> InstalledPlugins
        {
            // A read-only wrapper over the live list, so it reflects later installs and removals.
            get { return installedPlugins.AsReadOnly(); }
        }

        /// <summary>
        /// Ruft die Liste der verfügbaren Plugins ab.
        /// </summary>
        public IList<PluginClass> AvailablePlugins
        {
            get { return availablePlugins.AsReadOnly(); }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Durchsucht alle Plugin-Verzeichnisse nach Plugins, die an den Host geladen werden können. 
        /// Gelangt das Plugin an den Host, tritt ein <see cref="PluginInstalled"> Plugin Install Ereignis </see> auf.
        /// </summary>
        public void Refresh()
        {
            List<PluginClass> found = new List<PluginClass>();

            foreach (string path in pluginSearchPaths)
            {
                Search(path, found);
            }
            // Removals are collected first because availablePlugins cannot be modified while it is
            // being enumerated.
            List<PluginClass> remove = new List<PluginClass>();

            foreach (PluginClass plugin in availablePlugins)
            {
                // Contains and Remove rely on PluginClass equality; a plugin still found is taken
                // out of found so only new ones remain for the loop below.
                if (found.Contains(plugin))
                {
                    found.Remove(plugin);
                }
                else
                {
                    remove.Add(plugin);
                }
            }
            foreach (PluginClass removed in remove)
            {
                // With auto setup a vanished plugin is uninstalled and the event raised before it
                // leaves the available list; without it, only the available list changes.
                if (autoSetupEnabled)
                {
                    removed.Uninstall();
                    installedPlugins.Remove(removed);
                    OnUninstalled(removed);
                }
                availablePlugins.Remove(removed);
            }
            // Whatever remains in found is new; it is installed only with auto setup.
            foreach (PluginClass added in found)
            {
                availablePlugins.Add(added);
                if (autoSetupEnabled)
                {
                    added.Install();
                    installedPlugins.Add(added);
                    OnInstalled(added);
                }
            }
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Determines if the pluin class is supported by this plugin manager
        /// </summary>
        private bool IsSupported(PluginClass plugin)
        {
            bool supported = true;

            // No supported types configured means everything is supported.
            if (supportedPluginTypes.Count > 0)
            {
                supported = supportedPluginTypes.Contains(plugin.PluginType);
            }
            return supported;
        }

        /// <summary>
        /// Durchsucht einen angegebenen Pfad nach Plugins, die an den Host geladen werden können.
        /// </summary>
        /// <param name="path">
        /// Der Pfad, der durchsucht werden soll.
        /// </param>
        private void Search(string path, IList<PluginClass> list)
        {
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                // Only the top level of each path is searched, and only files matching *.dll.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.dll"))
                {
                    try
                    {
                        // A file that fails to load or to list its exported types is skipped by
                        // the catch below, as is a path that does not exist.
                        Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);

                        foreach (Type type in assembly.GetExportedTypes())
                        {
                            try
                            {
                                // A type for which PluginClass throws ArgumentException is
                                // skipped; any other exception abandons the rest of that file.
                                PluginClass plugin = new PluginClass(fileInfo.FullName, type);

                                bool supported = IsSupported(plugin);
                                // Duplicates across files or search paths are kept out through
                                // PluginClass equality.
                                bool add = (list.Contains(plugin) == false);

                                if ((supported == true) && (add == true))
                                {
                                    list.Add(plugin);
                                }
                            }
                            catch (ArgumentException)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ruft das Plugin anhand des Namens der Instanz ab.
        /// </summary>
        /// <param name="instanceTypeName">Name der Instanz.</param>
        /// <returns>PluginClass oder <code>NULL</code>.</returns>
        public PluginClass GetPlugin(string instanceTypeName)
        {
            PluginClass p = null;

            // Matches the simple type name, not the namespace-qualified one; the first available
            // plugin with that name wins, and null is returned when none matches.
            foreach (PluginClass c in availablePlugins)
            {
                if (c.InstanceType.Name == instanceTypeName)
                {
                    p = c;
                    break;
                }
            }
            return p;
        }

        /// <summary>
        /// Ruft das Plugin anhand der Instanz ab.
        /// </summary>
        /// <param name="instanceType">Instanz</param>
        /// <returns>PluginClass oder <code>NULL</code>.</returns>
        public PluginClass GetPlugin(Type instanceType)
        {
            return GetPlugin(instanceType.Name);
        }
        
        /// <summary>
        /// Installiert ein Plugin.
        /// </summary>
        /// <param name="plugin">
        /// Die Plugininformationen, die das zu installierende Plugin spezifizieren.
        /// </param>
        public IPlugin Install(PluginClass plugin)
        {
            // With auto setup, Refresh owns installation, so manual calls are rejected.
            if (autoSetupEnabled)
            {
                throw new NotSupportedException();
            }

            // Installing an already installed plugin changes nothing and raises no event, but
            // still returns its instance.
            if (plugin.IsInstalled == false)
            {
                plugin.Install();
                installedPlugins.Add(plugin);

                OnInstalled(plugin);
            }
            // Rueckgabe der Instanz
            return plugin.Instance;
        }

        /// <summary>
        /// Entfernt die Installation eines Plugins.
        /// </summary>
        /// <param name="plugin">
        /// Die Plugininformationen, die das zu deinstallierende Plugin spezifizieren.
        /// </param>
        public void Uninstall(PluginClass plugin)
        {
            if (autoSetupEnabled)
            {
                throw new NotSupportedException();
            }

            // Uninstalling a plugin that is not installed does nothing.
            if (plugin.IsInstalled == true)
            {
                plugin.Uninstall();
                installedPlugins.Remove(plugin);

                OnUninstalled(plugin);
            }
        }

        /// <summary>
        /// Löst das <see cref="PluginInstalled"/>-Ereignis aus.
        /// </summary>
        /// <param name="plugin">
        /// Das installierte Plugin.
        /// </param>
        protected void OnInstalled(PluginClass plugin)
        {
            // Handlers run synchronously, before Refresh, Install or Uninstall continues.
            if (PluginInstalled != null)
            {
                PluginInstalled(this, new SetupEventArgs(plugin));
            }
        }

        /// <summary>
        /// Löst das <see cref="PluginUninstalled"/>-Ereignis aus.
        /// </summary>
        /// <param name="plugin">
        /// Das deinstallierte Plugin.
        /// </param>
        protected void OnUninstalled(PluginClass plugin)
        {
            if (PluginUninstalled != null)
            {
                PluginUninstalled(this, new SetupEventArgs(plugin));
            }
        }
        #endregion private methods
    }
}
