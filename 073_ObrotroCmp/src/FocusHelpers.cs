/*
 * Adds three attached boolean properties for WPF elements. One focuses an element each time it
 * becomes visible. The other two make a TextBox either move its caret to the end or select all its
 * text when it gets keyboard focus. Each property's changed callback adds or removes static event
 * handlers on the element, so the behavior follows the property value. The two TextBox properties
 * share the same focus and mouse handlers and are kept mutually exclusive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Obrotro.Cmp
{
    public static class FocusHelpers
    {
        #region SetFocusWhenBecomeVisable

        /// <summary>
        /// Defaults to false. WPF calls the changed callback only when the value actually changes,
        /// so setting true twice does not subscribe the handler twice.
        /// </summary>
        public static readonly DependencyProperty GrabFocusWhenVisibleProperty =
            DependencyProperty.RegisterAttached(
                "GrabFocusWhenVisible",
                typeof (bool),
                typeof (FocusHelpers),
                new FrameworkPropertyMetadata(false, OnGrabFocusWhenVisibleChanged));

        /// <summary>
        /// One cached delegate instance is used for both adding and removing the IsVisibleChanged
        /// subscription.
        /// </summary>
        private static readonly DependencyPropertyChangedEventHandler handler = OnIsVisibleChanged;

        public static bool GetGrabFocusWhenVisible(DependencyObject obj)
        {
            return (bool) obj.GetValue(GrabFocusWhenVisibleProperty);
        }

        public static void SetGrabFocusWhenVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(GrabFocusWhenVisibleProperty, value);
        }

        
        private static void OnGrabFocusWhenVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = d as UIElement;
            if (null != elem)
            {
                if ((bool)e.NewValue)
                {
                    elem.IsVisibleChanged += handler;
                }
                else
                {
                    elem.IsVisibleChanged -= handler;
                }
            }
        }

        private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null != elem)
            {
                // Only a change from hidden to visible triggers focus; becoming hidden does
                // nothing.
                if (((bool)e.OldValue == false) && ((bool)e.NewValue == true))
                {
                    // Focus() only succeeds on a focusable element, so the element is made
                    // focusable first. This change stays in place after the property is cleared.
                    if (!elem.Focusable)
                    {
                        elem.Focusable = true;
                    }
                    elem.Focus();
                }
            }
        }

        #endregion

        #region EndOfTextMoveCursorOnFocus

        public static readonly DependencyProperty EndOfTextOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "EndOfTextOnFocus",
                typeof(bool),
                typeof(FocusHelpers),
                new PropertyMetadata(false, OnEndOfTextOnFocusChanged));

        public static bool GetEndOfTextOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(EndOfTextOnFocusProperty);
        }

        public static void SetEndOfTextOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(EndOfTextOnFocusProperty, value);
        }

        /// <summary>
        /// Only TextBox targets react. Turning this on first clears SelectAllTextOnFocus, whose own
        /// callback then removes the shared handlers. Subscribing afterwards leaves exactly one
        /// subscription of each. For example, with SelectAll true, setting EndOfText true runs the
        /// SelectAll callback with false, which removes both handlers, and then the two += lines
        /// add them back once.
        /// </summary>
        private static void OnEndOfTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox)
            {
                TextBox textBox = d as TextBox;
                if ((e.NewValue as bool?).GetValueOrDefault())
                {
                    if (GetSelectAllTextOnFocus(textBox))
                    {
                        SetSelectAllTextOnFocus(textBox, false);
                    }
                    textBox.GotKeyboardFocus += OnGotKeyboardFocus;
                    textBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                }
                else
                {
                    textBox.GotKeyboardFocus -= OnGotKeyboardFocus;
                    textBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                }
            }
        }

        #endregion

        #region SelectAllTextOnFocus

        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "SelectAllTextOnFocus",
                typeof(bool),
                typeof(FocusHelpers),
                new PropertyMetadata(false, OnSelectAllOnFocusChanged));

        public static bool GetSelectAllTextOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectAllTextOnFocusProperty);
        }

        public static void SetSelectAllTextOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectAllTextOnFocusProperty, value);
        }

        /// <summary>
        /// Works like the end-of-text callback with the roles swapped. Clearing EndOfTextOnFocus
        /// before subscribing keeps a single subscription per handler.
        /// </summary>
        private static void OnSelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox)
            {
                TextBox textBox = d as TextBox;
                if ((e.NewValue as bool?).GetValueOrDefault())
                {
                    if (GetEndOfTextOnFocus(textBox))
                    {
                        FocusHelpers.SetEndOfTextOnFocus(textBox, false);
                    }
                    textBox.GotKeyboardFocus += OnGotKeyboardFocus;
                    textBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                }
                else
                {
                    textBox.GotKeyboardFocus -= OnGotKeyboardFocus;
                    textBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                }
            }
        }

        #endregion

        #region Events and Methods

        /// <summary>
        /// Takes the TextBox from OriginalSource, and end-of-text wins if both properties are true.
        /// For the text "abc" the caret index becomes 3, after the last character.
        /// </summary>
        private static void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                if (GetEndOfTextOnFocus(textBox))
                {
                    textBox.CaretIndex = textBox.Text.Length;
                }
                else if (GetSelectAllTextOnFocus(textBox))
                {
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Finds the TextBox under the click. If it does not yet have keyboard focus, focuses it
        /// and marks the preview event handled, so the TextBox's own click handling does not move
        /// the caret and undo what OnGotKeyboardFocus just did. Clicks inside a TextBox that
        /// already has focus pass through unchanged.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = GetParentFromVisualTree(e.OriginalSource);
            TextBox tb = parent as TextBox;
            if (tb != null)
            {
                if (!tb.IsKeyboardFocusWithin)
                {
                    tb.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Walks up the visual parents from the clicked element until it reaches a TextBox or the
        /// root. Returns null if there is none, or if the source is not a UIElement.
        /// </summary>
        private static DependencyObject GetParentFromVisualTree(object source)
        {
            DependencyObject parent = source as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            return parent;
        }

        #endregion

    }
}
