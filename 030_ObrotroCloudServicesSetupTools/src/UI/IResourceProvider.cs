namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// Looks up the resources (styles, templates, brushes) that a view uses.
    /// </summary>
    public interface IResourceProvider
    {
        /// <summary>
        /// Returns the resource with the given key, or null when there is none.
        /// </summary>
        object FindResource(object resourceKey);
    }
}
