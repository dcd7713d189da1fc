/*
 * Keeps a live filtered view of a source collection, like Enumerable.Where. Items are re-evaluated
 * when the collection changes, when an item property changes, or when the watched expression
 * changes. _included holds one flag per source position recording whether that item currently
 * passes. DestIndex turns a source position into a view position by counting set flags up to it.
 * Every handler keeps flags and view in step, setting a flag before inserting and clearing it
 * after removing, so DestIndex always counts the item being inserted or removed.
 */
using Obrotro.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;

namespace Obrotro.Linq.ActiveCollectionWorkers
{
    internal class ActiveWhere<T> : ReadOnlyObservableCollection<T>
    {
        private readonly CollectionItemWatcher<T> _collectionWatcher;
        private readonly ExpressionWatcher _expressionWatcher;
        private readonly Func<T, bool> _predicate;
        private readonly IEnumerable<T> _source;
        /// <summary>
        /// Parallel to the source, so entry k is true when source item k is in the view.
        /// </summary>
        private readonly List<bool> _included = new List<bool>();

        public ActiveWhere(IEnumerable<T> source, Expression<Func<T, bool>> expression)
            : base(new ObservableCollection<T>())
        {
            _expressionWatcher = new ExpressionWatcher(expression);
            _expressionWatcher.ExpressionChanged += (s, e) => UpdateAllItems();
            _predicate = expression.Compile();

            _collectionWatcher = new CollectionItemWatcher<T>(source);
            _collectionWatcher.CollectionChanged += OnSourceCollectionChanged;
            _collectionWatcher.ItemPropertyChanged += OnItemPropertyChanged;

            _source = source;

            AddItems(source, 0);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    {
                        // For a move toward the front, the target view slot must count only
                        // included items before the new source position. That is DestIndex of the
                        // previous position plus one, and DestIndex(-1) gives -1, so position 0
                        // maps to slot 0.
                        var reverse = e.NewStartingIndex < e.OldStartingIndex;
                        var oldDestIndex = DestIndex(e.OldStartingIndex);
                        var newDestIndex = reverse ? DestIndex(e.NewStartingIndex - 1) + 1 : DestIndex(e.NewStartingIndex);
                        var adjust_by = 0;
                        for (var i = 0; i < e.OldItems.Count; i++)
                        {
                            // Only passing items have a view entry to move, and nothing moves when
                            // both view slots agree.
                            if (oldDestIndex != newDestIndex && _predicate((T)e.OldItems[i]))
                            {
                                // In a backward move, each further item lands one slot after the
                                // previous one, so the moved block keeps its order.
                                var off = reverse ? adjust_by : 0;
                                ((ObservableCollection<T>)Items).Move(oldDestIndex + off, newDestIndex + off);
                                adjust_by++;
                            }

                            // Fix include map
                            var include = _included[e.OldStartingIndex];
                            // The flag travels with its item so later DestIndex calls see the new
                            // order.
                            _included.RemoveAt(e.OldStartingIndex);
                            _included.Insert(e.NewStartingIndex + i, include);
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        var old_item = (T)e.OldItems[i];
                        var new_item = (T)e.NewItems[i];
                        var old_pass = _predicate(old_item);
                        var new_pass = _predicate(new_item);
                        // Each old/new pass combination is handled separately. When neither
                        // passes, only the source changed and the view stays as it is.
                        if (old_pass && new_pass)
                        {
                            // The lookup uses this item's own source position, whose earlier flags
                            // are current.
                            var dest = DestIndex(e.OldStartingIndex + i);
                            Items[dest] = new_item;

                        }
                        else if (old_pass)
                        {
                            // The view entry is removed while its flag is still set, so DestIndex
                            // still points at it.
                            var dest = DestIndex(e.OldStartingIndex + i);
                            Items.RemoveAt(dest);
                            _included[e.OldStartingIndex + i] = false;
                        }
                        else if (new_pass)
                        {
                            // The flag is set first so DestIndex counts the new item and returns
                            // its own slot.
                            _included[e.NewStartingIndex + i] = true;
                            var dest = DestIndex(e.NewStartingIndex + i);
                            Items.Insert(dest, new_item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    _included.Clear();
                    // Rebuilds flags and view from scratch by enumerating the event sender.
                    AddItems((IEnumerable<T>)sender, 0);
                    break;
            }
        }

        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<T> e)
        {
            // e.Index is the item's source position, which indexes _included directly.
            UpdateItem(e.Item, e.Index);
        }

        private void RemoveItems(int index, int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Later items shift down after each removal, so the same index is checked on every
                // pass.
                if (_included[index])
                {
                    Items.RemoveAt(DestIndex(index));
                }
                _included.RemoveAt(index);
            }
        }

        private void AddItems(IEnumerable<T> items, int startingIndex)
        {
            var i = 0;
            foreach (var item in items)
            {
                var index = startingIndex + i++;

                var include = _predicate(item);
                // For example, flags [T, F, T] plus a passing item added at 1 become [T, T, F, T].
                // DestIndex(1) is then 1, so the item lands between the two existing view items.
                _included.Insert(index, include);
                if (include)
                {
                    Items.Insert(DestIndex(index), item);
                }
            }
        }

        private void UpdateAllItems()
        {
            var i = 0;
            // Walks _source by position, which relies on _source and _included having the same
            // length and order.
            foreach (var item in _source)
                UpdateItem(item, i++);
        }

        private void UpdateItem(T item, int index)
        {
            var pass = _predicate(item);
            // Nothing happens when the pass result has not changed.
            if (_included[index] != pass)
            {
                if (_included[index])
                {
                    Items.RemoveAt(DestIndex(index));
                    _included[index] = false;
                }
                else if (pass)
                {
                    _included[index] = true;
                    Items.Insert(DestIndex(index), item);
                }
            }
        }

        /// <summary>
        /// Returns the count of set flags at positions 0 through sourceIndex, minus one. That is
        /// the item's own view slot when its flag is set, otherwise the slot of the nearest
        /// included item before it. The result is -1 when there is none.
        /// </summary>
        private int DestIndex(int sourceIndex)
        {
            var destIndex = -1;
            for (var i = 0; i <= sourceIndex; i++)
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
