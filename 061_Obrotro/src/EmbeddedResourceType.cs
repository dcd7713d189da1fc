namespace Obrotro
{
    /// <summary>
    /// Specifies the kind of data an embedded resource holds.
    /// </summary>
    public enum EmbeddedResourceType
    {
        Icon
    }
}
