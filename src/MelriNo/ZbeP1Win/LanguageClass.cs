using MelriNo.Io;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The memory class for the language selection.
    /// </summary>
    public class LanguageClass
    {
        protected string uiLanguageCode;

        protected string caption;

        /// <summary>
        /// Creates the language class by the ui language code.
        /// </summary>
        /// <param name="languageCode">The language code (see http://msdn.microsoft.com/de-de/library/ee825488.aspx)</param>
        /// <returns>Returns the instance of the language class.</returns>
        public static LanguageClass CreateByLanguageCode(string languageCode)
        {
            LanguageClass item = null;

            // Only "de-DE" and "en-US" match exactly. Every other code is mapped to one of these
            // two, so the stored code is always one the dialog lists.
            switch (languageCode)
            {
                case "de-DE":
                    item = new LanguageClass(Texts.LanguageGerman, languageCode);
                    break;
                 
                case "en-US":
                    item = new LanguageClass(Texts.LanguageEnglish, languageCode);
                    break;
                
                default:

                    // A case-sensitive substring test, so "en-GB" becomes "en-US" while "EN-GB"
                    // falls back to German.
                    if (languageCode.Contains("en"))
                    {
                        item = new LanguageClass(Texts.LanguageEnglish, "en-US");
                    }
                    else
                    {
                        item = new LanguageClass(Texts.LanguageGerman, "de-DE");
                    }

                    break;
            }

            return item;
        }

        /// <summary>
        /// Creates the language class.
        /// </summary>
        /// <param name="uiLanguageCode">The ui language code.</param>
        /// <param name="caption">The caption which is visible in the language selection dialog.</param>
        public LanguageClass(string caption, string uiLanguageCode)
        {
            this.caption = caption;
            this.uiLanguageCode = uiLanguageCode;
        }

        /// <summary>
        /// Gets the ui language code.
        /// </summary>
        /// <returns>The ui language code (something like de-DE).</returns>
        public string GetUiLanguageCode()
        {
            return uiLanguageCode;
        }

        /// <summary>
        /// Converts the instance to a string.
        /// </summary>
        /// <returns>The caption of the language list item.</returns>
        public override string ToString()
        {
            return caption;
        }

        /// <summary>
        /// SelectSection must come before the write. CreateFromApplicationSettings reads the same
        /// section and key.
        /// </summary>
        public void WriteToApplicationSettings()
        {
            MelriNo.Io.ApplicationSettings.Ini.SelectSection("CurrentLanguage");
            MelriNo.Io.ApplicationSettings.Ini.WriteString("LanguageCode", uiLanguageCode);
        }

        public static LanguageClass CreateFromApplicationSettings()
        {
            MelriNo.Io.ApplicationSettings.Ini.SelectSection("CurrentLanguage");

            // When no code is stored, the default goes through the same fallback, so a
            // LanguageClass is always returned.
            string id = MelriNo.Io.ApplicationSettings.Ini.ReadString("LanguageCode", "");

            return CreateByLanguageCode(id);
        }
    }
}
