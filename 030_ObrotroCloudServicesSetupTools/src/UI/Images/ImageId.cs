namespace Obrotro.CloudServices.SetupTools.UI.Images
{
    /// <summary>
    /// Identifies an image that a dialog shows next to its header.
    /// </summary>
    public enum ImageId
    {
        Publish
    }
}
