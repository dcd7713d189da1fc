using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// Property Editor extensions
    /// </summary>
    public static class PropertyEditorExtensions
    {
        #region Public methods

        /// <summary>
        /// Gets the value of the attached InitialFocus property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject from which the property value is read.</param>
        /// <returns>The value of the InitialFocus property on the specified DependencyObject.</returns>
        public static Boolean GetInitialFocus(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (Boolean)dependencyObject.GetValue(InitialFocusProperty);
        }

        /// <summary>
        /// Sets the value of the attached InitialFocus property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject to which the property value is written.</param>
        /// <param name="value">The value to set.</param>
        public static void SetInitialFocus(DependencyObject dependencyObject, Boolean value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(InitialFocusProperty, value);
        }

        /// <summary>
        /// Gets the value of the attached InitialFocusName property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject from which the property value is read.</param>
        /// <returns>The value of the InitialFocusName property on the specified DependencyObject.</returns>
        public static String GetInitialFocusName(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (String)dependencyObject.GetValue(InitialFocusNameProperty);
        }

        /// <summary>
        /// Sets the value of the attached InitialFocusName property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject to which the property value is written.</param>
        /// <param name="value">The value to set.</param>
        public static void SetInitialFocusName(DependencyObject dependencyObject, String value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(InitialFocusNameProperty, value);
        }

        /// <summary>
        /// Gets the value of the attached AutoScrollSelectedItemIntoView property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject from which the property value is read.</param>
        /// <returns>The value of the AutoScrollSelectedItemIntoView property on the specified DependencyObject.</returns>
        public static Boolean GetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (Boolean)dependencyObject.GetValue(AutoScrollSelectedItemIntoViewProperty);
        }

        /// <summary>
        /// Sets the value of the attached AutoScrollSelectedItemIntoView property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject to which the property value is written.</param>
        /// <param name="value">The value to set.</param>
        public static void SetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject, Boolean value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(AutoScrollSelectedItemIntoViewProperty, value);
        }

        /// <summary>
        /// Gets the value of the attached SingleInitialFocus property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject from which the property value is read.</param>
        /// <returns>The value of the SingleInitialFocus property on the specified DependencyObject.</returns>
        public static Boolean GetSingleInitialFocus(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (Boolean)dependencyObject.GetValue(SingleInitialFocusProperty);
        }

        /// <summary>
        /// Sets the value of the attached SingleInitialFocus property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject to which the property value is written.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSingleInitialFocus(DependencyObject dependencyObject, Boolean value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(SingleInitialFocusProperty, value);
        }

        /// <summary>
        /// Gets the value of the attached FocusTriggerHelper property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject from which the property value is read.</param>
        /// <returns>The value of the FocusTriggerHelper property on the specified DependencyObject.</returns>
        public static Boolean GetFocusTriggerHelper(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (Boolean)dependencyObject.GetValue(FocusTriggerHelperProperty);
        }

        /// <summary>
        /// Sets the value of the attached FocusTriggerHelper property for the specified DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject to which the property value is written.</param>
        /// <param name="value">The value to set.</param>
        public static void SetFocusTriggerHelper(DependencyObject dependencyObject, Boolean value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(FocusTriggerHelperProperty, value);
        }

        #endregion
        #region "Initial focus"

        /// <summary>
        /// Identifies the attached InitialFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty InitialFocusProperty =
            DependencyProperty.RegisterAttached("InitialFocus", typeof(Boolean), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, InitialFocusChanged));

        /// <summary>
        /// Identifies the attached InitialFocusName dependency property.
        /// </summary>
        public static readonly DependencyProperty InitialFocusNameProperty =
            DependencyProperty.RegisterAttached("InitialFocusName", typeof(String), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(null, InitialFocusNameChanged));

        /// <summary>
        /// Identifies the attached InitialFocusProcessed dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey InitialFocusProcessedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("InitialFocusProcessed", typeof(Boolean), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the attached InitialFocusProcessed private dependency property.
        /// </summary>
        private static readonly DependencyProperty InitialFocusProcessedProperty =
            InitialFocusProcessedPropertyKey.DependencyProperty;

        /// <summary>
        /// Attaching to anything that is not a FrameworkElement is ignored, because only
        /// FrameworkElement raises Loaded. The handler is attached on every Loaded, so focus is
        /// requested again each time the element is reloaded unless a SingleInitialFocus scope
        /// above it stops it.
        /// </summary>
        private static void InitialFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
            {
                return;
            }

            // The old handler is removed before a new one is added, so that setting true twice
            // never subscribes Loaded twice. Removing a handler that was never added has no
            // effect.
            if (e.OldValue != null && (Boolean)e.OldValue)
            {
                DisconnectInitialFocus(element);
            }

            if (e.NewValue != null && (Boolean)e.NewValue)
            {
                ConnectInitialFocus(element);
            }
        }

        private static void ConnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocus_Loaded;
        }

        private static void DisconnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocus_Loaded;
        }

        /// <summary>
        /// Runs on the element that carries InitialFocus itself, which is not necessarily the
        /// control that ends up focused. For a list it may be the selected container and for an
        /// unchecked RadioButton nothing at all.
        /// </summary>
        private static void InitialFocus_Loaded(Object sender, RoutedEventArgs e)
        {
            SetInitialFocusInternal((UIElement)sender);
        }

        /// <summary>
        /// Any non-null name, including an empty one, keeps the Loaded handler attached. Changing
        /// one name to another detaches and then reattaches the handler, so there is still only one
        /// subscription.
        /// </summary>
        private static void InitialFocusNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
            {
                return;
            }

            if (e.OldValue != null)
            {
                DisconnectInitialFocusName(element);
            }

            if (e.NewValue != null)
            {
                ConnectInitialFocusName(element);
            }
        }

        private static void ConnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocusName_Loaded;
        }

        private static void DisconnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocusName_Loaded;
        }

        /// <summary>
        /// The named element is searched only among visual descendants of the sender, never the
        /// sender itself. If no match exists yet when Loaded fires, nothing gets focus and the
        /// attempt is not retried.
        /// </summary>
        private static void InitialFocusName_Loaded(Object sender, RoutedEventArgs e)
        {
            var dependencyObject = (DependencyObject)sender;

            FrameworkElement element = FindChild(dependencyObject, GetInitialFocusName(dependencyObject));
            if (element != null)
            {
                SetInitialFocusInternal(element);
            }
        }

        /// <summary>
        /// The flag lives on the SingleInitialFocus scope element and is never cleared here. After
        /// the first request that passes through a scope, every later request under it is dropped,
        /// including those from reloads.
        /// </summary>
        private static Boolean GetInitialFocusProcessed(DependencyObject dependencyObject)
        {
            return (Boolean)dependencyObject.GetValue(InitialFocusProcessedProperty);
        }

        private static void SetInitialFocusProcessed(DependencyObject dependencyObject, Boolean value)
        {
            dependencyObject.SetValue(InitialFocusProcessedPropertyKey, value);
        }

        #endregion
        #region "Auto scroll selected item into view"

        /// <summary>
        /// Identifies the attached AutoScrollSelectedItemIntoView dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoScrollSelectedItemIntoViewProperty =
            DependencyProperty.RegisterAttached("AutoScrollSelectedItemIntoView", typeof(Boolean), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, AutoScrollSelectedItemIntoViewChanged));

        /// <summary>
        /// Only Selector-derived controls are handled. A TreeView is not a Selector, so the
        /// property has no effect on it.
        /// </summary>
        private static void AutoScrollSelectedItemIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Selector selector))
            {
                return;
            }

            if (e.OldValue != null && (Boolean)e.OldValue)
            {
                DisconnectAutoScrollSelectedItemIntoView(selector);
            }

            if (e.NewValue != null && (Boolean)e.NewValue)
            {
                ConnectAutoScrollSelectedItemIntoView(selector);
            }
        }

        /// <summary>
        /// SizeChanged is handled as well as SelectionChanged, so the selected entry is scrolled
        /// back into view after a resize or the first layout, when containers may only then exist.
        /// </summary>
        private static void ConnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged += AutoScrollSelectedItemIntoView_SelectionChanged;
            selector.SizeChanged += AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void DisconnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged -= AutoScrollSelectedItemIntoView_SelectionChanged;
            selector.SizeChanged -= AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void AutoScrollSelectedItemIntoView_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        private static void AutoScrollSelectedItemIntoView_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        #endregion
        #region "Single initial focus"

        /// <summary>
        /// Identifies the attached SingleInitialFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty SingleInitialFocusProperty =
            DependencyProperty.RegisterAttached("SingleInitialFocus", typeof(Boolean), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false));

        #endregion
        #region "Focus trigger helper"

        /// <summary>
        /// Identifies the attached FocusTriggerHelper dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusTriggerHelperProperty =
            DependencyProperty.RegisterAttached("FocusTriggerHelper", typeof(Boolean), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, FocusTriggerHelperChanged));

        /// <summary>
        /// Focus is requested only on a change to true. The value must be reset to false before it
        /// can trigger focus again.
        /// </summary>
        private static void FocusTriggerHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
            {
                return;
            }

            if (e.NewValue != null && (Boolean)e.NewValue)
            {
                element.Focus();
            }
        }

        #endregion
        #region "Private methods"

        /// <summary>
        /// This is a depth-first search in visual-tree order, and the first match wins. With
        /// duplicate names the earliest element reached is returned, and it may not be the closest
        /// to the parent. Only the visual tree is searched, so elements in a template that has not
        /// yet been applied cannot be found. A null childName matches nothing because of the null
        /// Name check.
        /// </summary>
        private static FrameworkElement FindChild(DependencyObject parent, String childName)
        {
            Int32 NumChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (Int32 ChildIndex = 0; ChildIndex < NumChildren; ChildIndex++)
            {
                DependencyObject Child = VisualTreeHelper.GetChild(parent, ChildIndex);

                // This child matches?
                if (Child is FrameworkElement FrameworkElement)
                {
                    if (FrameworkElement.Name != null && FrameworkElement.Name == childName)
                    {
                        return FrameworkElement;
                    }
                }

                // Search this child's children recursively
                FrameworkElement grandChild = FindChild(Child, childName);
                if (grandChild != null)
                {
                    return grandChild;
                }
            }

            // Not found
            return null;
        }

        /// <summary>
        /// With UI virtualization the selected item may have no generated container, and then
        /// nothing is scrolled. A later SizeChanged gives another chance.
        /// </summary>
        private static void AutoScrollSelectedItemIntoViewInternal(Selector selector)
        {
            Object selectedItem = selector?.SelectedItem;
            if (selectedItem != null)
            {
                if (selector.ItemContainerGenerator.ContainerFromItem(selectedItem) is FrameworkElement container)
                {
                    container.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Disabled or not-Visible elements, and radio buttons that are not checked, are skipped
        /// before the scope check, so they do not use up a scope's single focus request.
        /// </summary>
        private static void SetInitialFocusInternal(UIElement element)
        {
            if (!element.IsEnabled || element.Visibility != Visibility.Visible || (element is RadioButton && ((RadioButton)element).IsChecked != true))
            {
                return;
            }

            // Away we go...
            DependencyObject parent = element;

            // If the element is in the single initial focus scope, then that scope has already processed the initial focus request for the current owner.
            while (parent != null)
            {
                if (GetSingleInitialFocus(parent))
                {
                    if (GetInitialFocusProcessed(parent))
                    {
                        return;
                    }

                    SetInitialFocusProcessed(parent, true);
                    break;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            // For lists, the selected entry's container gets focus so keyboard navigation starts
            // there. If there is no selection or no container has been generated, the list itself
            // gets focus. For TreeView, ContainerFromItem resolves only root-level items, so a
            // nested selection falls back to the TreeView.
            if (element is ItemsControl itemsControl)
            {
                Object selectedItem = null;
                if (itemsControl is Selector selector_)
                {
                    selectedItem = selector_.SelectedItem;
                }
                else if (itemsControl is TreeView treeView)
                {
                    selectedItem = treeView.SelectedItem;
                }

                if (selectedItem != null)
                {
                    var container = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem);
                    if (container != null)
                    {
                        container.Focus();
                        return;
                    }
                }

                element.Focus();
            }
            else
            {
                // Among a group of radio buttons marked for initial focus, only the checked one
                // takes focus. Unchecked or indeterminate (null) buttons do nothing and still
                // return, so they never fall through to the plain Focus call below.
                if (element is RadioButton radioButton)
                {
                    if (radioButton.IsChecked.HasValue)
                    {
                        if (radioButton.IsChecked.Value)
                        {
                            element.Focus();
                        }
                    }

                    return;
                }

                element.Focus();
            }
        }

        #endregion
    }
}
