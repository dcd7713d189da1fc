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
    /// An active implementation of Except().
    /// </summary>/// <typeparam name="T">The type of collection.</typeparam>
    internal class ActiveExcept<T> : ReadOnlyObservableCollection<T>
    {
        private readonly IEnumerable<T> _list;
        private readonly IEnumerable<T> _except;
        private readonly IEqualityComparer<T> _comparer;
        private readonly CollectionItemWatcher<T> _listWatcher;
        private readonly CollectionItemWatcher<T> _exceptWatcher;
        
        /// <summary>
        /// Indicates which _list items are in the result.
        /// </summary>
        private readonly List<bool> _included = new List<bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveExcept{T}" /> class.
        /// </summary>
        /// <param name="list">The incoming list.</param>
        /// <param name="except">The except list.</param>
        /// <param name="comparer">The comparer.</param>
        public ActiveExcept(IEnumerable<T> list, IEnumerable<T> except, IEqualityComparer<T> comparer)
            : base(new ObservableCollection<T>())
        {
            _list = list;
            _except = except;
            _comparer = comparer;
            _listWatcher = new CollectionItemWatcher<T>(list);
            _listWatcher.CollectionChanged += OnSourceCollectionChanged;
            _listWatcher.ItemPropertyChanged += OnItemPropertyChanged;
            _exceptWatcher = new CollectionItemWatcher<T>(except);
            _exceptWatcher.CollectionChanged += OnExceptCollectionChanged;
            _exceptWatcher.ItemPropertyChanged += OnItemPropertyChanged;
            // Both lists are watched, but only list positions are tracked. Any change to the
            // except list triggers a full recheck.
            AddItems(list, 0);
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
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count, false);
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count, true);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count, false);
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    _included.Clear();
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
        /// Called when [except collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnExceptCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes to the except list never change list positions, so rechecking inclusion is
            // enough.
            FixUp();
        }

        /// <summary>
        /// Adjusts the items to reflect the results of Except().
        /// </summary>
        private void FixUp()
        {
            int index = 0;
            foreach (var item in _list)
            {
                // Each list item is checked against the except list on its own, so duplicates
                // within the list are all kept. This differs from Enumerable.Except.
                bool included = !_except.Contains(item, _comparer);
                if (_included[index] != included)
                {
                    int destIndex = DestIndex(index);
                    if (included)
                    {
                        // DestIndex is taken before the flag is set, so the item goes right after
                        // the previous included item.
                        Items.Insert(destIndex + 1, item);
                    }
                    else
                    {
                        Items.RemoveAt(destIndex);
                    }
                    _included[index] = included;
                }
                index++;
            }
        }

        /// <summary>
        /// Removes items from the result.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <param name="fixUp">if set to <c>true</c> [fix up].</param>
        private void RemoveItems(int index, int count, bool fixUp)
        {
            for (int i = 0; i < count; i++)
            {
                // Always index, since each RemoveAt shifts the next removed item into that slot.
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
        /// Adds items to the result.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="startingIndex">The starting index.</param>
        private void AddItems(IEnumerable<T> items, int startingIndex)
        {
            // New positions start excluded so FixUp inserts those that qualify at their correct
            // place.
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
