using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Collections
{
    /// <summary>
    /// A key and the elements that share it.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TElement">The type of the elements.</typeparam>
    public sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        private readonly IList<TElement> _elements;

        /// <summary>
        /// Initializes a new instance of the <see cref="Grouping{TKey, TElement}" /> class.
        /// </summary>
        /// <param name="key">The key of the group.</param>
        /// <param name="elements">The elements of the group; copied.</param>
        public Grouping(TKey key, IEnumerable<TElement> elements)
        {
            Key = key;
            _elements = elements.ToList();
        }

        public TKey Key { get; }

        public IEnumerator<TElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
