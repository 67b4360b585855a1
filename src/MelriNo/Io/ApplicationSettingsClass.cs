namespace MelriNo.Io
{
    /// <summary>
    /// Stellt eine abstrakte Basisklasse dar, die eine Ini-Datei zur Speicherung von Applikationsdaten bereitstellt.
    /// </summary>
    public abstract class ApplicationSettings
    {

        /// <summary>
        /// <c>IniClass</c> - Objekt.
        /// </summary>
        protected static IniClass ini;

        /// <summary>
        /// Ruft die IniClass ab.
        /// </summary>
        public static IniClass Ini 
        {
            get
            {
                // This returns null until a derived class assigns the protected static field.
                // Being static, one value is shared by all derived classes.
                return ini;
            }
        }
    }
}
