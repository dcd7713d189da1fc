/*
 * Keeps a live view of the leading run of source items that pass a predicate, like
 * Enumerable.TakeWhile. The view holds exactly the first _lastCutoff source items at the same
 * positions, so source and view indexes agree below the cutoff. Each change handler edits items
 * inside that prefix in place, then calls RecalculateCutoff. That method rescans the whole source
 * for the first failing item and has SetCutoff trim or extend the tail of the view. Property and
 * expression changes go straight to the rescan, and every new cutoff is passed to the optional
 * callback.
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
    internal class ActiveTakeWhile<T> : ReadOnlyObservableCollection<T>
    {
        private readonly IEnumerable<T> _source;
        private readonly Func<T, int, bool> _predicate;
        private readonly CollectionItemWatcher<T> _sourceCollectionWatcher;
        private readonly ExpressionWatcher _expressionWatcher;
        private readonly Action<int> _setCutoffCallback;

        /// <summary>
        /// Number of leading source items currently in the view. It starts at 0.
        /// </summary>
        private int _lastCutoff;

        public ActiveTakeWhile(IEnumerable<T> source, Expression<Func<T, int, bool>> expression, Action<int> setCutoffCallback)
            : this(source, expression, expression.Compile(), setCutoffCallback)
        { }

        public ActiveTakeWhile(IEnumerable<T> source, Expression<Func<T, bool>> expression, Action<int> setCutoffCallback)
            : this(source, expression, (item, index) => expression.Compile()(item), setCutoffCallback)
        { }

        public ActiveTakeWhile(IEnumerable<T> source, Expression expression, Func<T, int, bool> predicate, Action<int> setCutoffCallback)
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

            // Because the cutoff starts at 0, AddItems inserts nothing here, and its rescan fills
            // the view.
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
                    // The removal skips its rescan because the following AddItems runs one.
                    RemoveItems(e.OldItems.Count, e.OldStartingIndex, false);
                    AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems.Count, e.OldStartingIndex, true);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        var index = e.OldStartingIndex + i;
                        // Only positions inside the taken prefix exist in the view. Replacements
                        // past it matter only through the rescan.
                        if (index < _lastCutoff)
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
            // Items added at or past the cutoff are not inserted here. If they move the first
            // failing position, the rescan extends the view.
            if (startingIndex < _lastCutoff)
            {
                foreach (var item in items)
                {
                    Items.Insert(startingIndex++, item);
                    // Each insert inside the prefix raises the cutoff by one so it keeps matching
                    // the view count.
                    _lastCutoff++;
                }
            }
            RecalculateCutoff();
        }

        private void RemoveItems(int numItems, int startingIndex, bool recalculate)
        {
            if (startingIndex < _lastCutoff)
            {
                for (var i = 0; i < numItems; i++)
                {
                    Items.RemoveAt(startingIndex);
                    _lastCutoff--;
                    // Stops once the removal point reaches the shrunken cutoff, since the
                    // remaining removed items lay beyond the view. For example, removing three
                    // items at position 1 with cutoff 3 deletes two view items and leaves the
                    // cutoff at 1.
                    if (startingIndex >= _lastCutoff)
                    {
                        break;
                    }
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
            // The cutoff is the first failing position, or the source count when every item
            // passes.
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
            // A cutoff that is smaller or equal deletes view entries at position cutoff until the
            // old count is reached.
            if (cutoff <= _lastCutoff)
            {
                // Delete items
                for (var i = cutoff; i < _lastCutoff; i++)
                {
                    Items.RemoveAt(cutoff);
                }
            }
            else
            {
                // Add items
                int i = 0;
                // A larger cutoff walks the source and appends positions _lastCutoff through
                // cutoff - 1. For example, going from 2 to 4 inserts source items 2 and 3 at view
                // positions 2 and 3.
                foreach (var item in _source)
                {
                    if (i >= _lastCutoff)
                    {
                        Items.Insert(i, item);
                    }
                    i++;
                    if (i >= cutoff)
                    {
                        break;
                    }
                }
            }
            // Stored after the view update, which reads the old value.
            _lastCutoff = cutoff;
            _setCutoffCallback?.Invoke(cutoff);
        }
    }
}
