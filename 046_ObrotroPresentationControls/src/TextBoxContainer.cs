/*
 * Hosts a TextBox or PasswordBox as content and exposes read-only state (focus, whether text is
 * present, wrapping, overlay visibility) that the control template can bind to for drawing a hint
 * over the empty box. OnContentChanged attaches handlers to the hosted box and keeps them in a
 * private bundle. Focus and text events refresh only the state properties. Loaded and SizeChanged
 * also place the template's PART_HintText over the box's inner text area. When a template part or
 * that inner area cannot be found, the state is reset and OverlayVisible stays false.
 */
namespace Obrotro.Presentation.Controls
{
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;

  public class TextBoxContainer : ContentControl
  {
    /// <summary>
    /// Each key/property pair below is registered read-only, so only this class can set the value
    /// through the key, while bindings and triggers read it through the public property.
    /// </summary>
    private static readonly DependencyPropertyKey HasFocusPropertyKey;
    public static readonly DependencyProperty HasFocusProperty;
    private static readonly DependencyPropertyKey HasTextPropertyKey;
    public static readonly DependencyProperty HasTextProperty;
    public static readonly DependencyProperty HintTextProperty;
    private static readonly DependencyPropertyKey HintTextWrappingPropertyKey;
    public static readonly DependencyProperty HintTextWrappingProperty;
    private static readonly DependencyPropertyKey OverlayVisiblePropertyKey;
    public static readonly DependencyProperty OverlayVisibleProperty;

    static TextBoxContainer()
    {
      HasFocusPropertyKey = DependencyProperty.RegisterReadOnly(
        "HasFocus",
        typeof(bool),
        typeof(TextBoxContainer),
        new FrameworkPropertyMetadata(false));
      HasFocusProperty = HasFocusPropertyKey.DependencyProperty;

      HasTextPropertyKey = DependencyProperty.RegisterReadOnly(
        "HasText",
        typeof(bool),
        typeof(TextBoxContainer),
        new FrameworkPropertyMetadata(false));
      HasTextProperty = HasTextPropertyKey.DependencyProperty;

      // HintText is the only property here that callers can write; the rest are derived from the
      // hosted box.
      HintTextProperty = DependencyProperty.Register(
        "HintText",
        typeof(string),
        typeof(TextBoxContainer),
        new PropertyMetadata(null));

      HintTextWrappingPropertyKey = DependencyProperty.RegisterReadOnly(
        "HintTextWrapping",
        typeof(TextWrapping),
        typeof(TextBoxContainer),
        new FrameworkPropertyMetadata(null));
      HintTextWrappingProperty = HintTextWrappingPropertyKey.DependencyProperty;

      OverlayVisiblePropertyKey = DependencyProperty.RegisterReadOnly(
        "OverlayVisible",
        typeof(bool),
        typeof(TextBoxContainer),
        new FrameworkPropertyMetadata(false));
      OverlayVisibleProperty = OverlayVisiblePropertyKey.DependencyProperty;

      // Makes WPF look up the default style keyed by this type, which is where the template with
      // PART_Overlay and PART_HintText is expected to come from.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(TextBoxContainer),
        new FrameworkPropertyMetadata(typeof(TextBoxContainer)));
    }

    public bool HasFocus
    {
      get => (bool)GetValue(HasFocusProperty);
      private set => SetValue(HasFocusPropertyKey, value);
    }

    public bool HasText
    {
      get => (bool)GetValue(HasTextProperty);
      private set => SetValue(HasTextPropertyKey, value);
    }

    public string HintText
    {
      get => (string)GetValue(HintTextProperty);
      set => SetValue(HintTextProperty, value);
    }

    public TextWrapping HintTextWrapping
    {
      get => (TextWrapping)GetValue(HintTextWrappingProperty);
      private set => SetValue(HintTextWrappingPropertyKey, value);
    }

    public bool OverlayVisible
    {
      get => (bool)GetValue(OverlayVisibleProperty);
      private set => SetValue(OverlayVisiblePropertyKey, value);
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);

      // Detaching from the previous content first means a box that has been replaced no longer
      // updates this container's state.
      if (ContainedElements != null)
      {
        if (ContainedElements.Element != null)
        {
          ContainedElements.Element.Loaded -= ElementLoaded;
          ContainedElements.Element.GotFocus -= ElementGotFocus;
          ContainedElements.Element.LostFocus -= ElementLostFocus;
          ContainedElements.Element.SizeChanged -= ElementSizeChanged;
        }

        if (ContainedElements.TextBox != null)
        {
          ContainedElements.TextBox.TextChanged -= TextBoxTextChanged;
        }

        if (ContainedElements.PasswordBox != null)
        {
          ContainedElements.PasswordBox.PasswordChanged -= PasswordBoxPasswordChanged;
        }

        ContainedElements = null;
      }

