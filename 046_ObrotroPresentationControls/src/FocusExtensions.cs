using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// Extensions for managing focus in WPF applications.
	/// </summary>
	public static class FocusExtensions
	{
		/// <summary>
		/// The dependency property backing the FocusOnLoad attached property.
		/// </summary>
		public static readonly DependencyProperty FocusOnLoadProperty = DependencyProperty.RegisterAttached("FocusOnLoad", typeof(bool), typeof(FocusExtensions), new FrameworkPropertyMetadata(false, FocusOnLoadChanged));

		/// <summary>
		/// The dependency property backing the FocusOnLoadName attached property.
		/// </summary>
		public static readonly DependencyProperty FocusOnLoadNameProperty = DependencyProperty.RegisterAttached("FocusOnLoadName", typeof(string), typeof(FocusExtensions), new FrameworkPropertyMetadata(null, FocusOnLoadNameChanged));

		/// <summary>
		/// The dependency property backing the FocusOnVisible attached property.
		/// </summary>
		public static readonly DependencyProperty FocusOnVisibleProperty = DependencyProperty.RegisterAttached("FocusOnVisible", typeof(bool), typeof(FocusExtensions), new FrameworkPropertyMetadata(false, FocusOnVisibleChanged));

		/// <summary>
		/// The dependency property backing the FocusOnVisibleName attached property.
		/// </summary>
		public static readonly DependencyProperty FocusOnVisibleNameProperty = DependencyProperty.RegisterAttached("FocusOnVisibleName", typeof(string), typeof(FocusExtensions), new FrameworkPropertyMetadata(null, FocusOnVisibleNameChanged));

		/// <summary>
		/// Gets the value of the FocusOnLoad attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusOnLoad property.</param>
		/// <returns>The value of the property.</returns>
		public static bool GetFocusOnLoad(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (bool)dependencyObject.GetValue(FocusOnLoadProperty);
		}

		/// <summary>
		/// Sets the value of the FocusOnLoad attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusOnLoad property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetFocusOnLoad(DependencyObject dependencyObject, bool value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(FocusOnLoadProperty, value);
		}

		/// <summary>
		/// Handler for changes to the FocusOnLoad property.
		/// </summary>
		/// <param name="d">The object whose property changed.</param>
		/// <param name="e">Information about the property change.</param>
		private static void FocusOnLoadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only FrameworkElement exposes Loaded, so the property does nothing on other element
			// types.
			var element = d as FrameworkElement;
			if (element == null)
			{
				return;
			}

			// Detach before attaching so that setting true twice leaves exactly one Loaded
			// handler; the null checks keep an unset old or new value from failing the cast.
			if (e.OldValue != null && (bool)e.OldValue)
			{
				element.Loaded -= FocusOnLoad_Loaded;
			}
			if (e.NewValue != null && (bool)e.NewValue)
			{
				element.Loaded += FocusOnLoad_Loaded;
			}
		}

		/// <summary>
		/// Handler for the Loaded event of elements with the FocusOnLoad property set to true.
		/// </summary>
		/// <param name="sender">The object on which the event was raised.</param>
		/// <param name="e">Data about the event.</param>
		private static void FocusOnLoad_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded fires again each time the element is re-added to a tree, so focus is taken on
			// every load, not just the first, unless a SingleFocus ancestor blocks it.
			SetFocusInternal((UIElement)sender);
		}

		/// <summary>
		/// Gets the value of the FocusOnLoadName attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusOnLoadName property.</param>
		/// <returns>The value of the property.</returns>
		public static string GetFocusOnLoadName(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (string)dependencyObject.GetValue(FocusOnLoadNameProperty);
		}

		/// <summary>
		/// Sets the value of the FocusOnLoadName attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusOnLoadName property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetFocusOnLoadName(DependencyObject dependencyObject, string value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(FocusOnLoadNameProperty, value);
		}

		/// <summary>
		/// Handler for changes to the FocusOnLoadName property.
		/// </summary>
		/// <param name="d">The object whose property changed.</param>
		/// <param name="e">Information about the property change.</param>
		private static void FocusOnLoadNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if (element == null)
			{
				return;
			}

			// Any non-null name counts as on, so changing one name to another unhooks and rehooks
			// the same handler; the name itself is read fresh when Loaded fires.
			if (e.OldValue != null)
			{
				element.Loaded -= FocusOnLoadName_Loaded;
			}
			if (e.NewValue != null)
			{
				element.Loaded += FocusOnLoadName_Loaded;
			}
		}

		/// <summary>
		/// Handler for the Loaded event of elements with the FocusOnLoadName property set.
		/// </summary>
		/// <param name="sender">The object on which the event was raised.</param>
		/// <param name="e">Data about the event.</param>
		private static void FocusOnLoadName_Loaded(object sender, RoutedEventArgs e)
		{
			var parent = (DependencyObject)sender;
			// The search runs over the visual tree at load time, so a child created later by a
			// template or items generator is not found and focus is silently skipped.
			var childElement = FindChild(parent, GetFocusOnLoadName(parent));
			if (childElement == null)
			{
				return;
			}

			SetFocusInternal(childElement);
		}

		/// <summary>
		/// Gets the value of the FocusOnVisible attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusOnVisible property.</param>
		/// <returns>The value of the property.</returns>
		public static bool GetFocusOnVisible(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (bool)dependencyObject.GetValue(FocusOnVisibleProperty);
		}

		/// <summary>
		/// Sets the value of the FocusOnVisible attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusOnVisible property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetFocusOnVisible(DependencyObject dependencyObject, bool value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(FocusOnVisibleProperty, value);
		}

		/// <summary>
		/// Handler for changes to the FocusOnVisibile property.
		/// </summary>
		/// <param name="d">The object whose property changed.</param>
		/// <param name="e">Information about the property change.</param>
		private static void FocusOnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Visibility is watched through a property descriptor rather than an event because
			// UIElement raises no change event for the local Visibility value.
			if (!(d is UIElement))
			{
				return;
			}

			// AddValueChanged keeps a strong reference to the element, so an element left with
			// FocusOnVisible true stays alive until the property is set back to false.
			var propertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement));
			if (e.OldValue != null && (bool)e.OldValue)
			{
				propertyDescriptor.RemoveValueChanged(d, FocusOnVisible_VisibilityChanged);
			}
			if (e.NewValue != null && (bool)e.NewValue)
			{
				propertyDescriptor.AddValueChanged(d, FocusOnVisible_VisibilityChanged);
			}
		}

		/// <summary>
		/// Handler for the Visibile events of elements with the FocusOnVisibile property set to true.
		/// </summary>
		/// <param name="sender">The object on which the event was raised.</param>
		/// <param name="e">Data about the event.</param>
		private static void FocusOnVisible_VisibilityChanged(object sender, EventArgs e)
		{
			var element = sender as UIElement;
			var visibility = (Visibility?)element?.GetValue(UIElement.VisibilityProperty);
			// This reacts only to the element's own Visibility turning Visible, not to an ancestor
			// being shown; the Name variant below uses IsVisible for that.
			if (visibility == Visibility.Visible)
			{
				SetFocusInternal(element);
			}
		}

		/// <summary>
		/// Gets the value of the FocusOnVisibileName attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusOnVisibileName property.</param>
		/// <returns>The value of the property.</returns>
		public static string GetFocusOnVisibleName(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (string)dependencyObject.GetValue(FocusOnVisibleNameProperty);
		}

		/// <summary>
		/// Sets the value of the FocusOnVisibileName attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusOnVisibileName property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetFocusOnVisibleName(DependencyObject dependencyObject, string value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(FocusOnVisibleNameProperty, value);
		}

		/// <summary>
		/// Handler for changes to the FocusOnVisibileName property.
		/// </summary>
		/// <param name="d">The object whose property changed.</param>
		/// <param name="e">Information about the property change.</param>
		private static void FocusOnVisibleNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The Name variant listens to IsVisibleChanged, which also follows ancestors'
			// visibility and whether the element is in a visible tree.
			var element = d as FrameworkElement;
			if (element == null)
			{
				return;
			}

			if (e.OldValue != null)
			{
				element.IsVisibleChanged -= FocusOnVisibleName_IsVisibleChanged;
			}
			if (e.NewValue != null)
			{
				element.IsVisibleChanged += FocusOnVisibleName_IsVisibleChanged;
			}
		}

		/// <summary>
		/// Handler for the IsVisibile events of elements with the FocusOnVisibileName property set to true.
		/// </summary>
		/// <param name="sender">The object on which the event was raised.</param>
		/// <param name="e">Data about the event.</param>
		private static void FocusOnVisibleName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Becoming hidden also raises IsVisibleChanged; only the change to visible moves
			// focus.
			if (e.NewValue == null || !(bool)e.NewValue)
			{
				return;
			}

			var parent = (DependencyObject)sender;
			var childElement = FindChild(parent, GetFocusOnVisibleName(parent));
			if (childElement == null)
			{
				return;
			}

			SetFocusInternal(childElement);
		}

		/// <summary>
		/// The key for the read-only FocusProcessed attached property.
		/// </summary>
		private static readonly DependencyPropertyKey FocusProcessedPropertyKey = DependencyProperty.RegisterAttachedReadOnly("FocusProcessed", typeof(bool), typeof(FocusExtensions), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// The dependency property backing the FocusProcessed attached property.
		/// </summary>
		private static readonly DependencyProperty FocusProcessedProperty = FocusProcessedPropertyKey.DependencyProperty;

		/// <summary>
		/// The dependency property backing the SingleFocus attached property.
		/// </summary>
		public static readonly DependencyProperty SingleFocusProperty = DependencyProperty.RegisterAttached("SingleFocus", typeof(bool), typeof(FocusExtensions), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// The dependency property backing the FocusBindingHelper attached property.
		/// </summary>
		public static readonly DependencyProperty FocusBindingHelperProperty = DependencyProperty.RegisterAttached("FocusBindingHelper", typeof(FocusBindingHelper), typeof(FocusExtensions), new FrameworkPropertyMetadata(null, FocusBindingHelperChanged));

		/// <summary>
		/// Gets the value of the FocusProcessedProperty attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusProcessed property.</param>
		/// <returns>The value of the property.</returns>
		private static bool GetFocusProcessed(DependencyObject dependencyObject)
		{
			return (bool)dependencyObject.GetValue(FocusProcessedProperty);
		}

		/// <summary>
		/// Sets the value of the FocusProcessed attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusProcessed property.</param>
		/// <param name="value">The new value of the property.</param>
		private static void SetFocusProcessed(DependencyObject dependencyObject, bool value)
		{
			dependencyObject.SetValue(FocusProcessedPropertyKey, value);
		}

		/// <summary>
		/// Gets the value of the SingleFocus attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the SingleFocus property.</param>
		/// <returns>The value of the property.</returns>
		public static bool GetSingleFocus(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (bool)dependencyObject.GetValue(SingleFocusProperty);
		}

		/// <summary>
		/// Sets the value of the SingleFocus attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the SingleFocus property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetSingleFocus(DependencyObject dependencyObject, bool value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(SingleFocusProperty, value);
		}

		/// <summary>
		/// Gets the value of the FocusBindingHelper attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to get the FocusBindingHelper property.</param>
		/// <returns>The value of the property.</returns>
		public static FocusBindingHelper GetFocusBindingHelper(DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			return (FocusBindingHelper)dependencyObject.GetValue(FocusBindingHelperProperty);
		}

		/// <summary>
		/// Sets the value of the FocusBindingHelper attached property.
		/// </summary>
		/// <param name="dependencyObject">The object on which to set the FocusBindingHelper property.</param>
		/// <param name="value">The new value of the property.</param>
		public static void SetFocusBindingHelper(DependencyObject dependencyObject, FocusBindingHelper value)
		{
			if (dependencyObject == null)
			{
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(FocusBindingHelperProperty, value);
		}

		/// <summary>
		/// Handler for changes to the FocusBindingHelper property.
		/// </summary>
		/// <param name="d">The object whose property changed.</param>
		/// <param name="e">Information about the property change.</param>
		private static void FocusBindingHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if (element == null)
			{
				return;
			}

			// Each element holds at most one context, so the old one must be unsubscribed before
			// it is replaced, or the previous helper would keep focusing this element.
			if (e.OldValue is FocusBindingHelper)
			{
				// If there was previous focus binding helper, disconnect from it
				var fbhContext = (FocusBindingHelperContext)element.GetValue(FocusBindingHelperContextProperty);
				fbhContext.Disconnect();
				element.ClearValue(FocusBindingHelperContextProperty);
			}

			var fbh = e.NewValue as FocusBindingHelper;
			if (fbh != null)
			{
				// If there is a new focus binding helper, create a context
				var fbhContext = new FocusBindingHelperContext(fbh, element);
				// The context is stored on the element so the next change can find and disconnect
				// it; the helper's event also keeps the context and element reachable while
				// attached.
				element.SetValue(FocusBindingHelperContextProperty, fbhContext);
			}
		}

		/// <summary>
		/// The dependency property backing the FocusBindingHelperContext attached property.
		/// </summary>
		private static readonly DependencyProperty FocusBindingHelperContextProperty = DependencyProperty.RegisterAttached("FocusBindingHelperContext", typeof(FocusBindingHelperContext), typeof(FocusExtensions));

		/// <summary>
		/// Context object used to store the binding helper an element is listening to.
		/// </summary>
		private sealed class FocusBindingHelperContext
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="FocusBindingHelperContext"/> class.
			/// </summary>
			/// <param name="bindingHelper">The binding helper.</param>
			/// <param name="element">The element.</param>
			public FocusBindingHelperContext(FocusBindingHelper bindingHelper, FrameworkElement element)
			{
				BindingHelper = bindingHelper;
				Element = element;
				BindingHelper.FocusTriggered += FocusTriggered;
			}

			/// <summary>
			/// Disconnects this context.
			/// </summary>
			public void Disconnect()
			{
				BindingHelper.FocusTriggered -= FocusTriggered;
			}

			/// <summary>
			/// Gets the binding helper.
			/// </summary>
			private FocusBindingHelper BindingHelper { get; }

			/// <summary>
			/// Gets the element.
			/// </summary>
			private FrameworkElement Element { get; }

			/// <summary>
			/// Handles the FocusTriggered event of <see cref="FocusBindingHelper"/> instances referenced by instance.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The <see cref="FocusTriggeredEventArgs"/> instance containing the event data.</param>
			private void FocusTriggered(object sender, FocusTriggeredEventArgs e)
			{
				// Requests raised by the view model pass true to bypass SingleFocus, because an
				// explicit request should always win over the one-shot rule.
				if (string.IsNullOrEmpty(e.Name))
				{
					// If a name isn't specified then set focus on the main element
					SetFocusInternal(Element, true);
					return;
				}

				// Find a child with the given name and set focus to it
				var childElement = FindChild(Element, e.Name);
				if (childElement == null)
				{
					return;
				}

				SetFocusInternal(childElement, true);
			}
		}

		/// <summary>
		/// Finds the child element with the specified name.
		/// </summary>
		/// <param name="parent">The parent element to search.</param>
		/// <param name="childName">The name of the child to find.</param>
		/// <returns>The child element or <c>null</c> if no match could be found.</returns>
		private static FrameworkElement FindChild(DependencyObject parent, string childName)
		{
			// Depth-first and pre-order: the first match found, in child order, wins, even if a
			// shallower element with the same name sits in a later branch.
			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);

				// If the child element has a matching name, return it
				if (child is FrameworkElement childElement && childElement.Name != null && childElement.Name == childName)
				{
					return childElement;
				}

				// If the child element doesn't have a matching name, traverse the tree further
				childElement = FindChild(child, childName);
				if (childElement != null)
				{
					return childElement;
				}
			}

			// We've reached the end of the visual tree without finding a matching element
			return null;
		}

		/// <summary>
		/// Sets focus to the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="ignoreExtendedFocusProperties">
		/// Indicates whether to ignore the extended focus properties (e.g. SingleFocus, DataContextChanged).
		/// </param>
		private static void SetFocusInternal(UIElement element, bool ignoreExtendedFocusProperties = false)
		{
			// Don't focus unless it is enabled and visible
			if (!element.IsEnabled || element.Visibility != Visibility.Visible)
			{
				return;
			}

			// If not ignoring extended focus properties, loop through ancestors and
			// check for Focus attributes
			if (!ignoreExtendedFocusProperties)
			{
				// The walk starts at the element itself and stops at the nearest SingleFocus
				// scope; outer scopes are not consulted or marked.
				for (var ancestor = (DependencyObject)element; ancestor != null; ancestor = VisualTreeHelper.GetParent(ancestor))
				{
					// If there is an ancestor with the SingleFocus property set
					if (GetSingleFocus(ancestor))
					{
						// If the ancestor has already been focused once, abort
						if (GetFocusProcessed(ancestor))
						{
							return;
						}

						// Otherwise, record the focus
						SetFocusProcessed(ancestor, true);
						break;
					}
				}
			}

			// If the element is an item control, set focus to the selected item (if one exists)
			var itemsControl = element as ItemsControl;
			if (itemsControl != null)
			{
				object selectedItem = null;
				if (itemsControl is Selector selector)
				{
					selectedItem = selector.SelectedItem;
				}
				else if (itemsControl is TreeView treeview)
				{
					selectedItem = treeview.SelectedItem;
				}

				if (selectedItem != null)
				{
					// The container is null when the selected item is not generated, for example
					// when virtualised off screen; focus then falls through to the control itself.
					var selectedItemElement = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem);
					if (selectedItemElement != null)
					{
						selectedItemElement.Focus();
						return;
					}
				}
			}

			// If the element is a RadioButton, it is only focusable if it is checked
			if (element is RadioButton radioButton)
			{
				// Focusing an unchecked radio button would check it when focus moves by arrow
				// keys, so an unchecked one takes no focus at all.
				if (radioButton.IsChecked.HasValue && radioButton.IsChecked.Value)
				{
					element.Focus();
				}
				return;
			}

			// Set focus to the element
			element.Focus();
		}
	}
}
