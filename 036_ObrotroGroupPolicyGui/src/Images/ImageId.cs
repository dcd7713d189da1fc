namespace Obrotro.GroupPolicy.Gui.Images
{
    /// <summary>The header images of the editor dialogs.</summary>
    public enum ImageId
    {
        Policy,
        Setting,
        Filter,
        FilterElement
    }
}
