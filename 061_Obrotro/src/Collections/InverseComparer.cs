using System.Collections.Generic;

namespace Obrotro.Collections
{
    /// <summary>
    /// Compares in the reverse order of another comparer.
    /// </summary>
    /// <typeparam name="T">The type of objects to compare.</typeparam>
    public sealed class InverseComparer<T> : IComparer<T>
    {
        private readonly IComparer<T> _comparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="InverseComparer{T}" /> class.
        /// </summary>
        /// <param name="comparer">
        /// The comparer whose order is reversed; null means <see cref="Comparer{T}.Default" />.
        /// </param>
        public InverseComparer(IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public int Compare(T x, T y)
        {
            // The arguments are swapped rather than the result negated, which would overflow
            // for int.MinValue.
            return _comparer.Compare(y, x);
        }
    }
}
