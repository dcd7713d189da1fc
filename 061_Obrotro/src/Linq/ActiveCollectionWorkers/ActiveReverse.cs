/*
 * Maintains a reversed copy of a source by translating each source index i to Items.Count - 1 - i,
 * or to Items.Count - i for an insertion point, instead of rebuilding. Adds, moves, removes and
 * replaces are mapped position by position. A reset clears the items and re-adds the whole source.
 */
namespace Obrotro.Linq.ActiveCollectionWorkers
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    internal class ActiveReverse<T>
        : ReadOnlyObservableCollection<T>
    {
        #region Data

        private readonly IEnumerable<T> _source;
        private readonly CollectionWatcher<T> _collectionWatcher;

        #endregion

        public ActiveReverse(IEnumerable<T> source)
            : base(new ObservableCollection<T>())
        {
            _source = source;

            _collectionWatcher = new CollectionWatcher<T>(source);
            _collectionWatcher.CollectionChanged += OnSourceCollectionChanged;

            this.AddItems(source, 0);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddItems(e.NewItems.Cast<T>(), e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Move:
                    this.MoveItems(e.OldStartingIndex, e.NewStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.RemoveItems(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.ReplaceItems(e.NewItems.Cast<T>(), e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.Items.Clear();
                    this.AddItems(_source, 0);
                    break;
            }
        }

        private void AddItems(IEnumerable<T> items, int startingIndex)
        {
            // Every item in the batch is inserted at the same index, which pushes earlier ones
            // rightward, so the batch ends up reversed. For example, adding [x,y] at source index
            // 0 to an empty list inserts x at 0 and then y at 0, giving [y,x].
            int insertionIndex = this.Items.Count - startingIndex;

            foreach (T item in items)
            {
                this.Items.Insert(insertionIndex, item);
            }
        }

        private void MoveItems(int oldStartIndex, int newStartIndex, int numItems)
        {
            // lastIndex is taken once; Move does not change Count, so it stays valid through the
            // loop.
            int lastIndex = this.Items.Count - 1;

            for (int i = 0; i < numItems; ++i)
            {
                ((ObservableCollection<T>)this.Items).Move(lastIndex - (oldStartIndex + i), lastIndex - (newStartIndex + i));
            }
        }

        private void RemoveItems(int oldStartIndex, int numItems)
        {
            // Successive source items sit at lower reversed positions, so removal walks downward.
            // For example, with Count 5, removing source items 1 and 2 starts at index 3 and then
            // removes index 2.
            int ndx = this.Items.Count - oldStartIndex - 1;

            for (int i = 0; i < numItems; ++i)
            {
                this.Items.RemoveAt(ndx--);
            }
        }

        private void ReplaceItems(IEnumerable<T> items, int startingIndex)
        {
            // Uses the same mapping as RemoveItems, overwriting in place while stepping down.
            int ndx = this.Items.Count - startingIndex - 1;
            foreach (T item in items)
            {
                this.Items[ndx--] = item;
            }
        }
    }
}
