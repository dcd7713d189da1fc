namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// The code analysis embedded attribute
    /// </summary>
    sealed class EmbeddedAttribute : System.Attribute
    {}
}
