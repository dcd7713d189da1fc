using System;

namespace Obrotro.Linq
{
    /// <summary>
    /// Provides data for the ItemPropertyChanged event.
    /// </summary>
    internal class ItemPropertyChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemPropertyChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        public ItemPropertyChangedEventArgs(T item, int index)
        {
            Item = item;
            Index = index;
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <value>The item.</value>
        public T Item
        {
            get; private set;
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get; private set;
        }
    }
}
