/*
 * Keeps the set intersection of two source sequences up to date as either source changes. The
 * constructor subscribes a single handler to change notifications from both sources, then fills
 * the items from LINQ Intersect with the given comparer. Adds and removes are applied one item at
 * a time by rechecking whether the item is in both sources. A replace is handled as a remove
 * followed by an add, and a reset rebuilds the whole result. Because both sources feed the same
 * handler, it never knows which source changed.
 */
namespace Obrotro.Linq.ActiveCollectionWorkers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using Obrotro.Collections;

    internal class ActiveIntersect<T>
        : ReadOnlyObservableCollection<T>
    {
        #region Data

        private readonly IEnumerable<T> _list1;
        private readonly IEnumerable<T> _list2;

        private readonly IEqualityComparer<T> _comparer;

        private readonly CollectionWatcher<T> _collectionWatcher1;
        private readonly CollectionWatcher<T> _collectionWatcher2;

        #endregion

        #region Construction

        public ActiveIntersect(IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
            : base(new ObservableCollection<T>())
        {
            _list1 = list1;
            _list2 = list2;
            _comparer = comparer;

            _collectionWatcher1 = new CollectionWatcher<T>(_list1);
            _collectionWatcher1.CollectionChanged += this.OnListCollectionChanged;

            _collectionWatcher2 = new CollectionWatcher<T>(_list2);
            _collectionWatcher2.CollectionChanged += this.OnListCollectionChanged;

            this.Initialize();
        }

        #endregion

        #region Private

        private void Initialize()
        {
            this.Items.Clear();
            // LINQ Intersect yields distinct items in the order they first appear in the first
            // source, so the initial result holds each value once under the comparer.
            this.Items.AddRange(_list1.Intersect(_list2, _comparer));
        }

        private void OnListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // There is no Move case: reordering a source leaves unchanged which values are present
            // in both sources.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T item in e.NewItems)
                    {
                        this.AddItem(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (T item in e.OldItems)
                    {
                        this.RemoveItem(item);
                    }
                    break;

                // Old values are removed first, so a value leaving a source drops out before its
                // replacement is tested. New values are appended at the end, not at the old
                // position.
                case NotifyCollectionChangedAction.Replace:
                    foreach (T item in e.OldItems)
                    {
                        this.RemoveItem(item);
                    }

                    foreach (T item in e.NewItems)
                    {
                        this.AddItem(item);
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.Initialize();
                    break;
            }
        }

        private void AddItem(T item)
        {
            // The result holds each value at most once under the comparer. For example, adding a
            // second equal item to the first list leaves the result unchanged.
            if (this.Items.Contains(item, _comparer))
            {
                return;
            }

            // The item is added only if the comparer finds it in both sources.
            if (_list1.IndexOf(item, _comparer) < 0 || _list2.IndexOf(item, _comparer) < 0)
            {
                return;
            }

            this.Items.Add(item);
        }

        private void RemoveItem(T item)
        {
            // The entry stays if an equal value still remains in both sources, for example when
            // one of two duplicates in the first list was removed.
            if (_list1.IndexOf(item, _comparer) >= 0 && _list2.IndexOf(item, _comparer) >= 0)
            {
                return;
            }

            // The entry is found by the comparer, so an equal but distinct instance matches.
            int index = this.Items.IndexOf(item, _comparer);
            if (index >= 0)
            {
                this.Items.RemoveAt(index);
            }
        }

        #endregion
    }
}
