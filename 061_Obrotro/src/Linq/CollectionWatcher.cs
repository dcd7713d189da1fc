using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Obrotro.Linq
{
    /// <summary>
    /// Watches a collection.
    /// </summary>
    /// <typeparam name="T">The item type of the collection.</typeparam>
    internal class CollectionWatcher<T>
    {
        /// <summary>
        /// The source subscribes through this weak reference rather than through this object, so
        /// the source list does not keep the watcher alive.
        /// </summary>
        private readonly WeakCollectionWatcher _weakThis;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionWatcher{T}"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public CollectionWatcher(IEnumerable<T> collection)
        {
            _weakThis = new WeakCollectionWatcher(this);
            WireUpCollectionChanged(collection);
        }

        /// <summary>
        /// Wires up collection changed notification.
        /// </summary>
        /// <param name="collection">The collection.</param>
        private void WireUpCollectionChanged(IEnumerable<T> collection)
        {
            var notifyCollectionChanged = collection as INotifyCollectionChanged;
            // A source that does not raise CollectionChanged is read once and never watched again.
            if (notifyCollectionChanged != null)
            {
                _weakThis.WireUpCollectionChanged(notifyCollectionChanged);
            }
        }

        /// <summary>
        /// Occurs when the collection has changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Called when the collection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCollectionChanged(IEnumerable<T> sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(sender, e);
            }
        }

        /// <summary>
        /// A weak reference to the CollectionWatcher.
        /// </summary>
        private class WeakCollectionWatcher : WeakReference
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="WeakCollectionWatcher"/> class.
            /// </summary>
            /// <param name="target">The collection watcher.</param>
            public WeakCollectionWatcher(CollectionWatcher<T> target)
                : base(target)
            {
            }

            /// <summary>
            /// Wires up the collection changed notifications.
            /// </summary>
            /// <param name="notify">The notify.</param>
            public void WireUpCollectionChanged(INotifyCollectionChanged notify)
            {
                notify.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
            }

            /// <summary>
            /// Called when the collection has changed.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                var target = (CollectionWatcher<T>)Target;
                if (target != null)
                {
                    // The sender is cast to ICollection<T>, so a source that raises
                    // CollectionChanged must also implement ICollection<T>.
                    target.OnCollectionChanged((ICollection<T>)sender, args);
                }
                else
                {
                    // The owning watcher was collected, so this handler removes itself from the
                    // source on the next change.
                    var source = (INotifyCollectionChanged)sender;
                    if (source != null)
                    {
                        source.CollectionChanged -= OnCollectionChanged;
                    }
                }
            }
        }
    }
}
