using System.Collections;
using System.Globalization;
using System.Collections.Generic;

namespace MelriNo.Globalization
{
    /// <summary>
    /// Manages a set of embedded component resources used by component localization.
    /// </summary>
    public static class ComponentResources
    {
        #region private fields

        /// <summary>
        /// Resourse Collection
        /// </summary>
        private static Dictionary<string, ComponentResourceClass> resources = new Dictionary<string, ComponentResourceClass>();
        #endregion private fields

        #region public methods

        /// <summary>
        /// Provides embedded resources for component localization used by the application.
        /// </summary>
        /// <param name="resource">The embedded resources to provide.</param>
        public static void Provide(ComponentResourceClass resource)
        {
            // Entries are keyed by resource base name. Providing a second instance with the same
            // base name replaces the first, even if it comes from another assembly.
            ComponentResources.resources[resource.ResourceName] = resource;
        }

        /// <summary>
        /// Removes embedded resources for component localization used by the application.
        /// </summary>
        /// <param name="resource">The embedded resources to remove.</param>
        public static void Remove(ComponentResourceClass resource)
        {
            // Removal goes by name, so it removes whatever instance is currently registered under
            // this base name, even if that is not this one.
            ComponentResources.resources.Remove(resource.ResourceName);
        }

        /// <summary>
        /// Retrieves the property values for the components of the given object using 
        /// the current UI culture.
        /// </summary>
        /// <param name="obj">The object to localize, which must implement the ILocalizable interface.</param>
        public static void Localize(ILocalizable obj)
        {
            // Objects whose resource name has not been provided are left unchanged without error.
            if (resources.ContainsKey(obj.ResourceName))
            {
                ComponentResourceClass resource = resources[obj.ResourceName];
                IList components = obj.GetComponents();

                // All components returned by the object share its Id and are distinguished by
                // their Name. The culture is always the current UI culture.
                resource.Localize(obj.Id, components, CultureInfo.CurrentUICulture);
            }
        }
        #endregion public methods
    }
}
