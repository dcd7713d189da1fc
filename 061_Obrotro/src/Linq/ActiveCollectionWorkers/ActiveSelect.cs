/*
 * Maintains a projection of a source sequence through a compiled selector, keeping one output per
 * input at the same index. Source changes are mirrored position by position. Property changes and
 * expression changes go through UpdateItem, which skips conversion when the comparer judges the
 * existing output still equivalent to the input. The _converting flag is set only around each
 * selector call. Any source or item change raised while it is set becomes an
 * InvalidOperationException.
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

    internal class ActiveSelect<TInput, TOutput>
        : ReadOnlyObservableCollection<TOutput>
    {
        #region Data

        private readonly ExpressionWatcher _expressionWatcher;
        private readonly CollectionItemWatcher<TInput> _collectionWatcher;

        private readonly Func<TInput, TOutput> _converter;
        private readonly IEquivalencyComparer<TInput, TOutput> _comparer;

        private readonly IEnumerable<TInput> _source;

        /// <summary>
        /// True only while the selector runs inside ConvertToOutput.
        /// </summary>
        private bool _converting;

        #endregion

        public ActiveSelect(IEnumerable<TInput> source, Expression<Func<TInput, TOutput>> expression, IEquivalencyComparer<TInput, TOutput> comparer)
            : base(new ObservableCollection<TOutput>())
        {
            _expressionWatcher = new ExpressionWatcher(expression);
            _expressionWatcher.ExpressionChanged += (s, e) => this.UpdateAllItems();
            _source = source;

            _converter = expression.Compile();
            _comparer = comparer;

            _collectionWatcher = new CollectionItemWatcher<TInput>(source);
            _collectionWatcher.CollectionChanged += this.OnSourceCollectionChanged;
            _collectionWatcher.ItemPropertyChanged += this.OnItemPropertyChanged;

            this.AddItems(source, 0);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change raised during conversion means the selector changed its own input. Throwing
            // stops Items from being updated again in the middle of an insert.
            if (_converting)
            {
                throw new InvalidOperationException(
                    "The object converter is causing a change in the input collection.  This is illegal.");
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddItems(e.NewItems.Cast<TInput>(), e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Move:

                    // When moving toward the front, successive outputs use successive indices.
                    // When moving toward the back, each Move from the old start brings the next
                    // output into that slot, so delta stays 0.
                    bool incrementalShift = e.NewStartingIndex < e.OldStartingIndex;

                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        int delta = incrementalShift ? i : 0;

                        ((ObservableCollection<TOutput>)this.Items).Move(e.OldStartingIndex + delta, e.NewStartingIndex + delta);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.RemoveItems(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        this.UpdateItem((TInput)e.NewItems[i], e.NewStartingIndex + i);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.Items.Clear();

                    // The event sender is re-projected from index 0.
                    this.AddItems((IEnumerable<TInput>)sender, 0);
                    break;
            }
        }

        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<TInput> e)
        {
            if (_converting)
            { throw new InvalidOperationException(
                    "The object converter is causing a change in a property of an item in the input collection.  This is illegal."); }

            this.UpdateItem(e.Item, e.Index);
        }

        private void RemoveItems(int index, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                // The same index is used each time, because each removal shifts the next output
                // down into it.
                this.Items.RemoveAt(index);
            }
        }

        private void AddItems(IEnumerable<TInput> items, int startingIndex)
        {
            int count = 0;

            foreach (TInput input in items)
            {
                // Consecutive inputs go to consecutive indices starting at startingIndex, keeping
                // outputs aligned with inputs.
                int insertionIndex = startingIndex + count++;
                this.Items.Insert(insertionIndex, this.ConvertToOutput(input));
            }
        }

        private void UpdateItem(TInput item, int index)
        {
            // If the comparer says the current output already reflects the input, the selector is
            // not run and the element is not reassigned.
            if (_comparer.AreEquivalent(item, this.Items[index]))
            {
                return;
            }

            this.Items[index] = this.ConvertToOutput(item);
        }

        /// <summary>
        /// Runs when the expression changes. It re-checks every output and relies on source order
        /// matching Items order.
        /// </summary>
        private void UpdateAllItems()
        {
            int count = 0;

            foreach (TInput item in _source)
            {
                UpdateItem(item, count++);
            }
        }

        private TOutput ConvertToOutput(TInput item)
        {
            // The finally block clears the flag even when the selector throws, so later changes
            // are not rejected.
            _converting = true;

            try
            {
                return _converter(item);
            }
            finally
            {
                _converting = false;
            }
        }
    }
}
