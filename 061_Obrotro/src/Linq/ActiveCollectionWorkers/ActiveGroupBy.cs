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
    /// An active implementation of GroupBy().
    /// </summary>
    /// <typeparam name="TSource">The type of the source.</typeparam>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TElement">The type of the element.</typeparam>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    internal class ActiveGroupBy<TSource, TKey, TElement, TResult> : ReadOnlyObservableCollection<TResult>
    {
        private readonly IEnumerable<TSource> _source;
        private readonly Func<TSource, TKey> _keySelector;
        private readonly Func<TSource, TElement> _elementSelector;
        private readonly Func<TKey, IEnumerable<TElement>, TResult> _resultSelector;
        private readonly IEqualityComparer<TKey> _comparer;
        private readonly ExpressionWatcher _keySelectorExpressionWatcher;
        private readonly ExpressionWatcher _elementSelectorExpressionWatcher;
        private readonly ExpressionWatcher _resultSelectorExpressionWatcher;
        private readonly CollectionItemWatcher<TSource> _sourceCollectionWatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveGroupBy{TSource, TKey, TElement, TResult}"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="keySelectorExpression">The key selector expression.</param>
        /// <param name="elementSelectorExpression">The element selector expression.</param>
        /// <param name="resultSelectorExpression">The result selector expression.</param>
        /// <param name="comparer">The comparer.</param>
        public ActiveGroupBy(
            IEnumerable<TSource> source,
            Expression<Func<TSource, TKey>> keySelectorExpression,
            Expression<Func<TSource, TElement>> elementSelectorExpression,
            Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelectorExpression,
            IEqualityComparer<TKey> comparer)
            : base(new ObservableCollection<TResult>())
        {
            _source = source;
            // Selectors are compiled once, while the expression trees are also watched so that
            // changes to values they capture trigger a rebuild.
            _keySelector = keySelectorExpression.Compile();
            _elementSelector = elementSelectorExpression.Compile();
            _resultSelector = resultSelectorExpression.Compile();
            _comparer = comparer;
            _keySelectorExpressionWatcher = new ExpressionWatcher(keySelectorExpression);
            _keySelectorExpressionWatcher.ExpressionChanged += delegate { Reset();  };
            _elementSelectorExpressionWatcher = new ExpressionWatcher(elementSelectorExpression);
            _elementSelectorExpressionWatcher.ExpressionChanged += delegate { Reset(); };
            _resultSelectorExpressionWatcher = new ExpressionWatcher(resultSelectorExpression);
            _resultSelectorExpressionWatcher.ExpressionChanged += delegate { Reset(); };
            _sourceCollectionWatcher = new CollectionItemWatcher<TSource>(source);
            // Any change to the source, its items or the selectors rebuilds all groups, so the
            // result never drifts from a fresh GroupBy but costs a full pass per change.
            _sourceCollectionWatcher.CollectionChanged += delegate { Reset(); };
            _sourceCollectionWatcher.ItemPropertyChanged += delegate { Reset(); };
            this.Reset();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            this.Items.Clear();
            // Clears and re-adds everything, raising a reset and then one add notification for
            // each group.
            _source.GroupBy(_keySelector, _elementSelector, _resultSelector, _comparer).ForEach(this.Items.Add);
        }
    }
}
