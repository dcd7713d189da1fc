/*
 * Adds an attached SelectTextOnFocus option for any TextBoxBase. When the option is on, gaining
 * keyboard focus selects all text, except when focus comes from a left mouse click on an unfocused
 * box, so the click can still place the caret. A private attached flag passes that exception from
 * the mouse handler to the focus handler during the Focus() call.
 */
namespace Obrotro.Presentation.Controls
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Media;

  public static class TextBoxExtensions
  {
    public static readonly DependencyProperty SelectTextOnFocusProperty = DependencyProperty.RegisterAttached(
      "SelectTextOnFocus",
      typeof(bool),
      typeof(TextBoxExtensions),
      new FrameworkPropertyMetadata(
        false,
        FrameworkPropertyMetadataOptions.AffectsRender,
        SelectTextOnFocusChanged));

    /// <summary>
    /// A transient per-box flag that is set only for the duration of the Focus() call made by the
    /// mouse handler.
    /// </summary>
    private static readonly DependencyProperty SelectTextOnFocusSkipSelectAllProperty = DependencyProperty.RegisterAttached(
      "SelectTextOnFocusSkipSelectAll",
      typeof(bool),
      typeof(TextBoxExtensions),
      new FrameworkPropertyMetadata(false));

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

    /// <summary>
    /// WPF calls this only when the value actually changes, so setting true twice does not
    /// subscribe twice. Elements that are not TextBoxBase accept the property but ignore it.
    /// </summary>
    private static void SelectTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBox = d as TextBoxBase;
      if (textBox == null)
      {
        return;
      }

      if ((e.NewValue as bool?).GetValueOrDefault(false))
      {
        textBox.GotKeyboardFocus += SelectTextOnFocus_GotKeyboardFocus;
        textBox.PreviewMouseLeftButtonDown += SelectTextOnFocus_PreviewMouseLeftButtonDown;
      }
      else
      {
        textBox.GotKeyboardFocus -= SelectTextOnFocus_GotKeyboardFocus;
        textBox.PreviewMouseLeftButtonDown -= SelectTextOnFocus_PreviewMouseLeftButtonDown;
      }
    }

    private static void SelectTextOnFocus_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Uses OriginalSource rather than sender, so select-all runs only when the box itself
      // receives focus and not when focus lands on an element inside it.
      var textBox = e.OriginalSource as TextBoxBase;
      if (textBox == null)
      {
        return;
      }

      if ((bool)textBox.GetValue(SelectTextOnFocusSkipSelectAllProperty))
      {
        return;
      }

      textBox.SelectAll();
    }

    private static void SelectTextOnFocus_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The click usually hits an element inside the box's template, so the handler walks up the
      // visual tree to the owning box.
      var textBox = GetParentFromVisualTree(e.OriginalSource) as TextBoxBase;
      if (textBox == null)
      {
        return;
      }

      // A box that already has focus is left alone, so its normal click handling (caret placement,
      // drag selection) proceeds.
      if (!textBox.IsKeyboardFocusWithin)
      {
        try
        {
          // Focusing here raises GotKeyboardFocus synchronously while the flag is true, so
          // select-all is skipped. The finally block clears the flag even if Focus throws.
          textBox.SetValue(SelectTextOnFocusSkipSelectAllProperty, true);
          textBox.Focus();
        }
        finally
        {
          textBox.SetValue(SelectTextOnFocusSkipSelectAllProperty, false);
        }
      }
    }

    /// <summary>
    /// Returns the source itself when it is a TextBoxBase, its nearest TextBoxBase visual ancestor
    /// otherwise, and null if there is none or if the source is not a UIElement.
    /// </summary>
    private static DependencyObject GetParentFromVisualTree(object source)
    {
      DependencyObject element = source as UIElement;

      while (element != null &&
             !(element is TextBoxBase))
      {
        element = VisualTreeHelper.GetParent(element);
      }

      return element;
    }
  }
}
