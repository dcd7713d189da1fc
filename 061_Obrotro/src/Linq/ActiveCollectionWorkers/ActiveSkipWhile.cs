/*
 * Keeps a live view of a source sequence with its leading run of predicate-passing items dropped,
 * like Enumerable.SkipWhile. The view holds the source items from position _lastCutoff onward.
 * Each change handler first shifts either that cutoff or the view by the change, then calls
 * RecalculateCutoff. That method rescans the whole source and lets SetCutoff add or drop items at
 * the front of the view. Source edits, item property changes and expression changes all end in
 * that rescan, and each new cutoff is passed to the optional callback.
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
    internal class ActiveSkipWhile<T> : ReadOnlyObservableCollection<T>
    {
        private readonly IEnumerable<T> _source;
        private readonly Func<T, int, bool> _predicate;
        private readonly CollectionItemWatcher<T> _sourceCollectionWatcher;
        private readonly ExpressionWatcher _expressionWatcher;
        private readonly Action<int> _setCutoffCallback;

        /// <summary>
        /// Count of leading source items currently skipped, so view item k is source item k +
        /// _lastCutoff.
        /// </summary>
        private int _lastCutoff;

        private ActiveSkipWhile(IEnumerable<T> source, Expression expression, Func<T, int, bool> predicate, Action<int> setCutoffCallback)
            : base(new ObservableCollection<T>())
        {
            _source = source;
            _predicate = predicate;
            _setCutoffCallback = setCutoffCallback;

            _sourceCollectionWatcher = new CollectionItemWatcher<T>(source);
            _sourceCollectionWatcher.CollectionChanged += OnSourceCollectionChanged;
            _sourceCollectionWatcher.ItemPropertyChanged += (s, e) => RecalculateCutoff();

            _expressionWatcher = new ExpressionWatcher(expression);
            _expressionWatcher.ExpressionChanged += (s, e) => RecalculateCutoff();

            // With the cutoff at 0, this first counts the whole source as skipped. The rescan then
            // inserts everything from the first failing item onward.
            AddItems(source, 0);
        }

        public ActiveSkipWhile(IEnumerable<T> source, Expression<Func<T, int, bool>> expression, Action<int> setCutoffCallback)
            : this(source, expression, expression.Compile(), setCutoffCallback)
        { }

        public ActiveSkipWhile(IEnumerable<T> source, Expression<Func<T, bool>> expression, Action<int> setCutoffCallback)
            : this(source, expression, (item, index) => expression.Compile()(item), setCutoffCallback)
        { }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // The removal skips its rescan because AddItems runs one after the items are
                    // back.
                    RemoveItems(e.OldItems.Count, e.OldStartingIndex, false);
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems.Count, e.OldStartingIndex, true);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        // Turns the source position into a view position. A negative result means
                        // the item sits in the skipped prefix and nothing visible changes.
                        var index = e.OldStartingIndex + i - _lastCutoff;
                        if (index >= 0)
                        {
                            Items[index] = (T)e.NewItems[i];
                        }
                    }
                    RecalculateCutoff();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    _lastCutoff = 0;
                    AddItems(_source, 0);
                    break;
            }
        }

        private void AddItems(IEnumerable<T> items, int startingIndex)
        {
            // Items added at or before the cutoff are first counted as skipped, and the rescan
            // reinserts any that fail. For example, with cutoff 2 and a failing item added at
            // position 2, the cutoff becomes 3, the rescan returns 2, and SetCutoff inserts that
            // item at view position 0.
            if (startingIndex <= _lastCutoff)
            {
                _lastCutoff += items.Count();
            }
            else
            {
                foreach (var item in items)
                {
                    Items.Insert(startingIndex++ - _lastCutoff, item);
                }
            }
            RecalculateCutoff();
        }

        private void RemoveItems(int numItems, int startingIndex, bool recalculate)
        {
            // A removal starting at or before the cutoff is treated as coming from the skipped
            // prefix and only lowers the count.
            if (startingIndex <= _lastCutoff)
            {
                _lastCutoff -= numItems;
            }
            else
            {
                for (var i = 0; i < numItems; i++)
                {
                    Items.RemoveAt(startingIndex - _lastCutoff);
                }
            }

            if (recalculate)
            {
                RecalculateCutoff();
            }
        }

        private void RecalculateCutoff()
        {
            var index = 0;
            // The cutoff is the first position where the predicate fails, or the source count when
            // all pass, which empties the view.
            foreach (var item in _source)
            {
                if (!_predicate(item, index))
                {
                    SetCutoff(index);
                    return;
                }
                index++;
            }
            SetCutoff(index);
        }

        private void SetCutoff(int cutoff)
        {
            // A larger cutoff drops one item from the front of the view for each newly skipped
            // position.
            if (cutoff >= _lastCutoff)
            {
                // Delete items
                for (var i = _lastCutoff; i < cutoff; i++)
                {
                    Items.RemoveAt(0);
                }
            }
            else
            {
                // Add items
                int i = 0;
                // A smaller cutoff walks the source and inserts positions cutoff through
                // _lastCutoff - 1 at the front. For example, going from 5 to 2 inserts source
                // items 2, 3 and 4 at view positions 0, 1 and 2.
                foreach (var item in _source)
                {
                    if (i >= cutoff)
                    {
                        Items.Insert(i - cutoff, item);
                    }
                    i++;
                    if (i >= _lastCutoff)
                    {
                        break;
                    }
                }
            }
            // Stored only after the view changes, since both branches read the old value.
            _lastCutoff = cutoff;
            _setCutoffCallback?.Invoke(cutoff);
        }
    }
}
