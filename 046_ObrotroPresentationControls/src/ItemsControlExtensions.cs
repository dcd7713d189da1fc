/*
 * Adds an attached boolean, AutoScrollItems, that makes an ItemsControl bring its last item into
 * view whenever items are added. Setting it to true creates a context object that subscribes to
 * the control's Items collection-change events, and stores that object in a private attached
 * property on the control. Setting it back to false looks up that stored context, unsubscribes it
 * and clears it. On each Add event, the context defers the scroll through the control's
 * Dispatcher.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Presentation.Controls
{
    /// <summary>
    /// AttachedPropertie類別提供擴充ItemsControl類別功能。
    /// </summary>
    public static class ItemsControlExtensions
    {
        public static readonly DependencyProperty AutoScrollItemsProperty =
            DependencyProperty.RegisterAttached(
                name: "AutoScrollItems",
                propertyType: typeof(bool),
                ownerType: typeof(ItemsControlExtensions),
                defaultMetadata: new PropertyMetadata(
                    propertyChangedCallback: AutoScrollItems_PropertyChanged));

        public static bool GetAutoScrollItems(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (bool)dependencyObject.GetValue(AutoScrollItemsProperty);
        }

        public static void SetAutoScrollItems(DependencyObject dependencyObject, bool value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(AutoScrollItemsProperty, value);
        }

        /// <summary>
        /// Runs only when the value actually changes, and ignores elements that are not
        /// ItemsControl.
        /// </summary>
        private static void AutoScrollItems_PropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if ((d is ItemsControl itemsControl) == false)
            {
                return;
            }

            // Teardown runs before setup, so the old subscription is removed before any new
            // context is attached.
            if (e.OldValue != null && (bool)e.OldValue)
            {
                AutoScrollItemsContext context =
                    (AutoScrollItemsContext)itemsControl.GetValue(AutoScrollItemsContextProperty);
                context.Disconnect();

                itemsControl.ClearValue(AutoScrollItemsContextProperty);
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                AutoScrollItemsContext context = new AutoScrollItemsContext(itemsControl);

                itemsControl.SetValue(AutoScrollItemsContextProperty, context);
            }
        }

        /// <summary>
        /// Keeps each control's context reachable, so its handler can be detached later.
        /// </summary>
        private static readonly DependencyProperty AutoScrollItemsContextProperty =
            DependencyProperty.RegisterAttached(
                name: "AutoScrollItemsContext",
                propertyType: typeof(AutoScrollItemsContext),
                ownerType: typeof(ItemsControlExtensions));

        private sealed class AutoScrollItemsContext
        {
            public AutoScrollItemsContext(ItemsControl itemsControl)
            {
                _itemsControl = itemsControl;

                ((INotifyCollectionChanged)_itemsControl.Items).CollectionChanged += ItemsSourceCollectionChanged;
            }

            public void Disconnect()
            {
                ((INotifyCollectionChanged)_itemsControl.Items).CollectionChanged -= ItemsSourceCollectionChanged;
            }

            /// <summary>
            /// Held so the handlers can reach the control's Items, Dispatcher and container
            /// generator.
            /// </summary>
            private ItemsControl _itemsControl { get; }

            private void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only additions trigger scrolling; Remove, Replace, Move and Reset are ignored.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Deferring runs the scroll after the current dispatcher work, when the new
                    // item's container is more likely to have been generated.
                    _itemsControl.Dispatcher.BeginInvoke(new Action(ScrollToEnd));
                }
            }

            private void ScrollToEnd()
            {
                int count = _itemsControl.Items.Count;

                if (count == 0)
                {
                    return;
                }

                // With 5 items the index is 4, the last item.
                int index = count - 1;

                // The cast yields null when no container exists yet or it is not a
                // FrameworkElement, and then nothing scrolls.
                var item = _itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;

                item?.BringIntoView();
            }
        }
    }
}
