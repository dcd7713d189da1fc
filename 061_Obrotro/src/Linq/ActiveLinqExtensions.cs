/*
 * Provides live counterparts of the LINQ operators as extension methods on IEnumerable<T>, each
 * returning a ReadOnlyObservableCollection instead of a one-shot sequence. Overloads that take no
 * comparer fill in a default (EqualityComparer<T>.Default, Comparer<TKey>.Default or
 * EquivalencyComparer<TInput, TOutput>.Default) and pass it to the fullest overload, which
 * constructs a worker from ActiveCollectionWorkers. Some operators are built from others.
 * Descending order reuses ActiveOrderBy with an InverseComparer, union chains ActiveConcat into
 * ActiveDistinct, and take and skip turn a count into an index predicate for the TakeWhile and
 * SkipWhile workers. Predicates and selectors are taken as expression trees rather than compiled
 * delegates, and the workers receive them unchanged; the class itself keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Obrotro.Linq.ActiveCollectionWorkers;
using Obrotro.Collections;
using System.Diagnostics.CodeAnalysis;

// Most of the below is just the System.Linq API with IEnumerable<T> 
// replaced with ReadOnlyObservableCollection<T>, and the result 
// collection is ReadOnlyObservableCollection<T>

// Missing functions: 
//   TLinq.Range - can't be done because function parameters are evaluated at creation.
//   TLinq.Select(TSource, index) - the function will not be called on more than one thread, so it cannot keep state, but it can use the displayIdx to update state. Use the ActiveWhere with an index to select the items to decorate _before_ decorating.
//   TLinq.GroupBy(.., .. ,resultSelector) - because the result selector will only be called once, it cannot live past the return from that method. This might be used to create one-off results, which makes no sense to make active.
//   TLinq.Join(.., .. ,resultSelector) - because the result selector will only be called once, it cannot live past the return from that method. This might be used to create one-off results, which makes no sense to make active.

namespace Obrotro.Linq
{
    /// <summary>
    /// Mimics Linq, except that instead of returning IEnumerable as a result, the methods return ReadOnlyObservableCollection.
    /// </summary>
    public static class ActiveLinqExtensions
    {
        /// <summary>
        /// Filters by predicate. The new ActiveWhere worker is returned as the result collection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static ReadOnlyObservableCollection<T> ActiveWhere<T>(this IEnumerable<T> source, Expression<Func<T, bool>> predicate)
        {
            return new ActiveWhere<T>(source, predicate);
        }

        /// <summary>
        /// Projects each item through converter, with EquivalencyComparer&lt;TInput,
        /// TOutput&gt;.Default standing in for a caller-supplied comparer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TOutput> ActiveSelect<TInput, TOutput>(this IEnumerable<TInput> source, Expression<Func<TInput, TOutput>> converter)
        {
            return source.ActiveSelect<TInput, TOutput>(converter, EquivalencyComparer<TInput, TOutput>.Default);

        }

        /// <summary>
        /// The comparer relates input items to output items, not outputs to each other. It goes to
        /// the ActiveSelect worker together with the converter expression.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TOutput> ActiveSelect<TInput, TOutput>(this IEnumerable<TInput> source, Expression<Func<TInput, TOutput>> converter, IEquivalencyComparer<TInput, TOutput> comparer)
        {
            return new ActiveSelect<TInput, TOutput>(source, converter, comparer);
        }

        /// <summary>
        /// Sorts ascending by the selected key, using the default comparer for TKey.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TItem> ActiveOrderBy<TItem, TKey>(this IEnumerable<TItem> source, Expression<Func<TItem, TKey>> keySelector)
        {
            return source.ActiveOrderBy(keySelector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Also the target of ActiveOrderByDescending, which passes an inverted comparer to the
        /// same worker instead of using a worker of its own.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TItem> ActiveOrderBy<TItem, TKey>(this IEnumerable<TItem> source, Expression<Func<TItem, TKey>> keySelector, IComparer<TKey> comparer)
        {
            return new ActiveOrderBy<TItem, TKey>(source, keySelector, comparer);
        }

        /// <summary>
        /// Combines the two sequences through the ActiveConcat worker. ActiveUnion is built on this
        /// method.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveConcat<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return new ActiveConcat<T>(list1, list2);
        }

        /// <summary>
        /// Flattens the sequence each item selects, comparing results with
        /// EqualityComparer&lt;TResult&gt;.Default.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveSelectMany<TItem, TResult>(this IEnumerable<TItem> source, Expression<Func<TItem, IEnumerable<TResult>>> selector)
        {
            return source.ActiveSelectMany(selector, EqualityComparer<TResult>.Default);
        }

        /// <summary>
        /// The comparer applies to the flattened TResult values, not to the source items.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveSelectMany<TItem, TResult>(this IEnumerable<TItem> source, Expression<Func<TItem, IEnumerable<TResult>>> selector, IEqualityComparer<TResult> comparer)
        {
            return new ActiveSelectMany<TItem, TResult>(source, selector, comparer);
        }

        /// <summary>
        /// Keeps items found in both sequences, using EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveIntersect<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return list1.ActiveIntersect(list2, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Items of list1 and list2 are compared only through the given comparer.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveIntersect<T>(this IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            return new ActiveIntersect<T>(list1, list2, comparer);
        }

        /// <summary>
        /// Removes duplicates using EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveDistinct<T>(this IEnumerable<T> list)
        {
            return list.ActiveDistinct(EqualityComparer<T>.Default);
        }

        /// <summary>
        /// The comparer decides which items count as duplicates. ActiveUnion depends on this
        /// overload.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveDistinct<T>(this IEnumerable<T> list, IEqualityComparer<T> comparer)
        {
            return new ActiveDistinct<T>(list, comparer);
        }

        /// <summary>
        /// Builds the reversed view through the ActiveReverse worker.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveReverse<T>(this IEnumerable<T> list)
        {
            return new ActiveReverse<T>(list);
        }

        /// <summary>
        /// Sorts descending using Comparer&lt;TKey&gt;.Default, routed through the overload below.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TItem> ActiveOrderByDescending<TItem, TKey>(this IEnumerable<TItem> source, Expression<Func<TItem, TKey>> keySelector)
        {
            return source.ActiveOrderByDescending(keySelector, Comparer<TKey>.Default);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TItem> ActiveOrderByDescending<TItem, TKey>(this IEnumerable<TItem> source, Expression<Func<TItem, TKey>> keySelector, IComparer<TKey> comparer)
        {
            // Reuses ActiveOrderBy, so the descending order depends entirely on InverseComparer
            // reversing the results of the comparer it wraps.
            return new ActiveOrderBy<TItem, TKey>(source, keySelector, new InverseComparer<TKey>(comparer));
        }

        /// <summary>
        /// Union with EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveUnion<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return list1.ActiveUnion(list2, EqualityComparer<T>.Default);
        }

        public static ReadOnlyObservableCollection<T> ActiveUnion<T>(this IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            // Union is a two-stage chain: list1 and list2 are concatenated, then the combined
            // collection is deduplicated with the comparer. For example, [1, 2] and [2, 3]
            // concatenate to [1, 2, 2, 3], and the distinct stage reduces that to 1, 2, 3.
            // Duplicates inside one list are also removed, because deduplication runs over the
            // whole concatenation.
            return list1.ActiveConcat(list2).ActiveDistinct(comparer);
        }

        /// <summary>
        /// Excludes the items of except, using EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveExcept<T>(this IEnumerable<T> list, IEnumerable<T> except)
        {
            return list.ActiveExcept(except, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// The comparer is used both to match items of list against except and to decide what
        /// counts as equal.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveExcept<T>(this IEnumerable<T> list, IEnumerable<T> except, IEqualityComparer<T> comparer)
        {
            return new ActiveExcept<T>(list, except, comparer);
        }

        /// <summary>
        /// Joins on keys compared with EqualityComparer&lt;TKey&gt;.Default.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelectorExpression, Expression<Func<TInner, TKey>> innerKeySelectorExpression, Expression<Func<TOuter, TInner, TResult>> resultSelectorExpression)
        {
            return outer.ActiveJoin(inner, outerKeySelectorExpression, innerKeySelectorExpression, resultSelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Both key selectors must produce the same TKey, because one comparer matches outer keys
        /// against inner keys. The result selector receives one outer and one inner item per match.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelectorExpression, Expression<Func<TInner, TKey>> innerKeySelectorExpression, Expression<Func<TOuter, TInner, TResult>> resultSelectorExpression, IEqualityComparer<TKey> comparer)
        {
            return new ActiveJoin<TOuter, TInner, TKey, TResult>(outer, inner,
                outerKeySelectorExpression, innerKeySelectorExpression, resultSelectorExpression, comparer);
        }


        /// <summary>
        /// Groups source items by key with the default key comparer. The call reaches the general
        /// overload through the identity element selector added in the next overload.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<IGrouping<TKey, TSource>> ActiveGroupBy<TSource, TKey>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression)
        {
            return source.ActiveGroupBy(keySelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Completes the call with the identity selector, so each group holds the source items
        /// themselves.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<IGrouping<TKey, TSource>> ActiveGroupBy<TSource, TKey>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, IEqualityComparer<TKey> comparer)
        {
            // The single-parameter lambda resolves to the element-selector overload, which has
            // TElement equal to TSource.
            return source.ActiveGroupBy(keySelectorExpression, item => item, comparer);
        }

        /// <summary>
        /// Groups projected elements by key, with the default key comparer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<IGrouping<TKey, TElement>> ActiveGroupBy<TSource, TKey, TElement>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TSource, TElement>> elementSelectorExpression)
        {
            return source.ActiveGroupBy(keySelectorExpression, elementSelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Applies resultSelector to each key and its source items, with the default key comparer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TKey, IEnumerable<TSource>, TResult>> resultSelectorExpression)
        {
            return source.ActiveGroupBy(keySelectorExpression, resultSelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Supplies a result selector that wraps each key and its elements in a Grouping.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<IGrouping<TKey, TElement>> ActiveGroupBy<TSource, TKey, TElement>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TSource, TElement>> elementSelectorExpression, IEqualityComparer<TKey> comparer)
        {
            // The cast to IGrouping makes the lambda's result type IGrouping<TKey, TElement>
            // rather than Grouping, which matches the declared return type.
            return source.ActiveGroupBy(keySelectorExpression, elementSelectorExpression, (group, elements) => (IGrouping<TKey, TElement>)new Grouping<TKey, TElement>(group, elements), comparer);
        }

        /// <summary>
        /// Takes both an element selector and a result selector, and uses the default key comparer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TSource, TElement>> elementSelectorExpression, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelectorExpression)
        {
            return source.ActiveGroupBy(keySelectorExpression, elementSelectorExpression, resultSelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Adds an identity element selector, so resultSelector receives the key with the original
        /// source items.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TKey, IEnumerable<TSource>, TResult>> resultSelectorExpression, IEqualityComparer<TKey> comparer)
        {
            return source.ActiveGroupBy(keySelectorExpression, item => item, resultSelectorExpression, comparer);
        }

        /// <summary>
        /// Every ActiveGroupBy overload above ends up here, so any change to grouping behaviour
        /// only needs to be made in this worker call.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Expression<Func<TSource, TKey>> keySelectorExpression, Expression<Func<TSource, TElement>> elementSelectorExpression, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelectorExpression, IEqualityComparer<TKey> comparer)
        {
            // Hands all three expressions and the comparer to the ActiveGroupBy worker unchanged.
            return new ActiveGroupBy<TSource, TKey, TElement, TResult>(source, keySelectorExpression, elementSelectorExpression, resultSelectorExpression, comparer);
        }

        /// <summary>
        /// Group join with EqualityComparer&lt;TKey&gt;.Default for matching keys.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelectorExpression, Expression<Func<TInner, TKey>> innerKeySelectorExpression, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelectorExpression)
        {
            return outer.ActiveGroupJoin(inner, outerKeySelectorExpression, innerKeySelectorExpression, resultSelectorExpression, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Unlike ActiveJoin, the result selector runs once per outer item and receives the
        /// sequence of matching inner items.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<TResult> ActiveGroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelectorExpression, Expression<Func<TInner, TKey>> innerKeySelectorExpression, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelectorExpression, IEqualityComparer<TKey> comparer)
        {
            return new ActiveGroupJoin<TOuter, TInner, TKey, TResult>(outer, inner,
                outerKeySelectorExpression, innerKeySelectorExpression, resultSelectorExpression, comparer);
        }

        /// <summary>
        /// Strict take: the collection must hold at least numItems items, or the worker's callback
        /// throws.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveTake<T>(this IEnumerable<T> source, int numItems)
        {
            return source.ActiveTake(numItems, false);
        }

        /// <summary>
        /// Turns a count into an index predicate so that both modes can reuse the TakeWhile worker.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveTake<T>(this IEnumerable<T> source, int numItems, bool allowFewer)
        {
            // numItems is captured by the expression tree. For example, with numItems 3, indexes
            // 0, 1 and 2 pass and index 3 stops the take.
            Expression<Func<T, int, bool>> predicate = (item, index) => index < numItems;
            // The lenient mode passes no callback, so a source shorter than numItems simply yields
            // fewer items.
            if (allowFewer)
                return source.ActiveTakeWhile(predicate);
            else
                return new ActiveTakeWhile<T>(source, predicate, x =>
                {
                    // The callback throws whenever the worker passes it a value below numItems.
                    // For example, with numItems 3, a value of 2 raises "Too few items".
                    if (x < numItems)
                        throw new InvalidOperationException("Too few items");
                });
        }

        /// <summary>
        /// Takes leading items while the predicate holds. No callback is passed, so there is no
        /// minimum count.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<T> ActiveTakeWhile<T>(this IEnumerable<T> source, Expression<Func<T, bool>> predicate)
        {
            return new ActiveTakeWhile<T>(source, predicate, null);
        }

        /// <summary>
        /// Index-aware form. ActiveTake relies on this overload when fewer items are allowed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<T> ActiveTakeWhile<T>(this IEnumerable<T> source, Expression<Func<T, int, bool>> predicate)
        {
            return new ActiveTakeWhile<T>(source, predicate, null);
        }

        /// <summary>
        /// Strict skip, using the same too-few check as ActiveTake.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveSkip<T>(this IEnumerable<T> source, int numItems)
        {
            return source.ActiveSkip(numItems, false);
        }

        /// <summary>
        /// Expresses skipping numItems items as skipping while the index is below numItems.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ActiveSkip<T>(this IEnumerable<T> source, int numItems, bool allowFewer)
        {
            // For example, with numItems 2, indexes 0 and 1 are skipped and the result starts at
            // the item at index 2.
            Expression<Func<T, int, bool>> predicate = (item, index) => index < numItems;
            // Without the check, a source shorter than numItems just produces an empty result.
            if (allowFewer)
                return source.ActiveSkipWhile(predicate);
            else
                return new ActiveSkipWhile<T>(source, predicate, x =>
                {
                    // Throws when the worker reports a value below numItems, so strict skips
                    // reject sources that are too short.
                    if (x < numItems)
                        throw new InvalidOperationException("Too few items");
                });
        }

        /// <summary>
        /// Skips leading items while the predicate holds, with no minimum-count callback.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<T> ActiveSkipWhile<T>(this IEnumerable<T> source, Expression<Func<T, bool>> predicate)
        {
            return new ActiveSkipWhile<T>(source, predicate, null);
        }

        /// <summary>
        /// Index-aware form, used by ActiveSkip when fewer items are allowed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Mimics the Linq statement")]
        public static ReadOnlyObservableCollection<T> ActiveSkipWhile<T>(this IEnumerable<T> source, Expression<Func<T, int, bool>> predicate)
        {
            return new ActiveSkipWhile<T>(source, predicate, null);
        }
    }
}
