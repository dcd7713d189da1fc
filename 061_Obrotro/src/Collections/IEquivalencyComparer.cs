namespace Obrotro.Collections 
{
    /// <summary>
	/// Allows comparison at different levels and between different types
	/// </summary>
    public interface IEquivalencyComparer<TLeft, TRight> 
	{
        /// <summary>
        /// Left and right may be unrelated types; equivalence is implementation-defined.
        /// </summary>
        bool AreEquivalent(TLeft left, TRight right);
    }
}
