using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Obrotro.Collections;
using Obrotro.Expressions;

namespace Obrotro.Linq.ActiveCollectionWorkers
{
    /// <summary>
    /// An active implementation of GroupJoin().
    /// </summary>
    /// <typeparam name="TOuter">The type of the outer.</typeparam>
    /// <typeparam name="TInner">The type of the inner.</typeparam>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TResult">The result of the type.</typeparam>
    internal class ActiveGroupJoin<TOuter, TInner, TKey, TResult> : ReadOnlyObservableCollection<TResult>
    {
        private readonly IEnumerable<TOuter> _outer;
        private readonly IEnumerable<TInner> _inner;
        private readonly Func<TOuter, TKey> _outerKeySelector;
        private readonly Func<TInner, TKey> _innerKeySelector;
        private readonly Func<TOuter, IEnumerable<TInner>, TResult> _resultSelector;
        private readonly IEqualityComparer<TKey> _comparer;
        private readonly ExpressionWatcher _outerKeySelectorExpressionWatcher;
        private readonly ExpressionWatcher _innerKeySelectorExpressionWatcher;
        private readonly ExpressionWatcher _resultSelectorExpressionWatcher;
        private readonly CollectionItemWatcher<TOuter> _outerCollectionWatcher;
        private readonly CollectionItemWatcher<TInner> _innerCollectionWatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveGroupJoin{TOuter, TInner, TKey, TResult}" /> class.
        /// </summary>
        /// <param name="outer">The outer.</param>
        /// <param name="inner">The inner.</param>
        /// <param name="outerKeySelectorExpression">The outer key selector expression.</param>
        /// <param name="innerKeySelectorExpression">The inner key selector expression.</param>
        /// <param name="resultSelectorExpression">The result selector expression.</param>
        /// <param name="comparer">The comparer.</param>
        public ActiveGroupJoin(
            IEnumerable<TOuter> outer,
            IEnumerable<TInner> inner,
            Expression<Func<TOuter, TKey>> outerKeySelectorExpression,
            Expression<Func<TInner, TKey>> innerKeySelectorExpression,
            Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelectorExpression,
            IEqualityComparer<TKey> comparer)
            : base(new ObservableCollection<TResult>())
        {
            _outer = outer;
            _inner = inner;
            _outerKeySelector = outerKeySelectorExpression.Compile();
            _innerKeySelector = innerKeySelectorExpression.Compile();
            _resultSelector = resultSelectorExpression.Compile();
            _comparer = comparer;
            _outerKeySelectorExpressionWatcher = new ExpressionWatcher(outerKeySelectorExpression);
            _outerKeySelectorExpressionWatcher.ExpressionChanged += delegate { Reset(); };
            _innerKeySelectorExpressionWatcher = new ExpressionWatcher(innerKeySelectorExpression);
            _innerKeySelectorExpressionWatcher.ExpressionChanged += delegate { Reset(); };
            _resultSelectorExpressionWatcher = new ExpressionWatcher(resultSelectorExpression);
            _resultSelectorExpressionWatcher.ExpressionChanged += delegate { Reset(); };
            _outerCollectionWatcher = new CollectionItemWatcher<TOuter>(outer);
            // A change on either side, its items or any selector rebuilds the whole result.
            _outerCollectionWatcher.CollectionChanged += delegate { Reset(); };
            _outerCollectionWatcher.ItemPropertyChanged += delegate { Reset(); };
            _innerCollectionWatcher = new CollectionItemWatcher<TInner>(inner);
            _innerCollectionWatcher.CollectionChanged += delegate { Reset(); };
            _innerCollectionWatcher.ItemPropertyChanged += delegate { Reset(); };
            this.Reset();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            this.Items.Clear();
            // Rebuilds from both current sources, so the result always matches a fresh GroupJoin
            // in outer order.
            _outer.GroupJoin(_inner, _outerKeySelector, _innerKeySelector, _resultSelector, _comparer).ForEach(this.Items.Add);
        }
    }
}
