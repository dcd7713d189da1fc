/*
 * Maintains a sorted view of a source sequence that follows changes to the source and to its
 * items' properties. Order comes from a compiled key selector and a key comparer. The _map list
 * ties each source position to the position of the same item in the sorted items. Every insert,
 * removal or move keeps _map in step, with AddMap and RemoveMap shifting the affected sorted
 * indices through IncrementMap. When adding, items with equal keys are ordered by source position
 * by consulting the map. A source move only updates the map; replacements and property changes go
 * through UpdateItem, and a key expression change runs UpdateItem for every source item.
 */
namespace Obrotro.Linq.ActiveCollectionWorkers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;

    using Obrotro.Expressions;

    internal class ActiveOrderBy<TItem, TKey>
        : ReadOnlyObservableCollection<TItem>
    {
        #region Data

        private readonly ExpressionWatcher _sourceExpressionWatcher;
        private readonly CollectionItemWatcher<TItem> _collectionWatcher;

        private readonly Func<TItem, TKey> _keySelector;
        private readonly IComparer<TKey> _comparer;

        /// <summary>
        /// Indexed by source position, each entry holds that item's index in Items. For example,
        /// source [c, a, b] sorted by letter gives Items [a, b, c] and map [2, 0, 1].
        /// </summary>
        private readonly List<int> _map = new List<int>();

        private readonly IEnumerable<TItem> _source;

        #endregion

        public ActiveOrderBy(IEnumerable<TItem> source, Expression<Func<TItem, TKey>> expression, IComparer<TKey> comparer)
            : base(new ObservableCollection<TItem>())
        {
            _keySelector = expression.Compile();
            _source = source;
            _comparer = comparer;

            _sourceExpressionWatcher = new ExpressionWatcher(expression);
            _sourceExpressionWatcher.ExpressionChanged += (s, e) => this.UpdateAllItems();

            _collectionWatcher = new CollectionItemWatcher<TItem>(source);
            _collectionWatcher.CollectionChanged += this.OnSourceCollectionChanged;
            _collectionWatcher.ItemPropertyChanged += this.OnItemPropertyChanged;

            this.AddItems(source, 0);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddItems(e.NewItems.Cast<TItem>(), e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Move:
                    // When moving toward the front, successive items use successive indices. When
                    // moving toward the back, delta stays 0, because removing at oldIndex brings
                    // the next moved entry into that same slot.
                    bool incrementalShift = e.NewStartingIndex < e.OldStartingIndex;

                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        int delta = incrementalShift ? i : 0;

                        int oldIndex = e.OldStartingIndex + delta;
                        int newIndex = e.NewStartingIndex + delta;

                        int temp = _map[oldIndex];

                        // Only map entries move; Items is left as is because sorted order does not
                        // depend on source position.
                        _map.RemoveAt(oldIndex);
                        _map.Insert(newIndex, temp);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.RemoveItems(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Replace:

                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        this.UpdateItem((TItem)e.NewItems[i], e.NewStartingIndex + i, true);
                    }

                    break;

                // The items and the map are cleared together, then every item of the event sender
                // is re-added from source position 0.
                case NotifyCollectionChangedAction.Reset:
                    this.Items.Clear();
                    _map.Clear();

                    this.AddItems((IEnumerable<TItem>)sender, 0);
                    break;
            }
        }

        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<TItem> e)
        {
            // A property change never replaces the stored item; it only repositions the item if
            // its key moved.
            this.UpdateItem(e.Item, e.Index, false);
        }

        private void AddItems(IEnumerable<TItem> items, int startIndex)
        {
            // Keys of the current sorted items are computed once per call and kept in step with
            // each insert, so the binary search always runs over sorted keys.
            List<TKey> keySelectorResults = this.Items.Select(_keySelector).ToList();

            foreach (TItem item in items)
            {
                TKey itemKey = _keySelector(item);

                int binaryInsert = Array.BinarySearch(keySelectorResults.ToArray(), itemKey, _comparer);
                if (binaryInsert < 0)
                {
                    // When the key is absent, BinarySearch returns the complement of the insertion
                    // point. For example, searching for 3 in {1,2,4} gives ~2, which becomes 2.
                    binaryInsert = ~binaryInsert;
                }

                //
                // The BinarySearch will not find the first element with the same key
                // so we have to iterate from it back to the first
                // For example, BinarySearch<int>({ 0, 1, 1, 1, 2}, 1, Comparer) will find the second
                // element instead of the first so we need to iterate back to find the first
                //
                while (binaryInsert > 0
                    && _comparer.Compare(itemKey, keySelectorResults[binaryInsert - 1]) == 0
                    && this.ReverseMap(binaryInsert - 1) >= startIndex)
                {
                    --binaryInsert;
                }

                //
                // Adding keys/items (like from Reset) may encounter conflicts where
                // the new element definitely should/shouldn't be inserted before an
                // existing element having the same key.  In this case, we use the
                // mapping to determine if it comes before (doesn't need incrementing)
                // otherwise we keep incrementing through the elements.
                //
                while (binaryInsert < this.Items.Count
                    && _comparer.Compare(itemKey, keySelectorResults[binaryInsert]) == 0
                    && this.ReverseMap(binaryInsert) < startIndex)
                {
                    ++binaryInsert;
                }

                // Items and the key list are inserted at the same index, so later searches in the
                // same batch see the new key.
                this.Items.Insert(binaryInsert, item);
                keySelectorResults.Insert(binaryInsert, itemKey);

                // startIndex++ gives each following item the next source position. AddMap shifts
                // every sorted index at or past binaryInsert up by one before recording the new
                // entry.
                this.AddMap(startIndex++, binaryInsert);
            }
        }

        /// <summary>
        /// A linear search that turns a sorted position back into its source position, returning -1
        /// if no source entry points there.
        /// </summary>
        private int ReverseMap(int index)
        {
            return _map.IndexOf(index);
        }

        private void RemoveItems(int startIndex, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                // _map[startIndex] is read again on each pass, because RemoveMap deletes that
                // entry and shifts the following source entries down into it.
                int destIndex = _map[startIndex];

                this.Items.RemoveAt(destIndex);
                this.RemoveMap(startIndex);
            }
        }

        private void UpdateItem(TItem item, int sourceIndex, bool replaceIfSame)
        {
            // The item's current position in Items.
            int sourceDestinationIndex = _map[sourceIndex];

            TKey itemKey = _keySelector(item);

            List<TKey> keySelectorResults = this.Items.Select(_keySelector).ToList();

            //
            // Pretend the item has been removed
            //
            keySelectorResults.RemoveAt(sourceDestinationIndex);

            // The search runs with the item's own key removed, so the result is where the item
            // belongs among the others. A result equal to its current position means order still
            // holds. Unlike AddItems, no tie-break by source position is applied here.
            int binaryInsert = Array.BinarySearch(keySelectorResults.ToArray(), itemKey, _comparer);
            if (binaryInsert < 0)
            {
                binaryInsert = ~binaryInsert;
            }

            if (binaryInsert == sourceDestinationIndex)
            {
                // No reordering necessary
                if (replaceIfSame)
                {
                    // For a replace with no change of position, the stored item is swapped in
                    // place.
                    this.Items[binaryInsert] = item;
                }

                return;
            }

            // binaryInsert was computed with the item already left out of the key list, so it is a
            // valid index after RemoveItems drops the old entry. AddMap then re-records the same
            // source index.
            if (replaceIfSame)
            {
                this.RemoveItems(sourceIndex, 1);
                this.Items.Insert(binaryInsert, item);
                this.AddMap(sourceIndex, binaryInsert);
            }
            else
            {
                ((ObservableCollection<TItem>)this.Items).Move(sourceDestinationIndex, binaryInsert);
                // The map is shifted as if the item were removed and reinserted, then its own
                // entry is set. For example, Items [x,b,c] with x moving to 2: decrementing gives
                // b 0 and c 1, nothing is at or above 2 to increment, and x is set to 2.
                this.IncrementMap(sourceDestinationIndex, -1);
                this.IncrementMap(binaryInsert, 1);
                _map[sourceIndex] = binaryInsert;
            }
        }

        /// <summary>
        /// Runs when the key expression changes. It walks the source in order so that the counter
        /// matches source indices, replacing each item through UpdateItem.
        /// </summary>
        private void UpdateAllItems()
        {
            int count = 0;

            foreach (TItem item in _source)
            {
                UpdateItem(item, count++, true);
            }
        }

        /// <summary>
        /// Adds increment to every sorted index at or above destIndex; smaller entries are
        /// untouched. For example, map [2,0,1] with IncrementMap(1, 1) becomes [3,0,2].
        /// </summary>
        private void IncrementMap(int destIndex, int increment)
        {
            for (int i = 0; i < _map.Count; ++i)
            {
                if (_map[i] >= destIndex)
                {
                    _map[i] += increment;
                }
            }
        }

        /// <summary>
        /// The shift comes first so that existing items at or after the new position move up. For
        /// example, map [1,0] with AddMap(2, 1) becomes [2,0] and then [2,0,1].
        /// </summary>
        private void AddMap(int sourceIndex, int destinationIndex)
        {
            this.IncrementMap(destinationIndex, 1);
            _map.Insert(sourceIndex, destinationIndex);
        }

        /// <summary>
        /// The inverse of AddMap: drop the source entry, then pull down every sorted index above
        /// the freed slot.
        /// </summary>
        private void RemoveMap(int sourceIndex)
        {
            int destinationIndex = _map[sourceIndex];
            _map.RemoveAt(sourceIndex);

            this.IncrementMap(destinationIndex, -1);
        }
    }
}
