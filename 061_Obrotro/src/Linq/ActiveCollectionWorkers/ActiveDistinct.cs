using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Obrotro.Collections;

namespace Obrotro.Linq.ActiveCollectionWorkers
{
    /// <summary>
    /// An active implementation of Distinct().
    /// </summary>
    /// <typeparam name="T">The type of collection.</typeparam>
    internal class ActiveDistinct<T> : ReadOnlyObservableCollection<T>
    {
        private readonly IEnumerable<T> _source;
        private readonly IEqualityComparer<T> _comparer;
        private readonly CollectionItemWatcher<T> _collectionWatcher;
        /// <summary>
        /// One flag per source position; true where that item appears in the result as the first
        /// occurrence of its value.
        /// </summary>
        private readonly List<bool> _included = new List<bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDistinct{T}"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="comparer">The comparer.</param>
        public ActiveDistinct(IEnumerable<T> source, IEqualityComparer<T> comparer)
            : base(new ObservableCollection<T>())
        {
            _source = source;
            _comparer = comparer;
            _collectionWatcher = new CollectionItemWatcher<T>(source);
            _collectionWatcher.CollectionChanged += OnSourceCollectionChanged;
            _collectionWatcher.ItemPropertyChanged += OnItemPropertyChanged;
            AddItems(source, 0);
        }

        /// <summary>
        /// Called when [source collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // The moved block is removed without a fix-up and then re-added, and the
                    // fix-up inside AddItems rebuilds the result.
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count, false);
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count, true);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replaced item keeps its position, so only the inclusion flags and the
                    // stored values need rechecking.
                    FixUp();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    _included.Clear();
                    // A reset event carries no items, so the flags are rebuilt from the source
                    // itself.
                    AddItems((IEnumerable<T>)sender, 0);
                    break;
            }
        }

        /// <summary>
        /// Called when an item in the collection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ItemPropertyChangedEventArgs{T}"/> instance containing the event data.</param>
        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<T> e)
        {
            FixUp();
        }

        /// <summary>
        /// Fixes up the list.
        /// </summary>
        private void FixUp()
        {
            int index = 0;
            foreach (var item in _source)
            {
                // An item is included only when no earlier item compares equal to it, so the first
                // occurrence wins. This costs O(n²) per pass.
                bool included = (index == 0) || !_source.Take(index).Contains(item, _comparer);
                if (_included[index] != included)
                {
                    // DestIndex counts included items up to this position and runs before the flag
                    // changes, so for a newly included item it gives the slot just before it.
                    int destIndex = DestIndex(index);
                    if (included)
                    {
                        Items.Insert(destIndex + 1, item);
                    }
                    else
                    {
                        Items.RemoveAt(destIndex);
                    }
                    _included[index] = included;
                }
                else if (included)
                {
                    int destIndex = DestIndex(index);
                    // A kept item is rewritten when the source now holds a different value at that
                    // position.
                    if (!_comparer.Equals(item, Items[destIndex]))
                    {
                        Items[destIndex] = item;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Removes the items.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <param name="fixUp">if set to <c>true</c> [fix up].</param>
        private void RemoveItems(int index, int count, bool fixUp)
        {
            for (int i = 0; i < count; i++)
            {
                // Always index, since each RemoveAt on _included shifts the next removed item into
                // that slot.
                if (_included[index])
                {
                    Items.RemoveAt(DestIndex(index));
                }
                _included.RemoveAt(index);
            }
            if (fixUp)
            {
                FixUp();
            }
        }

        /// <summary>
        /// Adds the items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="startingIndex">The starting index.</param>
        private void AddItems(IEnumerable<T> items, int startingIndex)
        {
            // Each new position starts excluded, so FixUp sees a mismatch for every included item
            // and inserts it. The insert index stays fixed, which is fine because all the flags
            // are equal.
            items.ForEach(item => _included.Insert(startingIndex, false));
            FixUp();
        }

        /// <summary>
        /// Converts sourceIndex to a dest index.
        /// </summary>
        /// <param name="sourceIndex">The source index.</param>
        /// <returns></returns>
        private int DestIndex(int sourceIndex)
        {
            int destIndex = -1;
            for (int i = 0; i <= sourceIndex; i++)
            {
                if (_included[i])
                {
                    destIndex++;
                }
            }
            return destIndex;
        }
    }
}
