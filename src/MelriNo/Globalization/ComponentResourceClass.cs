using System;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace MelriNo.Globalization
{
    /// <summary>
    /// Represents a collection of embedded resources used by a component.
    /// </summary>
    public class ComponentResourceClass
    {
        #region private fields

        /// <summary>
        /// Component Resource Manager
        /// </summary>
        private ResourceManager resourceManager;
        #endregion private fields

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the ComponentResource class that can lookup resources in the 
        /// assembly of the caller.
        /// </summary>
        /// <param name="resourceName">The root name of the resources.</param>
        public ComponentResourceClass(string resourceName)
        {
            // GetCallingAssembly resolves to the assembly of the method that calls this
            // constructor directly. If a helper in another assembly constructs this class,
            // resources are looked up in that helper's assembly.
            Assembly assembly = Assembly.GetCallingAssembly();

            // resourceName must be the manifest root name of the embedded resources. A wrong name
            // only fails later, when GetResourceSet is called.
            this.resourceManager = new ResourceManager(resourceName, assembly);
        }
        #endregion public constructors

        #region public properties

        /// <summary>
        /// Gets the name of the resources.
        /// </summary>
        public string ResourceName
        {
            // This base name is the key under which ComponentResources registers and finds this
            // instance.
            get { return resourceManager.BaseName; }
        }
        #endregion public properties

        #region public methods

        /// <summary>
        /// Retrieves the property values for the component using the current UI culture.
        /// </summary>
        /// <param name="component">The component to localize.</param>
        public void Localize(object component)
        {
            // A null id and a null culture mean the key prefix comes only from the component's
            // Name, and the current UI culture is used.
            Localize(null, component, null);
        }

        /// <summary>
        /// Retrieves the property values for the named component using the current UI culture.
        /// </summary>
        /// <param name="id">The identifier of the component to localize.</param>
        /// <param name="component">The component to localize.</param>
        public void Localize(string id, object component)
        {
            Localize(id, component, null);
        }

        /// <summary>
        /// Retrieves the property values for the named component using the specified culture information.
        /// </summary>
        /// <param name="id">The identifier of the component to localize.</param>
        /// <param name="component">The component to localize.</param>
        /// <param name="culture">One CultureInfo that specifies the culture for which to retrieve the resource set. 
        /// Specify null to use the current UI culture.</param>
        public void Localize(string id, object component, CultureInfo culture)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            // With tryParents true, the lookup falls back through parent cultures to the neutral
            // resources. The returned set is that single culture's set. Keys missing from a more
            // specific set are not filled in from its parents.
            ResourceSet resourceSet = resourceManager.GetResourceSet(culture, true, true);

            // The enumerator is read in a single pass by InternalLocalize.
            InternalLocalize(id, component, resourceSet.GetEnumerator());
        }

        /// <summary>
        /// Retrieves the property values for the components contained in the given IList using the current 
        /// UI culture.
        /// </summary>
        /// <param name="components">An IList that contains the components to localize.</param>
        public void Localize(IList components)
        {
            Localize(null, components, null);
        }

        /// <summary>
        /// Retrieves the property values for the named components contained in the given IList using the 
        /// current UI culture.
        /// </summary>
        /// <param name="id">The identifier of the components to localize.</param>
        /// <param name="components">An IList that contains the components to localize.</param>
        public void Localize(string id, IList components)
        {
            Localize(id, components, null);
        }

        /// <summary>
        /// Retrieves the property values for the named components contained in the given IList using the
        /// specified culture information.
        /// </summary>
        /// <param name="id">The identifier of the components to localize.</param>
        /// <param name="components">An IList that contains the components to localize.</param>
        /// <param name="culture">One CultureInfo that specifies the culture for which to retrieve the resource set. 
        /// Specify null to use the current UI culture.</param>
        public void Localize(string id, IList components, CultureInfo culture)
        {
            if (components == null)
            {
                throw new ArgumentNullException("components");
            }

            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            ResourceSet resourceSet = resourceManager.GetResourceSet(culture, true, true);

            // Every component in the list shares the same id. The components are told apart only
            // by their own Name property.
            foreach (object component in components)
            {
                // A fresh enumerator is needed for each component because InternalLocalize reads
                // it to the end. Reusing one would leave every later component untouched.
                IDictionaryEnumerator enumerator = resourceSet.GetEnumerator();
                
                InternalLocalize(id, component, enumerator);
            }
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Performs the actual localization.
        /// </summary>
        /// <param name="id">The identifier of the components to localize.</param>
        /// <param name="component">An component that contains the resources to localize.</param>
        /// <param name="enumerator">The resource enumerator.</param>
        private static void InternalLocalize(string id, object component, IDictionaryEnumerator enumerator)
        {
            // TypeDescriptor properties are used here, so the property set is the one the
            // component model exposes, not just the reflected public properties.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
            // Components without a Name property, or with a null or empty Name, get a prefix built
            // from id alone. If id is empty too, the prefix is "" and every resource key is a
            // candidate.
            PropertyDescriptor property = properties["Name"];
            string name = null;

            if (property != null)
            {
                name = property.GetValue(component) as string;
            }
            string keyPrefix = GetKeyPrefix(id, name);

            while (enumerator.MoveNext())
            {
                // The cast assumes every resource key is a string.
                string key = (string)enumerator.Key;
                // For example, id "MainForm" and Name "okButton" give the prefix
                // "MainForm.okButton.". The key "MainForm.okButton.Text" then matches, and
                // "MainForm.cancel.Text" does not.
                if (key.StartsWith(keyPrefix))
                {
                    // The remainder must exactly match a top-level property name, since the
                    // collection indexer is case-sensitive. A remainder such as "Font.Size" finds
                    // no property and is skipped.
                    key = key.Substring(keyPrefix.Length);

                    property = properties[key];
                    // Keys naming unknown or read-only properties are ignored without error.
                    if ((property != null) && (property.IsReadOnly == false))
                    {
                        // No type conversion happens here. The resource value must already be
                        // assignable to the property type.
                        property.SetValue(component, enumerator.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the resource key prefix for the given component.
        /// </summary>
        /// <param name="id">The identifier of the parent.</param>
        /// <param name="name">The name identifier of the child.</param>
        /// <returns>The key prefix for the given component.</returns>
        private static string GetKeyPrefix(string id, string name)
        {
            // Each non-empty part is followed by a dot. For example, ("Dlg", "ok") gives
            // "Dlg.ok.", (null, "ok") gives "ok.", and (null, null) gives "".
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(id))
            {
                sb.Append(id);
                sb.Append('.');
            }
            if (!string.IsNullOrEmpty(name))
            {
                sb.Append(name);
                sb.Append('.');
            }
            return sb.ToString();
        }
        #endregion private methods
    }
}
