/*
 * Keeps a read-only observable list equal to list1 followed by list2, and updates it in place as
 * either source raises change events. Two collection watchers forward each source's changes to its
 * own handler, which turns the source index into a result index. list1 indices map directly; list2
 * indices are shifted by the count of list1 items. That count is the one piece of state both
 * handlers share, so list1's handler must keep it current on every add, remove and reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Obrotro.Collections;

namespace Obrotro.Linq.ActiveCollectionWorkers
{
    /// <summary>
    /// An active implementation of Concat().
    /// </summary>
    /// <typeparam name="T">The type of collection.</typeparam>
    internal class ActiveConcat<T> : ReadOnlyObservableCollection<T>
    {
        /// <summary>
        /// Read again by the list1 reset handler to rebuild list1's part from the source's current
        /// contents.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Without this, chaining Active* commands does not work.")]
        private readonly IEnumerable<T> _list1;
        /// <summary>
        /// Read again by the list2 reset handler to rebuild list2's part.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Without this, chaining Active* commands does not work.")]
        private readonly IEnumerable<T> _list2;
        /// <summary>
        /// The source's event holds only a weak reference to the watcher, so this field keeps the
        /// watcher alive; without it, the watcher could be collected and updates would stop.
        /// </summary>
        private readonly CollectionWatcher<T> _collectionWatcher1;
        private readonly CollectionWatcher<T> _collectionWatcher2;
        /// <summary>
        /// Boundary between the two parts: Items[0 .. n) mirror list1 and Items[n .. Count) mirror
        /// list2. With list1 = {a,b} and list2 = {c}, n is 2 and c sits at index 2.
        /// </summary>
        private int _numItemsInList1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveConcat{T}"/> class.
        /// </summary>
        /// <param name="list1">The source list1.</param>
        /// <param name="list2">The source list2.</param>
        public ActiveConcat(IEnumerable<T> list1, IEnumerable<T> list2)
            : base(new ObservableCollection<T>())
        {
            _list1 = list1;
            _list2 = list2;
            _collectionWatcher1 = new CollectionWatcher<T>(list1);
            _collectionWatcher1.CollectionChanged += OnList1CollectionChanged;
            _collectionWatcher2 = new CollectionWatcher<T>(list2);
            _collectionWatcher2.CollectionChanged += OnList2CollectionChanged;
            list1.ForEach(x => Items.Add(x));
            // Read after list1 is copied and before list2 is appended, so it counts list1's items
            // only.
            _numItemsInList1 = Items.Count;
            list2.ForEach(x => Items.Add(x));
        }

        /// <summary>
        /// Called when [list1 collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnList1CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items of list1 start at result index 0, so its source indices need no
                    // offset.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Items.Insert(e.NewStartingIndex + i, (T)e.NewItems[i]);
                        // Each added list1 item pushes list2's part one slot right, so the
                        // boundary moves with it.
                        _numItemsInList1++;
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        ((ObservableCollection<T>)Items).Move(e.OldStartingIndex + i,
                                                              e.NewStartingIndex + i);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // Removed items are contiguous and each removal shifts the rest down, so
                        // the same index is removed on every pass.
                        Items.RemoveAt(e.OldStartingIndex);
                        // Keeps the boundary in step so later list2 events still map to the right
                        // indices.
                        _numItemsInList1--;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // A replace keeps the count the same, so the boundary is left unchanged.
                        Items[e.OldStartingIndex + i] = (T)e.NewItems[i];
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Removes only the first _numItemsInList1 items, so list2's part stays. The
                    // new contents of list1 are then read back in ahead of list2's part.
                    for (int i = 0; i < _numItemsInList1; i++)
                    {
                        Items.RemoveAt(0);
                    }
                    _numItemsInList1 = 0;
                    // The post-increment puts each item at the current end of list1's part and
                    // counts it. For example, with two items, the first goes to index 0 and the
                    // second to index 1, leaving the count at 2.
                    _list1.ForEach(x => Items.Insert(_numItemsInList1++, x));
                    break;
            }
        }

        /// <summary>
        /// Called when [list2 collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnList2CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // Offsets by list1's length. If list1 holds 3 items, an add at list2 index
                        // 0 is inserted at result index 3.
                        Items.Insert(e.NewStartingIndex + i + _numItemsInList1, (T)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        ((ObservableCollection<T>)Items).Move(
                            e.OldStartingIndex + i + _numItemsInList1,
                            e.NewStartingIndex + i + _numItemsInList1);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // Same-index removal as in list1's handler, shifted past list1's part.
                        Items.RemoveAt(e.OldStartingIndex + _numItemsInList1);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        Items[e.OldStartingIndex + i + _numItemsInList1] = (T)e.NewItems[i];
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Removes everything after list1's part, then appends list2's current
                    // items.
                    while (Items.Count > _numItemsInList1)
                    {
                        // Each removal shifts the remainder down, so the first list2 slot is
                        // removed until only list1's part is left.
                        Items.RemoveAt(_numItemsInList1);
                    }
                    // Appending is correct here because list2's part always ends the list.
                    _list2.ForEach(x => Items.Add(x));
                    break;
            }
        }
    }
}
