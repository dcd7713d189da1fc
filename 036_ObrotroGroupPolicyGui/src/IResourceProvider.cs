namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>Looks up the resources (templates, styles) that view models hand to their views.</summary>
    public interface IResourceProvider
    {
        /// <summary>The resource with the key; throws when there is none.</summary>
        object FindResource(object resourceKey);

        /// <summary>The resource with the key, or null when there is none.</summary>
        object TryFindResource(object resourceKey);
    }
}
