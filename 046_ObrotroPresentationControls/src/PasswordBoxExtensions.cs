/*
 * Adds two attached behaviours to a WPF PasswordBox. The first links the box's password to a
 * SecureStringBindingHelper, and the second selects all text when keyboard focus arrives by means
 * other than a mouse click. Setting BindingHelper creates a private context object and stores it
 * in a hidden attached property. That context copies the helper's Data into the box, answers the
 * helper's read and write requests, and reports password edits back to the helper.
 * SelectTextOnFocus adds or removes two handlers. The mouse handler raises a hidden flag around
 * its own Focus call so the focus handler leaves the selection alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obrotro.Presentation.Controls
{
    public static class PasswordBoxExtensions
    {
        public static readonly DependencyProperty BindingHelperProperty
            = DependencyProperty.RegisterAttached("BindingHelper", typeof(SecureStringBindingHelper), typeof(PasswordBoxExtensions),
                new FrameworkPropertyMetadata(null, BindingHelperChanged));

        /// <summary>
        /// Holds the context for each box so that a later change of BindingHelper can find it and
        /// disconnect it.
        /// </summary>
        private static readonly DependencyProperty BindingHelperContextProperty
            = DependencyProperty.RegisterAttached("BindingHelperContext", typeof(BindingHelperContext), typeof(PasswordBoxExtensions));

        public static readonly DependencyProperty SelectTextOnFocusProperty
            = DependencyProperty.RegisterAttached("SelectTextOnFocus", typeof(bool), typeof(PasswordBoxExtensions),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, SelectTextOnFocusChanged));

        /// <summary>
        /// True only while the mouse handler's Focus call runs; the focus handler reads it to skip
        /// SelectAll.
        /// </summary>
        private static readonly DependencyProperty SelectTextOnFocusSkipSelectAllProperty
            = DependencyProperty.RegisterAttached("SelectTextOnFocusSkipSelectAll", typeof(bool), typeof(PasswordBoxExtensions),
                new FrameworkPropertyMetadata(false));

        public static SecureStringBindingHelper GetBindingHelper(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (SecureStringBindingHelper)dependencyObject.GetValue(BindingHelperProperty);
        }

        public static void SetBindingHelper(DependencyObject dependencyObject, SecureStringBindingHelper value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(BindingHelperProperty, value);
        }

        /// <summary>
        /// Only PasswordBox targets are acted on; on other objects the value is stored but does
        /// nothing. The old context is disconnected before a new one is made, so the previous
        /// helper stops getting events from this box.
        /// </summary>
        private static void BindingHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox passwordBox))
            {
                return;
            }

            if (e.OldValue is SecureStringBindingHelper)
            {
                ((BindingHelperContext)passwordBox.GetValue(BindingHelperContextProperty)).Disconnect();
                passwordBox.ClearValue(BindingHelperContextProperty);
            }

            if (e.NewValue is SecureStringBindingHelper bindingHelper)
            {
                var bindingHelperContext = new BindingHelperContext(bindingHelper, passwordBox);
                passwordBox.SetValue(BindingHelperContextProperty, bindingHelperContext);
            }
        }

        public static bool GetSelectTextOnFocus(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            return (bool)dependencyObject.GetValue(SelectTextOnFocusProperty);
        }

        public static void SetSelectTextOnFocus(DependencyObject dependencyObject, bool value)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            dependencyObject.SetValue(SelectTextOnFocusProperty, value);
        }

        private static void SelectTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox passwordBox))
            {
                return;
            }

            // Any value that is not a boolean counts as false, which removes the handlers.
            if (e.NewValue as bool? ?? false)
            {
                passwordBox.GotKeyboardFocus += SelectTextOnFocus_GotKeyboardFocus;
                passwordBox.PreviewMouseLeftButtonDown += SelectTextOnFocus_PreviewMouseLeftButtonDown;
            }
            else
            {
                passwordBox.GotKeyboardFocus -= SelectTextOnFocus_GotKeyboardFocus;
                passwordBox.PreviewMouseLeftButtonDown -= SelectTextOnFocus_PreviewMouseLeftButtonDown;
            }
        }

        private static void SelectTextOnFocus_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Checks OriginalSource rather than sender, so focus landing on an element inside the
            // box that is not itself a PasswordBox is ignored.
            if (!(e.OriginalSource is PasswordBox passwordBox))
            {
                return;
            }

            if ((bool)passwordBox.GetValue(SelectTextOnFocusSkipSelectAllProperty))
            {
                return;
            }

            passwordBox.SelectAll();
        }

        private static void SelectTextOnFocus_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the nearest PasswordBox. The result is null
            // when the source is not a UIElement or has no PasswordBox ancestor, and the click is
            // then left alone.
            var parent = GetParentFromVisualTree(e.OriginalSource);
            if (parent == null)
            {
                return;
            }

            var passwordBox = (PasswordBox)parent;

            // A click on a box that already has focus goes through untouched. Otherwise the box is
            // focused here, with the flag set, so the focus handler does not select all.
            if (!passwordBox.IsKeyboardFocusWithin)
            {
                try
                {
                    passwordBox.SetValue(SelectTextOnFocusSkipSelectAllProperty, true);
                    passwordBox.Focus();
                }
                finally
                {
                    // Cleared in finally so that a throwing Focus call cannot leave SelectAll
                    // disabled for later focus changes.
                    passwordBox.SetValue(SelectTextOnFocusSkipSelectAllProperty, false);
                }
            }
        }

        private static DependencyObject GetParentFromVisualTree(object source)
        {
            // Returns the source itself when it is already a PasswordBox.
            DependencyObject parent = source as UIElement;
            while (parent != null && !(parent is PasswordBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent;
        }

        /// <summary>
        /// Ties one helper to one box for as long as the attached BindingHelper value stays set;
        /// Disconnect must be called to release the three subscriptions.
        /// </summary>
        private sealed class BindingHelperContext
        {
            public BindingHelperContext(SecureStringBindingHelper bindingHelper, PasswordBox passwordBox)
            {
                BindingHelper = bindingHelper;
                PasswordBox = passwordBox;

                // Copies the initial value before subscribing to PasswordChanged, so this first
                // assignment does not call OnValueChanged.
                PasswordBox.Password = BindingHelper.Data;
                BindingHelper.ReadRequested += ReadRequested;
                BindingHelper.WriteRequested += WriteRequested;
                PasswordBox.PasswordChanged += PasswordChanged;
            }

            public void Disconnect()
            {
                BindingHelper.ReadRequested -= ReadRequested;
                BindingHelper.WriteRequested -= WriteRequested;
                PasswordBox.PasswordChanged -= PasswordChanged;
            }

            private SecureStringBindingHelper BindingHelper { get; }

            private PasswordBox PasswordBox { get; }

            private void ReadRequested(object sender, EventArgs e)
            {
                // A read hands the helper the box's SecurePassword instead of a plain string.
                BindingHelper.SecureData = PasswordBox.SecurePassword;
            }

            private void WriteRequested(object sender, EventArgs e)
            {
                // Assigning Password raises PasswordChanged, so a write also reaches
                // OnValueChanged through the handler below.
                PasswordBox.Password = BindingHelper.Data;
            }

            private void PasswordChanged(object sender, RoutedEventArgs e)
            {
                BindingHelper.OnValueChanged();
            }
        }
    }
}
