using System.Windows;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// Wrapper class around a FrameworkElement instance.
    /// </summary>
    public sealed class ResourceProvider : IResourceProvider
    {
        /// <summary>
        /// The one and only argument CTOR
        /// </summary>
        /// <param name="frameworkElement">The parent UI element that has a set of Resources</param>
        public ResourceProvider(FrameworkElement frameworkElement)
        {
            // The element is not checked here; a null element fails on the first lookup.
            FrameworkElement = frameworkElement;
        }

        public object FindResource(object resourceKey)
        {
            // Throws when the key is not found in the element's resource lookup; use
            // TryFindResource to get null instead.
            return FrameworkElement.FindResource(resourceKey);
        }
        
        public object TryFindResource(object resourceKey)
        {
            return FrameworkElement.TryFindResource(resourceKey);
        }
        
        private FrameworkElement FrameworkElement { get; set; }
    }
}