      if (newContent != null)
      {
        var textBox = newContent as TextBox;
        var passwordBox = newContent as PasswordBox;

        // Content that is neither a TextBox nor a PasswordBox leaves ContainedElements null, so no
        // handlers are attached and the update methods are never reached through events.
        if (textBox != null || passwordBox != null)
        {
          ContainedElements = new ContainedElementsBundle
          {
            Element = (FrameworkElement)newContent,
            TextBox = textBox,
            PasswordBox = passwordBox
          };

          // Loaded and SizeChanged recompute both position and state, while focus and text changes
          // refresh only the state.
          ContainedElements.Element.Loaded += ElementLoaded;
          ContainedElements.Element.GotFocus += ElementGotFocus;
          ContainedElements.Element.LostFocus += ElementLostFocus;
          ContainedElements.Element.SizeChanged += ElementSizeChanged;

          if (ContainedElements.TextBox != null)
          {
            ContainedElements.TextBox.TextChanged += TextBoxTextChanged;
          }

          if (ContainedElements.PasswordBox != null)
          {
            ContainedElements.PasswordBox.PasswordChanged += PasswordBoxPasswordChanged;
          }
        }
      }
    }

    /// <summary>
    /// Non-null only while the content is a TextBox or PasswordBox; Element is that same object,
    /// and exactly one of TextBox or PasswordBox is set.
    /// </summary>
    private ContainedElementsBundle ContainedElements { get; set; }

    private sealed class ContainedElementsBundle
    {
      public FrameworkElement Element { get; set; }

      public TextBox TextBox { get; set; }

      public PasswordBox PasswordBox { get; set; }
    }

    private void ElementLoaded(object sender, RoutedEventArgs e)
    {
      UpdateProperties();
    }

    private void ElementGotFocus(object sender, RoutedEventArgs e)
    {
      UpdateStateProperties();
    }

    private void ElementLostFocus(object sender, RoutedEventArgs e)
    {
      UpdateStateProperties();
    }

    private void ElementSizeChanged(object sender, RoutedEventArgs e)
    {
      UpdateProperties();
    }

    private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
    {
      UpdateStateProperties();
    }

    private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
    {
      UpdateStateProperties();
    }

    /// <summary>
    /// Runs only once the hosted element is loaded or resized, because it needs the applied
    /// template and the element's realized visual children.
    /// </summary>
    private void UpdateProperties()
    {
      if (ContainedElements == null ||
          Template == null)
      {
        ClearProperties();
        return;
      }

      var overlayElement = Template.FindName("PART_Overlay", this) as FrameworkElement;
      if (overlayElement == null)
      {
        ClearProperties();
        return;
      }

      var hintTextElement = Template.FindName("PART_HintText", this) as FrameworkElement;
      if (hintTextElement == null)
      {
        ClearProperties();
        return;
      }

      // The inner text area is matched by its full type name string, not by a type reference, and
      // the first match among the elements returned by Descendents() is used.
      var textBoxViewElement = ContainedElements.Element
        .Descendents()
        .OfType<FrameworkElement>()
        .FirstOrDefault(x => x.GetType().FullName == "System.Windows.Controls.TextBoxView");
      if (textBoxViewElement == null)
      {
        ClearProperties();
        return;
      }

      UpdateStateProperties();
      // Maps the text area's top-left corner into overlay coordinates. For example, if the area
      // sits at (4, 2) relative to an overlay whose origin matches the box, the hint is placed at
      // Canvas.Left 4 and Canvas.Top 2 and sized to the area's actual width and height.
      // Canvas.Left and Canvas.Top only take effect if the hint element's parent is a Canvas.
      var overlayPosition = textBoxViewElement
        .TransformToVisual(overlayElement)
        .Transform(new Point(0.0, 0.0));
      hintTextElement.SetValue(Canvas.LeftProperty, overlayPosition.X);
      hintTextElement.SetValue(Canvas.TopProperty, overlayPosition.Y);
      hintTextElement.Height = textBoxViewElement.ActualHeight;
      hintTextElement.Width = textBoxViewElement.ActualWidth;
    }

    /// <summary>
    /// Assumes ContainedElements is non-null. That holds for every caller: the event handlers exist
    /// only while the bundle exists, and UpdateProperties checks it first.
    /// </summary>
    private void UpdateStateProperties()
    {
      HasFocus = ContainedElements.Element.IsFocused;

      if (ContainedElements.TextBox != null)
      {
        HasText = !string.IsNullOrEmpty(ContainedElements.TextBox.Text);
        HintTextWrapping = ContainedElements.TextBox.TextWrapping;
      }

      if (ContainedElements.PasswordBox != null)
      {
        // Only the length of the secure string is read, and the using block disposes it right
        // after.
        using (var securePassword = ContainedElements.PasswordBox.SecurePassword)
        {
          HasText = securePassword.Length != 0;
        }

        // PasswordBox has no TextWrapping setting, so the hint is always kept on a single line for
        // passwords.
        HintTextWrapping = TextWrapping.NoWrap;
      }

      // Setting this also happens from focus and text events, not only after a successful layout
      // pass in UpdateProperties.
      OverlayVisible = true;
    }

    /// <summary>
    /// The read-only values return to their registered defaults. OverlayVisible is instead set to
    /// false directly through its private setter.
    /// </summary>
    private void ClearProperties()
    {
      ClearValue(HasFocusPropertyKey);
      ClearValue(HasTextPropertyKey);
      ClearValue(HintTextWrappingPropertyKey);
      OverlayVisible = false;
    }
  }
}
