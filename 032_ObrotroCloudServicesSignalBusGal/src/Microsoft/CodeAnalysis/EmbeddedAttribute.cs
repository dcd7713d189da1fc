/*
 * Declares an attribute class with no members beyond a parameterless constructor.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
        public EmbeddedAttribute() : base()
        {
        }
    }
}
