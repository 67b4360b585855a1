namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// A strongly typed resource class for looking up localized strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Texts
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Texts()
        {
        }

        /// <summary>
        /// Gets the cached resource manager of this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("MelriNo.Dranerel.Device.Sections.Texts", typeof(Texts).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Gets or sets the culture used for the resource lookups.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Comment
        {
            get { return ResourceManager.GetString("Comment", resourceCulture); }
        }

        internal static string ConfigXmlFileNotFound
        {
            get { return ResourceManager.GetString("ConfigXmlFileNotFound", resourceCulture); }
        }

        internal static string ConfigXmlFileNotFound2
        {
            get { return ResourceManager.GetString("ConfigXmlFileNotFound2", resourceCulture); }
        }

        internal static string DranerelConfigurationFileHeader
        {
            get { return ResourceManager.GetString("DranerelConfigurationFileHeader", resourceCulture); }
        }

        internal static string HtmlErrorInternalRead
        {
            get { return ResourceManager.GetString("HtmlErrorInternalRead", resourceCulture); }
        }

        internal static string HtmlErrorInvalidCrc
        {
            get { return ResourceManager.GetString("HtmlErrorInvalidCrc", resourceCulture); }
        }

        internal static string HtmlErrorMissingCrc
        {
            get { return ResourceManager.GetString("HtmlErrorMissingCrc", resourceCulture); }
        }

        internal static string HtmlErrorSectionMismatch
        {
            get { return ResourceManager.GetString("HtmlErrorSectionMismatch", resourceCulture); }
        }

        internal static string HtmlErrorUnexpectedGroup
        {
            get { return ResourceManager.GetString("HtmlErrorUnexpectedGroup", resourceCulture); }
        }

        internal static string HtmlErrorUnsupportedGroup
        {
            get { return ResourceManager.GetString("HtmlErrorUnsupportedGroup", resourceCulture); }
        }

        internal static string NoYes
        {
            get { return ResourceManager.GetString("NoYes", resourceCulture); }
        }
    }
}
