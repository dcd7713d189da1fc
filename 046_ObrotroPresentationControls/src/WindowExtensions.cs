/*
 * Adds an attached IsBodyDrag option that lets the user move a Window by pressing the left mouse
 * button anywhere on its body. Setting the option to true subscribes a handler that calls
 * DragMove, and setting it to false removes that handler. On elements that are not windows the
 * option has no effect.
 */
namespace Obrotro.Presentation.Controls
{
  using System;
  using System.Windows;
  using System.Windows.Input;

  public static class WindowExtensions
  {
    public static readonly DependencyProperty IsBodyDragProperty = DependencyProperty.RegisterAttached(
      "IsBodyDrag",
      typeof(bool),
      typeof(WindowExtensions),
      new FrameworkPropertyMetadata(false, IsBodyDragChanged));

    public static bool GetIsBodyDrag(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
      {
        throw new ArgumentNullException(nameof(dependencyObject));
      }

      return (bool)dependencyObject.GetValue(IsBodyDragProperty);
    }

    public static void SetIsBodyDrag(DependencyObject dependencyObject, bool value)
    {
      if (dependencyObject == null)
      {
        throw new ArgumentNullException(nameof(dependencyObject));
      }

      dependencyObject.SetValue(IsBodyDragProperty, value);
    }

    private static void IsBodyDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var window = d as Window;
      if (window == null)
      {
        return;
      }

      // The handler is removed only if the old value was true and added only if the new value is
      // true, so each change from false to true adds exactly one subscription.
      if (e.OldValue != null && (bool)e.OldValue)
      {
        window.MouseLeftButtonDown -= IsBodyDrag_MouseLeftButtonDown;
      }

      if (e.NewValue != null && (bool)e.NewValue)
      {
        window.MouseLeftButtonDown += IsBodyDrag_MouseLeftButtonDown;
      }
    }

    /// <summary>
    /// MouseLeftButtonDown bubbles up to the window, so clicks that a child control has already
    /// marked handled do not start a drag.
    /// </summary>
    private static void IsBodyDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
    {
      ((Window)sender).DragMove();
    }
  }
}
