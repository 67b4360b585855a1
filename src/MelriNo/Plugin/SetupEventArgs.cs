using System;

namespace MelriNo.Plugin
{
    /// <summary>
    /// Stellt Daten für das Ereignis bereit, das durch SetupEventHandler-Delegaten ausgelöst wird.
    /// </summary>
    public class SetupEventArgs : EventArgs
    {
        #region private fields

        /// <summary>
        /// Das zu setuppende Plugin.
        /// </summary>
        private PluginClass plugin;
        #endregion private fields

        #region public constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse SetupEventArgs mit dem angegebenen PluginInfo.
        /// </summary>
        /// <param name="plugin">
        /// Der für das Setup von Plugins verwendete PluginInfo.
        /// </param>
        public SetupEventArgs(PluginClass plugin)
        {
            // Null is rejected here so that event handlers can use Plugin without a null check.
            if (plugin == null)
            {
                throw new ArgumentNullException("plugin");
            }

            // This stores the reference itself, so handlers see and affect the live PluginClass,
            // including its installed state.
            this.plugin = plugin;
        }
        #endregion public constructors

        #region public properties

        /// <summary>
        /// Ruft den für das Setup von Plugins verwendeten PluginInfo ab.
        /// </summary>
        public PluginClass Plugin
        {
            get
            {
                return plugin;
            }
        }
        #endregion public properties
    }
}
