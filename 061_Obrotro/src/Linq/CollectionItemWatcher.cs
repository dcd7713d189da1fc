using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.Linq
{
    /// <summary>
    /// Watches a collection and a collection's items.
    /// </summary>
    /// <typeparam name="T">The item type of the collection.</typeparam>
    internal sealed class CollectionItemWatcher<T> : CollectionWatcher<T>
    {
        /// <summary>
        /// Each entry pairs with the item at the same position in _wiredItems; both lists are
        /// inserted and removed together so an index into one is valid for the other.
        /// </summary>
        private readonly List<WeakPropertyWatcher> _wiredUp = new List<WeakPropertyWatcher>();
        private readonly List<Object> _wiredItems = new List<Object>();

        private enum WiringType
        {
            None,
            NotifyPropertyChanged,
            CustomTypeDescriptor
        }

        /// <summary>
        /// Computed once per closed generic type, so every item is wired the same way based on T,
        /// not on the runtime type of the item.
        /// </summary>
        private static readonly WiringType ItemWiringType = TypeWiringType;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionItemWatcher{T}"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public CollectionItemWatcher(IEnumerable<T> collection)
            : base(collection)
        {
            WireUp(collection, 0);
        }

        /// <summary>
        /// Gets the wiring type of the item type.
        /// </summary>
        /// <value>The type wiring type.</value>
        private static WiringType TypeWiringType
        {
            get
            {
                // ICustomTypeDescriptor is tested first, so a type that implements both interfaces
                // is watched through its property descriptors rather than PropertyChanged.
                if (typeof(ICustomTypeDescriptor).IsAssignableFrom(typeof(T)))
                {
                    return WiringType.CustomTypeDescriptor;
                }
                if (typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(T)))
                {
                    return WiringType.NotifyPropertyChanged;
                }
                return WiringType.None;
            }
        }

        /// <summary>
        /// Wires up the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="insertIndex">The insert index.</param>
        private void WireUp(IEnumerable<T> items, int insertIndex)
        {
            // Each item gets its own watcher so that its position can be found later by looking up
            // that watcher in _wiredUp.
            foreach (var item in items)
            {
                var wiredUp = new WeakPropertyWatcher(this);
                wiredUp.WireUpPropertyChanged(item, ItemWiringType);

                // Inserting at insertIndex and then advancing keeps a block of new items in source
                // order, e.g. three items added at 5 land at 5, 6 and 7.
                _wiredUp.Insert(insertIndex, wiredUp);
                _wiredItems.Insert(insertIndex, item);
                insertIndex++;
            }
        }

        /// <summary>
        /// Unwires the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        private void Unwire(int index, int count)
        {
            // Always removes at the same index, because each RemoveAt shifts the following entries
            // down into that slot.
            for (var i = 0; i < count; i++)
            {
                // Unwiring needs the original item, which is why _wiredItems is kept alongside the
                // watchers.
                _wiredUp[index].UnwirePropertyChanged(_wiredItems[index]);
                _wiredUp.RemoveAt(index);
                _wiredItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Occurs when an item in the collection has changed.
        /// </summary>
        public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;

        /// <summary>
        /// Called when the collection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnCollectionChanged(IEnumerable<T> sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");

            // After a reset the event carries no items, so every old subscription is dropped and
            // the current contents of sender are wired from scratch.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Unwire(0, _wiredUp.Count);
                WireUp(sender, 0);
            }
            if (e.OldItems != null)
            {
                Unwire(e.OldStartingIndex, e.OldItems.Count);
            }
            if (e.NewItems != null)
            {
                WireUp(e.NewItems.Cast<T>(), e.NewStartingIndex);
            }
            
            // Wiring is updated before subscribers are told of the change, so item indexes they
            // receive afterwards match the new layout.
            base.OnCollectionChanged(sender, e);
        }

        /// <summary>
        /// Called when the item in the collection has changed.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        private void OnItemPropertyChanged(T item, int index)
        {
            // Raises nothing when no handler is attached.
            if (ItemPropertyChanged != null)
            {
                ItemPropertyChanged(this, new ItemPropertyChangedEventArgs<T>(item, index));
            }
        }

        /// <summary>
        /// A weak reference to the CollectionItemWatcher.
        /// </summary>
        private class WeakPropertyWatcher : WeakReference
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="WeakPropertyWatcher"/> class.
            /// </summary>
            /// <param name="target">The collection item watcher.</param>
            public WeakPropertyWatcher(CollectionItemWatcher<T> target)
                : base(target)
            {
            }

            /// <summary>
            /// Gets or sets the type of the wired up.
            /// </summary>
            /// <value>The type of the wired up.</value>
            private WiringType WiredType
            {
                get; set;
            }

            /// <summary>
            /// Wires up property changed events.
            /// </summary>
            /// <param name="item">The item.</param>
            /// <param name="wiringType">Type of the wiring up.</param>
            public void WireUpPropertyChanged(Object item, WiringType wiringType)
            {
                // Drops any earlier subscription first, so wiring the same watcher twice never
                // leaves two handlers on the item.
                UnwirePropertyChanged(item);
                // A null item, or an item type with no change notification, is recorded as unwired
                // and is never watched.
                if (item == null || wiringType == WiringType.None)
                {
                    return;
                }

                switch (wiringType)
                {
                    case WiringType.NotifyPropertyChanged:
                        ((INotifyPropertyChanged)item).PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                        break;
                    case WiringType.CustomTypeDescriptor:
                        // Subscribes to every property descriptor the item exposes, so a change to
                        // any one property raises ItemValueChanged.
                        TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>().ToList().
                            ForEach(x => x.AddValueChanged(item, ItemValueChanged));
                        break;
                }

                // Records how the item was wired, so unwiring later undoes exactly the same kind
                // of subscription.
                WiredType = wiringType;
            }

            /// <summary>
            /// Unwires the property changed notifications.
            /// </summary>
            /// <param name="item">The item.</param>
            public void UnwirePropertyChanged(Object item)
            {
                // WiredType is None for a watcher that was never wired, so nothing is touched in
                // that case.
                switch (WiredType)
                {
                    case WiringType.NotifyPropertyChanged:
                        ((INotifyPropertyChanged)item).PropertyChanged -= OnPropertyChanged;
                        break;
                    case WiringType.CustomTypeDescriptor:
                        TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>().ToList().
                            ForEach(x => x.RemoveValueChanged(item, ItemValueChanged));
                        break;
                }

                WiredType = WiringType.None;
            }

            /// <summary>
            /// Called when the item property changed.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
            private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
            {
                ItemChanged((T)sender);
            }

            /// <summary>
            /// Called when [item value changed].
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            private void ItemValueChanged(object sender, EventArgs e)
            {
                ItemChanged((T)sender);
            }

            /// <summary>
            /// Invokes OnItemPropertyChanged on the target.
            /// </summary>
            /// <param name="item">The item.</param>
            private void ItemChanged(T item)
            {
                var target = (CollectionItemWatcher<T>)Target;
                if (target != null)
                {
                    // The watcher's own position is tried first because it identifies this
                    // occurrence even when equal items appear more than once.
                    int index = target._wiredUp.IndexOf(this);
                    if (index < 0 || index >= target._wiredUp.Count)
                    {
                        // Falls back to the first equal item, which can point to a different
                        // occurrence of a duplicate.
                        index = target._wiredItems.IndexOf(item);
                    }
                    // An item that is no longer tracked raises no event.
                    if (index >= 0 && index < target._wiredUp.Count)
                    {
                        target.OnItemPropertyChanged(item, index);
                    }
                }
                else
                {
                    // The owner has been collected, so the item stops notifying this watcher.
                    UnwirePropertyChanged(item);
                }
            }
        }
    }
}
