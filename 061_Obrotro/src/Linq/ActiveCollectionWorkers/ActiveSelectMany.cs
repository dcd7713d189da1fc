/*
 * Maintains a flattened view in which each source item contributes a contiguous run of results
 * produced by a compiled selector. _sourceItemLength records the run length for each source
 * position. GetOffset sums the lengths before a position to find where that run starts in Items,
 * and every operation keeps this list and Items in step. Source adds, removes and replaces insert
 * or delete whole runs, moves relocate runs element by element, and a reset rebuilds everything. A
 * property change rebuilds one run only when its contents differ under the comparer, while an
 * expression change patches each run in place through UpdateItem.
 */
namespace Obrotro.Linq.ActiveCollectionWorkers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;

    using Obrotro.Collections;
    using Obrotro.Expressions;

    internal class ActiveSelectMany<TItem, TResult>
        : ReadOnlyObservableCollection<TResult>
    {
        #region Data

        private readonly ExpressionWatcher _expressionWatcher;

        private readonly IEnumerable<TItem> _source;
        private readonly CollectionItemWatcher<TItem> _collectionWatcher;

        private readonly Func<TItem, IEnumerable<TResult>> _selector;
        private readonly IEqualityComparer<TResult> _comparer;

        /// <summary>
        /// One entry per source item, in source order. For example, lengths [2,0,3] mean source
        /// item 2's results occupy Items[2..4].
        /// </summary>
        private readonly List<int> _sourceItemLength = new List<int>();

        #endregion

        public ActiveSelectMany(
            IEnumerable<TItem> source,
            Expression<Func<TItem, IEnumerable<TResult>>> expression,
            IEqualityComparer<TResult> comparer)
            : base(new ObservableCollection<TResult>())
        {
            _expressionWatcher = new ExpressionWatcher(expression);
            _expressionWatcher.ExpressionChanged += (s, e) => this.UpdateAllItems();
            _source = source;

            _selector = expression.Compile();
            _comparer = comparer;

            _collectionWatcher = new CollectionItemWatcher<TItem>(source);
            _collectionWatcher.CollectionChanged += this.SourceCollectionChanged;
            _collectionWatcher.ItemPropertyChanged += this.SourceItemPropertyChanged;

            this.Initialize(source);
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        // Each new item's run is placed at that item's own source position;
                        // inserting the items in order keeps the runs contiguous.
                        this.AddList(_selector((TItem)e.NewItems[i]), e.NewStartingIndex + i);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        this.MoveList(e.OldStartingIndex, e.NewStartingIndex, i);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        // The same source index is used each time, because each RemoveList shifts
                        // later runs down into it.
                        this.RemoveList(e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    for (int ndx = 0; ndx < e.OldItems.Count; ++ndx)
                    {
                        // The old run is removed, and the new item's run is inserted at the same
                        // source position.
                        this.RemoveList(e.OldStartingIndex + ndx);
                        this.AddList(_selector((TItem)e.NewItems[ndx]), (e.OldStartingIndex + ndx));
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.Initialize((IEnumerable<TItem>)sender);
                    break;
            }
        }

        private void SourceItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<TItem> e)
        {
            // The selector output is materialized once so it can be both compared and inserted.
            List<TResult> resultItems = _selector(e.Item).ToList();

            // If the run has the same length and equal elements, nothing is removed or reinserted.
            if (!this.HasChanged(e.Index, resultItems))
            {
                return;
            }

            this.RemoveList(e.Index);
            this.AddList(resultItems, e.Index);
        }

        private bool HasChanged(int index, IList<TResult> items)
        {
            if (_sourceItemLength[index] != items.Count)
            {
                return true;
            }

            // Comparison starts where this run begins in Items.
            int offset = this.GetOffset(index);

            for (int i = 0; i < items.Count; ++i)
            {
                if (!_comparer.Equals(this.Items[offset + i], items[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private void Initialize(IEnumerable<TItem> source)
        {
            this.Items.Clear();
            _sourceItemLength.Clear();
            
            int index = 0;
            // The captured counter assigns consecutive source positions, so each run is appended
            // after the previous one.
            source.ForEach(x => this.AddList(_selector(x), index++));
        }

        private void AddList(IEnumerable<TResult> sourceItems, int index)
        {
            // The run starts at the total length of the runs before it.
            int numItems = this.GetOffset(index);

            int length = 0;
            // length counts the inserted results and also serves as the next insert offset, so the
            // run is written in order with a single pass over the sequence.
            sourceItems.ForEach(x => this.Items.Insert(numItems + length++, x));

            // Inserting the length entry shifts the entries for later source positions up by one.
            _sourceItemLength.Insert(index, length);
        }

        private void RemoveList(int oldIdx)
        {
            int numItems = this.GetOffset(oldIdx);

            for (int i = 0; i < _sourceItemLength[oldIdx]; ++i)
            {
                // Each removal at the run's start shifts the rest of the run into that slot.
                this.Items.RemoveAt(numItems);
            }

            _sourceItemLength.RemoveAt(oldIdx);
        }

        /// <summary>
        /// Moving toward the front, ofs selects which moved item this call handles, and its run's
        /// elements go from oldNum + i to newNum + i. Moving toward the back, newIdx is bumped by
        /// one, and each element taken from oldNum is placed at newNum - 1. That index is just past
        /// the run that was at the original newIdx.
        /// </summary>
        private void MoveList(int oldIdx, int newIdx, int ofs)
        {
            bool incrementalShift = newIdx < oldIdx;
            if (incrementalShift)
            {
                oldIdx += ofs;
                newIdx += ofs;
            }
            else
            {
                ++newIdx;
            }

            int oldNum = this.GetOffset(oldIdx);
            int newNum = this.GetOffset(newIdx);

            int length = _sourceItemLength[oldIdx];

            // avoid changing length of array we're iterating across
            for (int i = 0; i < length; ++i)
            {
                int interval = incrementalShift ? i : 0;
                int delta = incrementalShift ? i : -1;

                ((ObservableCollection<TResult>)this.Items).Move(oldNum + interval, newNum + delta);
            }

            _sourceItemLength.RemoveAt(oldIdx);
            // The length entry goes to newIdx, or to newIdx - 1 when newIdx was bumped above.
            _sourceItemLength.Insert(incrementalShift ? newIdx : newIdx - 1, length);
        }

        /// <summary>
        /// Linear in sourceIndex. For example, lengths [2,0,3] give GetOffset(2) = 2 and
        /// GetOffset(3) = 5.
        /// </summary>
        private int GetOffset(int sourceIndex)
        {
            return _sourceItemLength.Take(sourceIndex).Sum();
        }

        /// <summary>
        /// Runs when the expression changes; source order must match the order of
        /// _sourceItemLength.
        /// </summary>
        private void UpdateAllItems()
        {
            int count = 0;

            foreach (TItem item in _source)
            {
                UpdateItem(count++, item);
            }
        }

        private void UpdateItem(int sourceIndex, TItem item)
        {
            List<TResult> updatedItems = _selector(item).ToList();

            int offset = this.GetOffset(sourceIndex);
            int sourceLength = _sourceItemLength[sourceIndex];

            // Over the overlapping prefix, only elements that differ under the comparer are
            // overwritten.
            for (int i = 0; i < updatedItems.Count && i < sourceLength; ++i)
            {
                if (!_comparer.Equals(this.Items[offset + i], updatedItems[i]))
                {
                    this.Items[offset + i] = updatedItems[i];
                }
            }

            // Extra results are inserted after the overlap. For example, a run of 2 that now
            // yields 4 results inserts the last two at offset + 2 and offset + 3.
            for (int i = sourceLength; i < updatedItems.Count; ++i)
            {
                this.Items.Insert(offset + i, updatedItems[i]);
            }

            // Surplus old results are removed from the first slot past the new count. For example,
            // a run of 4 shrinking to 1 removes at offset + 1 three times.
            for (int i = updatedItems.Count; i < sourceLength; ++i)
            {
                this.Items.RemoveAt(offset + updatedItems.Count);
            }

            _sourceItemLength[sourceIndex] = updatedItems.Count;
        }
    }
}
