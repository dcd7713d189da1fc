/*
 * Maintains the result of an inner join between two sources and re-evaluates it wholesale whenever
 * anything feeding it changes. The three selector expressions are compiled for evaluation and are
 * also handed to expression watchers. The collection watchers report both structural changes and
 * property changes of items. Every one of these notifications calls Reset, which clears the items
 * and repopulates them from LINQ Join. There is no incremental bookkeeping, so each change costs a
 * full join.
 */
namespace Obrotro.Linq.ActiveCollectionWorkers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;

    using Obrotro.Collections;
    using Obrotro.Expressions;

    internal class ActiveJoin<TOuter, TInner, TKey, TResult>
        : ReadOnlyObservableCollection<TResult>
    {
        #region Data

        private readonly IEnumerable<TOuter> _outer;
        private readonly IEnumerable<TInner> _inner;
        private readonly Func<TOuter, TKey> _outerKeySelector;
        private readonly Func<TInner, TKey> _innerKeySelector;
        private readonly Func<TOuter, TInner, TResult> _resultSelector;
        private readonly IEqualityComparer<TKey> _comparer;

        private readonly ExpressionWatcher 
            _outerKeySelectorExpressionWatcher,
            _innerKeySelectorExpressionWatcher,
            _resultSelectorExpressionWatcher;

        private readonly CollectionItemWatcher<TOuter> _outerCollectionWatcher;
        private readonly CollectionItemWatcher<TInner> _innerCollectionWatcher;

        #endregion

        #region Construction

        public ActiveJoin(
            IEnumerable<TOuter> outer,
            IEnumerable<TInner> inner,
            Expression<Func<TOuter, TKey>> outerKeySelectorExpression,
            Expression<Func<TInner, TKey>> innerKeySelectorExpression,
            Expression<Func<TOuter, TInner, TResult>> resultSelectorExpression,
            IEqualityComparer<TKey> comparer)
            : base(new ObservableCollection<TResult>())
        {
            _outer = outer;
            _inner = inner;
            // The compiled delegates do the evaluation; the expression trees themselves are used
            // only by the watchers below.
            _outerKeySelector = outerKeySelectorExpression.Compile();
            _innerKeySelector = innerKeySelectorExpression.Compile();
            _resultSelector = resultSelectorExpression.Compile();
            _comparer = comparer;

            _outerKeySelectorExpressionWatcher = new ExpressionWatcher(outerKeySelectorExpression);
            _outerKeySelectorExpressionWatcher.ExpressionChanged += (s, e) => this.Reset();

            _innerKeySelectorExpressionWatcher = new ExpressionWatcher(innerKeySelectorExpression);
            _innerKeySelectorExpressionWatcher.ExpressionChanged += (s, e) => this.Reset();

            _resultSelectorExpressionWatcher = new ExpressionWatcher(resultSelectorExpression);
            _resultSelectorExpressionWatcher.ExpressionChanged += (s, e) => this.Reset();

            _outerCollectionWatcher = new CollectionItemWatcher<TOuter>(outer);
            // A property change on an item also triggers a rebuild, because it may alter a key or
            // a projected result.
            _outerCollectionWatcher.CollectionChanged += (s, e) => this.Reset();
            _outerCollectionWatcher.ItemPropertyChanged += (s, e) => this.Reset();

            _innerCollectionWatcher = new CollectionItemWatcher<TInner>(inner);
            _innerCollectionWatcher.CollectionChanged += (s, e) => this.Reset();
            _innerCollectionWatcher.ItemPropertyChanged += (s, e) => this.Reset();

            // Initial population uses the same path as later updates.
            this.Reset();
        }

        #endregion

        #region Private

        private void Reset()
        {
            // Subscribers see a clear followed by one add per result, not a diff. For example,
            // outer keys {1,2} and inner keys {2,2} rebuild to two results, each pairing the outer
            // item with key 2 with one of the inner items.
            this.Items.Clear();
            _outer
                .Join(_inner, _outerKeySelector, _innerKeySelector, _resultSelector, _comparer)
                .ForEach(this.Items.Add);
        }

        #endregion
    }
}
