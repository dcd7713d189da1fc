using System;
using System.Windows;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// Looks resources up from a window: its own, then the application's.
    /// </summary>
    public sealed class ResourceProvider : IResourceProvider
    {
        private readonly FrameworkElement _element;

        public ResourceProvider(FrameworkElement element)
        {
            _element = element ?? throw new ArgumentNullException(nameof(element));
        }

        public object FindResource(object resourceKey)
        {
            return _element.TryFindResource(resourceKey);
        }
    }
}
