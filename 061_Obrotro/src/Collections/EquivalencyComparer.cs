namespace Obrotro.Collections
{
    /// <summary>
    /// Provides the default <see cref="IEquivalencyComparer{TLeft, TRight}" />.
    /// </summary>
    public static class EquivalencyComparer<TLeft, TRight>
    {
        /// <summary>
        /// Gets the default comparer, which finds no two values equivalent: without knowing how
        /// the types relate, an output can never be taken to still match its input, so it is
        /// always made again.
        /// </summary>
        public static IEquivalencyComparer<TLeft, TRight> Default { get; } = new NeverEquivalentComparer();

        private sealed class NeverEquivalentComparer : IEquivalencyComparer<TLeft, TRight>
        {
            public bool AreEquivalent(TLeft left, TRight right)
            {
                return false;
            }
        }
    }
}
