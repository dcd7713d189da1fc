using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Obrotro.Cmp
{
  [TemplatePart(Name = ScrollAcceleratedCanvasTemplateName, Type = typeof(ScrollAcceleratedCanvas))]
  [TemplatePart(Name = ContentControlTemplateName, Type = typeof(ContentControl))]
  [TemplatePart(Name = VerticalScrollBarTemplateName, Type = typeof(ScrollBar))]
  [TemplatePart(Name = HorizontalScrollBarTemplateName, Type = typeof(ScrollBar))]
  public class AcceleratedScrollViewer : ContentControl
  {
    #region Fields
    /// <summary>
    /// Template part names. A custom style must use these exact names, or the matching fields stay
    /// null and IsScrollerLoaded stays false.
    /// </summary>
    const string ScrollAcceleratedCanvasTemplateName = "PART_ScrollAcceleratedCanvas";
    const string ContentControlTemplateName = "PART_ContentControl";
    const string VerticalScrollBarTemplateName = "PART_VerticalScrollBar";
    const string HorizontalScrollBarTemplateName = "PART_HorizontalScrollBar";
    const string RectangleTemplateName = "PART_Rectangle";

    /// <summary>
    /// Pixels moved per mouse-wheel notch, whatever the size of the wheel delta.
    /// </summary>
    const double MouseWheelDelta = 48;
    /// <summary>
    /// Pixels per line step. UpdateScrollbars assigns this to SmallChange on both bars.
    /// </summary>
    const double ScrollLineDelta = 16;

    double viewportHeight;
    double viewportWidth;
    double contentHeight;
    double contentWidth;
    double scrollbarHeight;
    double scrollbarWidth;

    ScrollAcceleratedCanvas scrollAcceleratedCanvas;
    ContentControl contentControl;
    ScrollBar verticalScrollBar;
    ScrollBar horizontalScrollBar;
    Rectangle rectangle;

    enum Commands { Invalid, LineUp, LineDown, LineLeft, LineRight, PageUp, PageDown, PageLeft, PageRight,
      SetHorizontalOffset, SetVerticalOffset, MakeVisible }
    /// <summary>
    /// One queued scroll request. Param holds the offset for the Set*Offset codes, and
    /// MakeVisibleParam is used only by MakeVisible.
    /// </summary>
    struct Command
    {
      internal Commands Code;
      internal double Param;
      internal MakeVisibleParams MakeVisibleParam;

      internal Command(Commands code, double param, MakeVisibleParams mvp)
      {
        Code = code;
        Param = param;
        MakeVisibleParam = mvp;
      }
    }
    /// <summary>
    /// A reference type, so Fetch can drop the visual reference from the slot after reading it.
    /// </summary>
    class MakeVisibleParams
    {
      internal Visual Child;
      internal Rect TargetRect;

      internal MakeVisibleParams(Visual child, Rect targetRect)
      {
        Child = child;
        TargetRect = targetRect;
      }
    }

    /// <summary>
    /// We need to be able to queue up scroll commands, because the scroller control is
    /// not always re-entrant.  The primary problem is that we apply some of our scroll commands
    /// to the scroll bars, and the scroll & scroll viewer controls expect to have direct control
    /// of the scroll bars, so they do a lot of magic with the scroll bars that seems to assume no
    /// pending layout changes.
    /// 
    /// We are lucky in our selection of commands that they can always be coalesced away if the
    /// most recent command is either the same command or an identical scroll bar command.
    /// 
    /// The tricky part is that this code is pretty loosely structured, so there isn't a single
    /// obvious place to service the command queue.  It gets serviced anyplace that a new command is
    /// enqueued and in an OnLayoutUpdate callback.  This callback is set up whenever new commands
    /// are added to the queue, and is cleared as soon as the queue is empty.
    /// </summary>
    struct CommandQueue
    {
      /// <summary>
      /// Ring buffer of 32 slots. One slot is always left unused to tell full from empty, so at
      /// most 31 commands are pending at once.
      /// </summary>
      const int QueueCapacity = 32;
      int lastWritePosition;
      int lastReadPosition;
      Command[] array;

      internal void Enqueue(Command command)
      {
        // Read and write positions are equal when empty. Each new burst starts on a fresh array
        // with both positions at 0, because Fetch drops the array once the queue drains.
        if (IsEmpty)
        {
          array = new Command[QueueCapacity];
          lastWritePosition = lastReadPosition = 0;
        }
        // Repeated Set*Offset and MakeVisible requests overwrite the newest entry instead of
        // taking a new slot.
        if (!OptimizeCommand(command))
        {
          // The write position is advanced before storing, so the first command goes into slot 1
          // and slot 0 stays unused.
          lastWritePosition = (lastWritePosition + 1) % QueueCapacity;
          // When the buffer is full, the read position is pushed forward, so the oldest pending
          // command is lost and the newest one is always kept.
          if (lastWritePosition == lastReadPosition)  // Full, throw away oldest request
          {
            lastReadPosition = (lastReadPosition + 1) % QueueCapacity;
          }
          array[lastWritePosition] = command;
        }
      }

      internal Command Fetch()
      {
        if (IsEmpty)
        {
          // On an empty queue an Invalid command is returned. ExecuteNextCommand treats that as
          // "nothing done".
          return new Command(Commands.Invalid, 0, null);
        }

        lastReadPosition = (lastReadPosition + 1) % QueueCapacity;
        Command command = array[lastReadPosition];
        // The slot is only cleared, not removed. This stops the queue from keeping the target
        // visual alive.
        array[lastReadPosition].MakeVisibleParam = null; // Free up resources
        if (IsEmpty)
        {
          // The array is dropped at empty. The next Enqueue sees IsEmpty and allocates a new one.
          array = null; // Free up resources
        }
        return command;
      }

      internal bool IsEmpty { get { return lastWritePosition == lastReadPosition; } }

      /// <summary>
      /// Returns true when the command was merged into the most recent entry. A merge happens only
      /// when the newest entry has the same code and that code is SetHorizontalOffset,
      /// SetVerticalOffset or MakeVisible. Example: two wheel notches in a row become one
      /// SetVerticalOffset carrying the second value. A SetVerticalOffset that follows a
      /// SetHorizontalOffset is still queued separately.
      /// </summary>
      bool OptimizeCommand(Command command)
      {
        // IsEmpty is checked first because the array may be null when the queue is empty.
        if (IsEmpty || 
          (command.Code != Commands.SetHorizontalOffset || array[lastWritePosition].Code != Commands.SetHorizontalOffset) && 
          (command.Code != Commands.SetVerticalOffset   || array[lastWritePosition].Code != Commands.SetVerticalOffset) &&
          (command.Code != Commands.MakeVisible         || array[lastWritePosition].Code != Commands.MakeVisible))
        {
          return false;
        }

        // Only the newest entry is updated. An older matching command further back in the queue
        // still runs in its turn.
        array[lastWritePosition].Param = command.Param;
        array[lastWritePosition].MakeVisibleParam = command.MakeVisibleParam;
        return true;
      }
    }  // CommandQueue
    CommandQueue commandQueue;
    #endregion fields

    #region Constructor
    /// <summary>
    /// Constructor.
    /// </summary>
    public AcceleratedScrollViewer()
    {
      // Viewport size is taken from this control's own size. Content size comes from
      // PART_ContentControl.
      this.SizeChanged += new SizeChangedEventHandler(ContentControl_SizeChanged);
      // The inertia handler subscribes to ScrollChanged on this instance, so it exists for the
      // whole life of the viewer, even when kinetic scrolling is off.
      kineticInertiaProcessor = new InertiaHandler(this);
    }
    #endregion

    #region Dependency Properties
    /// <summary>
    /// Disabled by default. In that mode ResizeContent fits the content to the viewport width
    /// instead of scrolling horizontally.
    /// </summary>
    public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
      DependencyProperty.Register(
        "HorizontalScrollBarVisibility",
        typeof(ScrollBarVisibility), typeof(AcceleratedScrollViewer),
        new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled, FrameworkPropertyMetadataOptions.AffectsRender,
                                      new PropertyChangedCallback(ScrollBarVisibilityChanged)));

    public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
      DependencyProperty.Register(
        "VerticalScrollBarVisibility",
        typeof(ScrollBarVisibility), typeof(AcceleratedScrollViewer),
        new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.AffectsRender,
                                      new PropertyChangedCallback(ScrollBarVisibilityChanged)));

    /// <summary>
    /// Velocity multiplier applied on every inertia tick. Values below 1 slow the scroll down;
    /// values of 1 or more never decay on their own.
    /// </summary>
    public static readonly DependencyProperty FrictionProperty =
        DependencyProperty.Register("Friction", typeof(double), typeof(AcceleratedScrollViewer),
                                      new FrameworkPropertyMetadata(.92));

    /// <summary>
    /// Pixel threshold used both to start a drag and as the smallest step a drag or inertia tick
    /// will apply.
    /// </summary>
    public static readonly DependencyProperty ScrollGranularityProperty =
      DependencyProperty.Register("ScrollGranularity", typeof(double), typeof(AcceleratedScrollViewer),
                                      new FrameworkPropertyMetadata(10.0));

    /// <summary>
    /// Turning this on attaches the preview mouse handlers; turning it off removes them.
    /// </summary>
    public static readonly DependencyProperty KineticScrollingEnabledProperty =
        DependencyProperty.Register("KineticScrollingEnabled", typeof(bool), typeof(AcceleratedScrollViewer),
                                      new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnKineticScrollingEnabledChanged)));
    #endregion

    #region Initialization
    /// <summary>
    /// Static Constructor
    /// </summary>
    static AcceleratedScrollViewer()
    {
      //  This OverrideMetadata call tells the system that this element wants to provide a style that is
      //  different than its base class.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(AcceleratedScrollViewer),
        new FrameworkPropertyMetadata(typeof(AcceleratedScrollViewer)));

      // Create a control template for AcceleratedScrollViewer
      // This template will be used in case the style is missing for this control.
      ControlTemplate controlTemplate = CreateDefaultControlTemplate();
      // This fallback template only takes effect when no style supplies one, because the default
      // style key is overridden above.
      Control.TemplateProperty.OverrideMetadata(typeof(AcceleratedScrollViewer),
        new FrameworkPropertyMetadata(controlTemplate));

      Control.IsTabStopProperty.OverrideMetadata(
          typeof(AcceleratedScrollViewer), new FrameworkPropertyMetadata(false));

      // Arrow-key focus movement stays inside the viewer, so the arrow keys reach OnKeyDown for
      // scrolling.
      KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(
          typeof(AcceleratedScrollViewer), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));

      // Bring-into-view requests from descendants are intercepted here and turned into queued
      // MakeVisible commands.
      EventManager.RegisterClassHandler(typeof(AcceleratedScrollViewer),
                                        FrameworkElement.RequestBringIntoViewEvent,
                                        new RequestBringIntoViewEventHandler(OnRequestBringIntoView));

      // All scroll commands share one handler. OnScrollCommand dispatches on the command instance.
      ExecutedRoutedEventHandler executedRoutedEventHandler = new ExecutedRoutedEventHandler(OnScrollCommand);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.LineLeftCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.LineRightCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.PageLeftCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.PageRightCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.LineUpCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.LineDownCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.PageUpCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.PageDownCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToLeftEndCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToRightEndCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToEndCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToHomeCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToTopCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToBottomCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToHorizontalOffsetCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ScrollBar.ScrollToVerticalOffsetCommand, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ComponentCommands.ScrollPageUp, executedRoutedEventHandler);
      RegisterCommandHandler(typeof(AcceleratedScrollViewer), ComponentCommands.ScrollPageDown, executedRoutedEventHandler);
    }

    private static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler)
    {
      CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(command, executedRoutedEventHandler));
    }

    private static ControlTemplate CreateDefaultControlTemplate()
    {
      // Layout is a 2x2 grid: content in cell (0,0), the vertical bar in column 1, the horizontal
      // bar in row 1, and the corner rectangle in (1,1).
      FrameworkElementFactory rootGrid = new FrameworkElementFactory(typeof(Grid), "Grid");

      FrameworkElementFactory contentColumn = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionOne");
      FrameworkElementFactory horizontalScrollBarColumn = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionTwo");
      FrameworkElementFactory contentRow = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionOne");
      FrameworkElementFactory verticalScrollBarRow = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionTwo");

      FrameworkElementFactory verticalScrollBar = new FrameworkElementFactory(typeof(ScrollBar), VerticalScrollBarTemplateName);
      FrameworkElementFactory horizontalScrollBar = new FrameworkElementFactory(typeof(ScrollBar), HorizontalScrollBarTemplateName);
      FrameworkElementFactory canvas = new FrameworkElementFactory(typeof(Canvas), "Canvas");
      FrameworkElementFactory scrollAcceleratedCanvas = new FrameworkElementFactory(typeof(ScrollAcceleratedCanvas), ScrollAcceleratedCanvasTemplateName);
      FrameworkElementFactory rectangle = new FrameworkElementFactory(typeof(Rectangle), RectangleTemplateName);
      FrameworkElementFactory contentControl = new FrameworkElementFactory(typeof(ContentControl), ContentControlTemplateName);

      // Properties on root Grid
      rootGrid.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));

      // Add the column and row definition tags to the root grid
      rootGrid.AppendChild(contentColumn);
      rootGrid.AppendChild(horizontalScrollBarColumn);
      rootGrid.AppendChild(contentRow);
      rootGrid.AppendChild(verticalScrollBarRow);
      // Children appended later are drawn on top, so the scroll bars are drawn over the content
      // canvas.
      rootGrid.AppendChild(rectangle);
      rootGrid.AppendChild(canvas);
      rootGrid.AppendChild(verticalScrollBar);
      rootGrid.AppendChild(horizontalScrollBar);

      // Properties on contentColumn
      contentColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

      // Properties on horizontalScrollBarColumn and contentRow
      horizontalScrollBarColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
      contentRow.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));

      // Properties on verticalScrollBarRow
      verticalScrollBarRow.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Auto));

      // Properties on Canvas
      canvas.SetValue(Panel.BackgroundProperty, new SolidColorBrush(System.Windows.Media.Colors.Transparent));
      canvas.SetValue(Grid.ColumnProperty, 0);
      canvas.SetValue(Grid.RowProperty, 0);
      // The outer Canvas is the clipping viewport. The inner ScrollAcceleratedCanvas is moved
      // through Canvas.Left/Top to scroll.
      canvas.AppendChild(scrollAcceleratedCanvas);

      // Properties on ScrollAcceleratedCanvas
      scrollAcceleratedCanvas.SetValue(Canvas.TopProperty, 0.0);
      scrollAcceleratedCanvas.SetValue(Canvas.LeftProperty, 0.0);
      scrollAcceleratedCanvas.SetValue(ScrollAcceleratedCanvas.ScrollableAreaClipXProperty, 0.0);
      scrollAcceleratedCanvas.SetValue(ScrollAcceleratedCanvas.ScrollableAreaClipYProperty, 0.0);
      // The clip size follows the outer canvas size, so only the viewport area of the moving
      // canvas is shown.
      Binding widthBinding = new Binding("Parent.ActualWidth");
      widthBinding.RelativeSource = RelativeSource.Self;
      scrollAcceleratedCanvas.SetBinding(ScrollAcceleratedCanvas.ScrollableAreaClipWidthProperty, widthBinding);
      Binding heightBinding = new Binding("Parent.ActualHeight");
      heightBinding.RelativeSource = RelativeSource.Self;
      scrollAcceleratedCanvas.SetBinding(ScrollAcceleratedCanvas.ScrollableAreaClipHeightProperty, heightBinding);
      scrollAcceleratedCanvas.AppendChild(contentControl);

      // Properties on ContentControl
      contentControl.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
      contentControl.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
      contentControl.SetValue(UIElement.FocusableProperty, true);
      contentControl.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));

      // Properties on verticalScrollBar
      Binding actualHeightBinding = new Binding("Parent.ActualHeight");
      actualHeightBinding.RelativeSource = RelativeSource.Self;
      verticalScrollBar.SetValue(Grid.ColumnProperty, 1);
      verticalScrollBar.SetValue(Grid.RowProperty, 0);
      // Both bars start with a 0..0 range and collapsed. UpdateScrollbars sets the real range once
      // sizes are known.
      verticalScrollBar.SetValue(ScrollBar.MinimumProperty, 0.0);
      verticalScrollBar.SetValue(ScrollBar.MaximumProperty, 0.0);
      verticalScrollBar.SetValue(ScrollBar.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
      verticalScrollBar.SetValue(Control.CursorProperty, System.Windows.Input.Cursors.Arrow);
      verticalScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, actualHeightBinding);
      verticalScrollBar.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
      verticalScrollBar.SetValue(FrameworkElement.UseLayoutRoundingProperty, new TemplateBindingExtension(FrameworkElement.UseLayoutRoundingProperty));
      verticalScrollBar.SetValue(AutomationProperties.AutomationIdProperty, "VerticalScrollBar");

      // Properties on horizontalScrollBar
      horizontalScrollBar.SetValue(Grid.ColumnProperty, 0);
      horizontalScrollBar.SetValue(Grid.RowProperty, 1);
      horizontalScrollBar.SetValue(ScrollBar.MinimumProperty, 0.0);
      horizontalScrollBar.SetValue(ScrollBar.MaximumProperty, 0.0);
      horizontalScrollBar.SetValue(ScrollBar.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
      horizontalScrollBar.SetValue(Control.CursorProperty, System.Windows.Input.Cursors.Arrow);
      horizontalScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, actualHeightBinding);
      horizontalScrollBar.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
      horizontalScrollBar.SetValue(FrameworkElement.UseLayoutRoundingProperty, new TemplateBindingExtension(FrameworkElement.UseLayoutRoundingProperty));
      horizontalScrollBar.SetValue(AutomationProperties.AutomationIdProperty, "HorizontalScrollBar");

      //Properties on rectangle 
      rectangle.SetValue(Grid.ColumnProperty, 1);
      rectangle.SetValue(Grid.RowProperty, 1);
      rectangle.SetResourceReference(Shape.FillProperty, System.Windows.Media.Colors.White);
      rectangle.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
      
      // Create and return the ControlTemplate
      ControlTemplate controlTemplate = new ControlTemplate(typeof(AcceleratedScrollViewer));
      controlTemplate.VisualTree = rootGrid;
      // Sealing makes the template immutable, so the single static instance can be shared by all
      // viewers.
      controlTemplate.Seal();
      return controlTemplate;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Enqueues the specified command.
    /// </summary>
    /// <param name="code">The command code.</param>
    /// <param name="param">The param.</param>
    /// <param name="mvp">The make visible parameters.</param>
    void EnqueueCommand(Commands code, double param, MakeVisibleParams mvp)
    {
      // Queued rather than applied directly. Scroll bar values are only changed from
      // ExecuteNextCommand.
      commandQueue.Enqueue(new Command(code, param, mvp));
      if (!commandQueue.IsEmpty)
      {
        // Commands are executed one per layout pass from OnLayoutUpdated, not here.
        EnsureLayoutUpdatedHandler();
      }
    }

    /// <summary>
    /// Executes the next command.
    /// </summary>
    /// <returns></returns>
    bool ExecuteNextCommand()
    {
      // The queue is kept while template parts are missing. The LayoutUpdated handler is also
      // kept, because ClearLayoutUpdatedHandler only detaches it when the queue is empty.
      if (!IsScrollerLoaded)
      {
        return false;
      }

      Command command = commandQueue.Fetch();
      switch (command.Code)
      {
        case Commands.Invalid:
          return false;
        case Commands.LineUp:
          // ScrollBar clamps Value to its Minimum..Maximum range, so line and page steps stop at
          // the ends.
          verticalScrollBar.Value -= verticalScrollBar.SmallChange;
          break;
        case Commands.LineDown:
          verticalScrollBar.Value += verticalScrollBar.SmallChange;
          break;
        case Commands.LineLeft:
          horizontalScrollBar.Value -= horizontalScrollBar.SmallChange;
          break;
        case Commands.LineRight:
          horizontalScrollBar.Value += horizontalScrollBar.SmallChange;
          break;
        case Commands.PageUp:
          verticalScrollBar.Value -= verticalScrollBar.LargeChange;
          break;
        case Commands.PageDown:
          verticalScrollBar.Value += verticalScrollBar.LargeChange;
          break;
        case Commands.PageLeft:
          horizontalScrollBar.Value -= horizontalScrollBar.LargeChange;
          break;
        case Commands.PageRight:
          horizontalScrollBar.Value += horizontalScrollBar.LargeChange;
          break;
        case Commands.SetHorizontalOffset:
          SetHorizontalOffsetImp(command.Param);
          break;
        case Commands.SetVerticalOffset:
          SetVerticalOffsetImp(command.Param);
          break;
        case Commands.MakeVisible:
          // Safe to dereference because only MakeVisible enqueues this code, and it always passes
          // a MakeVisibleParams.
          MakeVisibleImp(command.MakeVisibleParam.Child, command.MakeVisibleParam.TargetRect);
          break;
      }
      return true;
    }

    /// <summary>
    /// When we call SetVerticalOffset, the offset gets put into the queue, and when we get around to executing the queue,
    /// we'll execute this routine.
    /// </summary>
    /// <param name="offset">The offset.</param>
    private void SetVerticalOffsetImp(double offset)
    {
      // A NaN offset is ignored, so the scroll position is left unchanged.
      if (double.IsNaN(offset))
      {
        return;
      }

      // Clamps to 0..Maximum. This is how the infinities used by ScrollToTop, ScrollToBottom and
      // similar calls become the range ends. Example: PositiveInfinity becomes Maximum.
      double val = Math.Min(verticalScrollBar.Maximum, offset);
      val = Math.Max(0, val);

      verticalScrollBar.Value = val;
    }

    /// <summary>
    /// When we call SetHorizontalOffset, the offset gets put into the queue, and when we get around to executing the queue,
    /// we'll execute this routine.
    /// </summary>
    /// <param name="offset">The offset.</param>
    private void SetHorizontalOffsetImp(double offset)
    {
      if (double.IsNaN(offset))
      {
        return;
      }

      double val = Math.Min(horizontalScrollBar.Maximum, offset);
      val = Math.Max(0, val);

      horizontalScrollBar.Value = val;
    }

    /// <summary>
    /// When we call MakeVisible, the call gets put into the queue, and when we get around to executing the queue,
    /// we'll execute this routine.
    /// </summary>
    /// <param name="child">The child.</param>
    /// <param name="childRect">The child rect.</param>
    private void MakeVisibleImp(Visual child, Rect childRect)
    {
      // The target is the viewer itself, so the condition only accepts the viewer or its
      // descendants as the child.
      Visual targetObject = this;
      if (null != child && (targetObject == child || targetObject.IsAncestorOf(child)) && this.IsAncestorOf(targetObject))
      {
        // An empty rect means "the whole element". A UIElement uses its render size; any other
        // visual gets a zero-size rect at the origin.
        if (childRect.IsEmpty)
        {
          UIElement childAsElement = child as UIElement;
          if (null != childAsElement)
          {
            childRect = new Rect(childAsElement.RenderSize);
          }
          else
          {
            // If it's not a UIElement, it has no render size or bounds, so use an empty rectangle.
            childRect = new Rect();
          }
        }

        // This also enqueues the scroll offsets. The returned rect is the child's area that will
        // be visible, in viewport coordinates.
        Rect viewRectToMakeChildVisible = CalculateViewRectToMakeChildVisible(child, childRect);
        if (!viewRectToMakeChildVisible.IsEmpty)
        {
          GeneralTransform transform = targetObject.TransformToAncestor(this);
          viewRectToMakeChildVisible = transform.TransformBounds(viewRectToMakeChildVisible);
        }

        // Passes the visible part of the child up to outer scrolling ancestors, so nested
        // scrollers can also bring it into view.
        this.BringIntoView(viewRectToMakeChildVisible);
      }
    }

    /// <summary>
    /// Scrolls the viewable area of the content down by one line.
    /// </summary>
    public void LineDown()
    {
      EnqueueCommand(Commands.LineDown, 0, null);
    }

    /// <summary>
    /// Scrolls the viewable area of the content left by one line.
    /// </summary>
    public void LineLeft()
    {
      EnqueueCommand(Commands.LineLeft, 0, null);
    }

    /// <summary>
    /// Scrolls the viewable area of the content right by one line.
    /// </summary>
    public void LineRight()
    {
      EnqueueCommand(Commands.LineRight, 0, null);
    }

    /// <summary>
    /// Scrolls the viewable area of the content up by one line.
    /// </summary>
    public void LineUp()
    {
      EnqueueCommand(Commands.LineUp, 0, null);
    }

    /// <summary>
    /// Scrolls down the viewable area of the content by one page.
    /// </summary>
    public void PageDown()
    {
      EnqueueCommand(Commands.PageDown, 0, null);
    }

    /// <summary>
    /// Scrolls left the viewable area of the content by one page.
    /// </summary>
    public void PageLeft()
    {
      EnqueueCommand(Commands.PageLeft, 0, null);
    }

    /// <summary>
    /// Scrolls right the viewable area of the content by one page.
    /// </summary>
    public void PageRight()
    {
      EnqueueCommand(Commands.PageRight, 0, null);
    }

    /// <summary>
    /// Scrolls up the viewable area of the content by one page.
    /// </summary>
    public void PageUp()
    {
      EnqueueCommand(Commands.PageUp, 0, null);
    }

    /// <summary>
    /// Scrolls to the specified distance from the left edge that the content is horizontally scrolled.
    /// </summary>
    /// <param name="offset">
    /// The value that represents the distance from the left edge to the content that is horizontally scrolled.
    /// </param>
    public void ScrollToHorizontalOffset(double offset)
    {
      EnqueueCommand(Commands.SetHorizontalOffset, offset, null);
    }

    /// <summary>
    /// Scrolls to the specified distance from the top that the content is vertically scrolled.
    /// </summary>
    /// <param name="offset">
    /// The value that represents the distance from the top to the content that is vertically scrolled.
    /// </param>
    public void ScrollToVerticalOffset(double offset)
    {
      EnqueueCommand(Commands.SetVerticalOffset, offset, null);
    }

    /// <summary>
    /// Scrolls down and moves to the bottom of the scroll viewer content.
    /// </summary>
    public void ScrollToBottom()
    {
      EnqueueCommand(Commands.SetVerticalOffset, double.PositiveInfinity, null);
    }

    /// <summary>
    /// Scrolls left and down to the end of the scroll viewer content.
    /// </summary>
    public void ScrollToEnd()
    {
      // Each axis is queued separately. The vertical command is not merged with the horizontal one
      // because their codes differ.
      EnqueueCommand(Commands.SetHorizontalOffset, double.NegativeInfinity, null);
      EnqueueCommand(Commands.SetVerticalOffset, double.PositiveInfinity, null);
    }

    /// <summary>
    /// Scrolls left and scrolls to the top of the scroll viewer content.
    /// </summary>
    public void ScrollToHome()
    {
      EnqueueCommand(Commands.SetHorizontalOffset, double.NegativeInfinity, null);
      EnqueueCommand(Commands.SetVerticalOffset, double.NegativeInfinity, null);
    }

    /// <summary>
    /// Scrolls left to the left-most edge of the scroll viewer content.
    /// </summary>
    public void ScrollToLeftEnd()
    {
      EnqueueCommand(Commands.SetHorizontalOffset, double.NegativeInfinity, null);
    }

    /// <summary>
    /// Scrolls right to the right-most edge of the scroll viewer content.
    /// </summary>
    public void ScrollToRightEnd()
    {
      EnqueueCommand(Commands.SetHorizontalOffset, double.PositiveInfinity, null);
    }

    /// <summary>
    /// Scrolls up to the top of the scroll viewer content.
    /// </summary>
    public void ScrollToTop()
    {
      EnqueueCommand(Commands.SetVerticalOffset, double.NegativeInfinity, null);
    }

    /// <summary>
    /// Makes the visible.
    /// </summary>
    /// <param name="child">The child.</param>
    /// <param name="rect">The rect.</param>
    internal void MakeVisible(Visual child, Rect rect)
    {
      MakeVisibleParams mvp = new MakeVisibleParams(child, rect);
      EnqueueCommand(Commands.MakeVisible, 0, mvp);
    }

    /// <summary>
    /// Load the template visual children, hook up the event handlers, prepare other template visual elements
    /// </summary>
    public override void OnApplyTemplate()
    {
      // Handlers are removed from the old parts before the fields are replaced, so a template that
      // is applied again leaves no handlers on stale elements.
      UnhookEventHandlers();
      base.OnApplyTemplate();

      scrollAcceleratedCanvas = GetTemplateChild(ScrollAcceleratedCanvasTemplateName) as ScrollAcceleratedCanvas;
      contentControl = GetTemplateChild(ContentControlTemplateName) as ContentControl;
      verticalScrollBar = GetTemplateChild(VerticalScrollBarTemplateName) as ScrollBar;
      horizontalScrollBar = GetTemplateChild(HorizontalScrollBarTemplateName) as ScrollBar;
      rectangle = GetTemplateChild(RectangleTemplateName) as Rectangle;

      HookEventHandlers();
    }

    /// <summary>
    /// Gets a value indicating whether this instance is scroller loaded.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is scroller loaded; otherwise, <c>false</c>.
    /// </value>
    bool IsScrollerLoaded
    {
      get 
      {
        // All five parts must exist before queued commands run. A custom template without the
        // corner rectangle never executes any scrolling.
        return (null != scrollAcceleratedCanvas && null != contentControl && null != verticalScrollBar && null != horizontalScrollBar && null != rectangle);
      }
    }

    /// <summary>
    /// Updates the scrollbars.
    /// </summary>
    private void UpdateScrollbars()
    {
      // Called from size and property callbacks that can fire before the template is applied.
      if (null == verticalScrollBar || null == horizontalScrollBar || null == rectangle)
        return;

      // Auto makes the bar visible at first. It is collapsed further down only when the content
      // fits.
      switch (VerticalScrollBarVisibility)
      {
        case ScrollBarVisibility.Auto:
        case ScrollBarVisibility.Visible:
          {
            verticalScrollBar.Visibility = Visibility.Visible;
            break;
          }
        case ScrollBarVisibility.Disabled:
        case ScrollBarVisibility.Hidden:
          {
            verticalScrollBar.Visibility = Visibility.Collapsed;
            break;
          }
        default:
          break;
      }

      switch (HorizontalScrollBarVisibility)
      {
        case ScrollBarVisibility.Auto:
        case ScrollBarVisibility.Visible:
          {
            horizontalScrollBar.Visibility = Visibility.Visible;
            break;
          }
        case ScrollBarVisibility.Disabled:
        case ScrollBarVisibility.Hidden:
          {
            horizontalScrollBar.Visibility = Visibility.Collapsed;
            break;
          }
        default:
          break;
      }

      // The content width must be fixed before the ranges are computed, since it feeds the
      // contentWidth used below.
      ResizeContent();

      if (verticalScrollBar.Visibility == Visibility.Visible)
      {
        verticalScrollBar.ViewportSize = viewportHeight;
        // Scroll range is content size minus viewport, plus the other bar's thickness so the last
        // rows are not hidden behind the horizontal bar. Example: content 1000, viewport 400, bar
        // 17 gives Maximum 617.
        verticalScrollBar.Maximum = contentHeight - viewportHeight + scrollbarHeight;
        verticalScrollBar.LargeChange = viewportHeight;
        verticalScrollBar.SmallChange = ScrollLineDelta;
        // When the content fits, Auto hides the bar, while Visible keeps it shown with a 0..0
        // range so it cannot move.
        if (contentHeight <= viewportHeight)
        {
          if (VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
          {
            verticalScrollBar.Visibility = Visibility.Collapsed;
          }
          else if (VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
          {
            verticalScrollBar.Minimum = 0.0;
            verticalScrollBar.Maximum = 0.0;
          }
        }
      }

      if (horizontalScrollBar.Visibility == Visibility.Visible)
      {
        horizontalScrollBar.ViewportSize = viewportWidth;
        horizontalScrollBar.Maximum = contentWidth - viewportWidth + scrollbarWidth;
        horizontalScrollBar.LargeChange = viewportWidth;
        horizontalScrollBar.SmallChange = ScrollLineDelta;
        if (contentWidth <= viewportWidth)
        {
          if (HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)
          {
            horizontalScrollBar.Visibility = Visibility.Collapsed;
          }
          else if (HorizontalScrollBarVisibility == ScrollBarVisibility.Visible)
          {
            horizontalScrollBar.Minimum = 0.0;
            horizontalScrollBar.Maximum = 0.0;
          }
        }
      }

      // The corner rectangle is shown whenever either bar is visible.
      if (verticalScrollBar.Visibility == Visibility.Visible || horizontalScrollBar.Visibility == Visibility.Visible)
      {
        rectangle.Visibility = Visibility.Visible;
      }
      else
      {
        rectangle.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Horizontal and vertical scrollbar visibility changed handler
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void ScrollBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AcceleratedScrollViewer asv = d as AcceleratedScrollViewer;
      if (null != asv)
      {
        asv.UpdateScrollbars();
      }
    }

    /// <summary>
    /// Hooks the event handlers.
    /// </summary>
    private void HookEventHandlers()
    {
      if (null != contentControl)
      {
        // Hookup event handler to determine adjust the scrollviewer when the children/content sizeo changes
        contentControl.SizeChanged += new SizeChangedEventHandler(PART_ContentControl_SizeChanged);
        contentControl.MouseLeftButtonDown += new MouseButtonEventHandler(PART_ContentControl_MouseLeftButtonDown);
      }

      // Hookup event handlers to calculate new scroller displacement values, when the scrollbar positions change
      if (null != verticalScrollBar)
      {
        verticalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(PART_VerticalScrollBar_ValueChanged);
        verticalScrollBar.LayoutUpdated += new EventHandler(PART_VerticalScrollBar_LayoutUpdated);
      }

      if (null != horizontalScrollBar)
      {
        horizontalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(PART_HorizontalScrollBar_ValueChanged);
        horizontalScrollBar.LayoutUpdated += new EventHandler(PART_HorizontalScrollBar_LayoutUpdated);
      }
    }

    /// <summary>
    /// Unhooks the event handlers.
    /// </summary>
    private void UnhookEventHandlers()
    {
      if (null != contentControl)
      {
        // Unhook the event handlers that adjust the scrollviewer when the children/content size changes
        contentControl.SizeChanged -= PART_ContentControl_SizeChanged;
        contentControl.MouseLeftButtonDown -= PART_ContentControl_MouseLeftButtonDown;
      }

      // Unhook the event handlers that calculate new scroller displacement values, when the scrollbar positions change
      if (null != verticalScrollBar)
      {
        verticalScrollBar.ValueChanged -= PART_VerticalScrollBar_ValueChanged;
        verticalScrollBar.LayoutUpdated -= PART_VerticalScrollBar_LayoutUpdated;
      }

      if (null != horizontalScrollBar)
      {
        horizontalScrollBar.ValueChanged -= PART_HorizontalScrollBar_ValueChanged;
        horizontalScrollBar.LayoutUpdated -= PART_HorizontalScrollBar_LayoutUpdated;
      }
    }

    /// <summary>
    /// Handles the SizeChanged event of the ContentControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
    private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // This is the size of the whole viewer, scroll bars included. Bar thickness is accounted for
      // separately through scrollbarWidth and scrollbarHeight.
      viewportHeight = e.NewSize.Height;
      viewportWidth = e.NewSize.Width;
      UpdateScrollbars();
    }

    private void PART_ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      contentHeight = e.NewSize.Height;
      contentWidth = e.NewSize.Width;
      UpdateScrollbars();
    }

    private void ResizeContent()
    {
      FrameworkElement content = Content as FrameworkElement;
      if (null != contentControl && null != content)
      {
        // Horizontal Disabled sets the content width to the viewport minus the vertical bar.
        // Example: viewport 500, bar 17, content 600 gives width 483. Every other case restores
        // automatic width.
        if (HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled && viewportHeight > 0 && viewportWidth > 0 && contentHeight > 0 && contentWidth > 0)
        {
          // Clamped at 0 so a viewport narrower than the bar never yields a negative width.
          double scale = Math.Max(0, (viewportWidth - scrollbarWidth) / contentWidth);
          contentControl.Width = contentWidth * scale;
        }
        else
        {
          contentControl.Width = double.NaN;
        }
      }
    }

    /// <summary>
    /// Determines whether object is valid scroll bar visibility.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    /// 	<c>true</c> if [is valid scroll bar visibility] [the specified o]; otherwise, <c>false</c>.
    /// </returns>
    static internal bool IsValidScrollBarVisibility(object o)
    {
      // The unboxing cast throws if the object is not a ScrollBarVisibility.
      ScrollBarVisibility v = (ScrollBarVisibility)o;
      return (v == ScrollBarVisibility.Disabled ||
              v == ScrollBarVisibility.Auto ||
              v == ScrollBarVisibility.Hidden ||
              v == ScrollBarVisibility.Visible);
    }

    /// <summary>
    /// When some element within our ScrollViewer calls bringIntoView, find it and calculate the new view area.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RequestBringIntoViewEventArgs"/> instance containing the event data.</param>
    private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
      AcceleratedScrollViewer scrollViewer = sender as AcceleratedScrollViewer;
      Visual targetObject = e.TargetObject as Visual;
      // The viewer's own requests are not handled, so they bubble on to outer scrollers. Only
      // requests from true descendants are taken over.
      if (null != scrollViewer && null != targetObject && targetObject != scrollViewer && targetObject.IsDescendantOf(scrollViewer))
      {
        // Marked handled so no outer scroller also reacts to the original request.
        e.Handled = true;
        scrollViewer.MakeVisible(targetObject, e.TargetRect);
      }
    }

    /// <summary>
    /// Called when [scroll command].
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="args">The instance containing the event data.</param>
    private static void OnScrollCommand(object target, ExecutedRoutedEventArgs args)
    {
      // Offset commands whose parameter is not a double are ignored silently.
      if (args.Command == ScrollBar.LineLeftCommand)
      {
        ((AcceleratedScrollViewer)target).LineLeft();
      }
      else if (args.Command == ScrollBar.LineRightCommand)
      {
        ((AcceleratedScrollViewer)target).LineRight();
      }
      else if (args.Command == ScrollBar.PageLeftCommand)
      {
        ((AcceleratedScrollViewer)target).PageLeft();
      }
      else if (args.Command == ScrollBar.PageRightCommand)
      {
        ((AcceleratedScrollViewer)target).PageRight();
      }
      else if (args.Command == ScrollBar.LineUpCommand)
      {
        ((AcceleratedScrollViewer)target).LineUp();
      }
      else if (args.Command == ScrollBar.LineDownCommand)
      {
        ((AcceleratedScrollViewer)target).LineDown();
      }
      else if (args.Command == ScrollBar.PageUpCommand || args.Command == ComponentCommands.ScrollPageUp)
      {
        ((AcceleratedScrollViewer)target).PageUp();
      }
      else if (args.Command == ScrollBar.PageDownCommand || args.Command == ComponentCommands.ScrollPageDown)
      {
        ((AcceleratedScrollViewer)target).PageDown();
      }
      else if (args.Command == ScrollBar.ScrollToEndCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToEnd();
      }
      else if (args.Command == ScrollBar.ScrollToHomeCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToHome();
      }
      else if (args.Command == ScrollBar.ScrollToLeftEndCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToLeftEnd();
      }
      else if (args.Command == ScrollBar.ScrollToRightEndCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToRightEnd();
      }
      else if (args.Command == ScrollBar.ScrollToTopCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToTop();
      }
      else if (args.Command == ScrollBar.ScrollToBottomCommand)
      {
        ((AcceleratedScrollViewer)target).ScrollToBottom();
      }
      else if (args.Command == ScrollBar.ScrollToHorizontalOffsetCommand && args.Parameter is double)
      {
        ((AcceleratedScrollViewer)target).ScrollToHorizontalOffset((double)args.Parameter);
      }
      else if (args.Command == ScrollBar.ScrollToVerticalOffsetCommand && args.Parameter is double)
      {
        ((AcceleratedScrollViewer)target).ScrollToVerticalOffset((double)args.Parameter);
      }
    }

    /// <summary>
    /// Calculates the view rect to make child visible.
    /// </summary>
    /// <param name="child">The child.</param>
    /// <param name="childRect">The child rect.</param>
    /// <returns></returns>
    private Rect CalculateViewRectToMakeChildVisible(Visual child, Rect childRect)
    {
      // Check to see if we are scrolling toward a non-visual child
      if (childRect.IsEmpty || child == null || child == this || !this.IsAncestorOf(child))
      {
        return Rect.Empty;
      }

      // Convert from the child's coordinate system to that of the ScrollViewer.
      // The parameter to TransformToVisual determines the direction of the transform
      GeneralTransform gt = child.TransformToAncestor(this);
      childRect = gt.TransformBounds(childRect);

      // Make sure our childRect isn't empty
      if (!childRect.IsEmpty)
      {
        // Postion the child rect in content/scrollable area coordinates by adding the view port offset
        Rect viewPortRect = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
        // Converts from viewport coordinates to content coordinates by adding the current scroll
        // offsets.
        childRect.X += viewPortRect.X;
        childRect.Y += viewPortRect.Y;

        // Calculate and set the new content/scrollable area offset based on our current view port area and the
        // desired bounding region of our child element/card
        double newX = ComputeScrollPositionWithMinimalScroll(viewPortRect.Left, viewPortRect.Right, childRect.Left, childRect.Right);
        double newY = ComputeScrollPositionWithMinimalScroll(viewPortRect.Top, viewPortRect.Bottom, childRect.Top, childRect.Bottom);

        // These are only queued, so HorizontalOffset and VerticalOffset do not change until a
        // later layout pass.
        ScrollToHorizontalOffset(newX);
        ScrollToVerticalOffset(newY);

        // Pass back the child's bounding region within the scrollable area to use for further viewing area
        // calculations
        viewPortRect.X = newX;
        viewPortRect.Y = newY;
        childRect.Intersect(viewPortRect);

        // Adjust the child rect so that its coordinates are now based relative to our viewable area
        // and no longer to the complete content/scrollable area
        if (!childRect.IsEmpty)
        {
          // Back to viewport-relative coordinates for the ancestor BringIntoView.
          childRect.X -= viewPortRect.X;
          childRect.Y -= viewPortRect.Y;
        }
      }

      // Return the proper rect that specifies our new child bounding rect to use when bubbling this command up
      // to ancestors
      return childRect;
    }

    /// <summary>
    /// Computes the scroll position with minimal scroll.
    /// </summary>
    /// <param name="topOrLeftViewPosition">The top or left view position.</param>
    /// <param name="bottomOrRightViewPosition">The bottom or right view position.</param>
    /// <param name="topOrLeftChildPosition">The top or left child position.</param>
    /// <param name="bottomOrRightChildPosition">The bottom or right child position.</param>
    /// <returns></returns>
    private static double ComputeScrollPositionWithMinimalScroll(double topOrLeftViewPosition, double bottomOrRightViewPosition, double topOrLeftChildPosition, double bottomOrRightChildPosition)
    {            
        // The child starts before the view and ends before the view's far edge, so it sticks out
        // on the near side.
        bool cond1 = DoubleUtil.LessThan(topOrLeftChildPosition, topOrLeftViewPosition) && DoubleUtil.LessThan(bottomOrRightChildPosition, bottomOrRightViewPosition);
        // The child ends after the view and starts after the view's near edge, so it sticks out on
        // the far side.
        bool cond2 = DoubleUtil.GreaterThan(bottomOrRightChildPosition, bottomOrRightViewPosition) && DoubleUtil.GreaterThan(topOrLeftChildPosition, topOrLeftViewPosition);
        // The child is larger than the view.
        bool cond3 = bottomOrRightChildPosition - topOrLeftChildPosition > bottomOrRightViewPosition - topOrLeftViewPosition;

        if (cond1)
        {
            // A child that sticks out on the near side and fits is aligned to its near edge.
            if (!cond3)
            {
                return topOrLeftChildPosition;
            }
        }

        if (cond2)
        {
          // A child that sticks out on the far side and is larger than the view is aligned to its
          // near edge, so its start is shown.
          if (cond3)
          {
            return topOrLeftChildPosition;
          }
        }

        // The child is already fully inside the view, or it covers the whole view, so the position
        // is kept.
        if (!cond1 && !cond2)
        {
            return topOrLeftViewPosition;
        }

        // Aligns the child's far edge with the view's far edge. Example: view 100..300 and child
        // 350..400 give 400 - 200 = 200.
        return bottomOrRightChildPosition - (bottomOrRightViewPosition - topOrLeftViewPosition);        
    }

    /// <summary>
    /// Handles the ValueChanged event for the Vertical ScrollBar
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Double}"/> instance containing the event data.</param>
    private void PART_VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (null != scrollAcceleratedCanvas)
      {
        // Scrolling moves the inner canvas by the negative of the bar value. HorizontalOffset and
        // VerticalOffset read it back from there.
        Canvas.SetTop(scrollAcceleratedCanvas, -1.0 * e.NewValue);
        FireScrollChanged();
      }
    }

     /// <summary>
    /// Handles the ValueChanged event for the Horizontal ScrollBar
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Double}"/> instance containing the event data.</param>
    private void PART_HorizontalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (null != scrollAcceleratedCanvas)
      {
        Canvas.SetLeft(scrollAcceleratedCanvas, -1.0 * e.NewValue);
        FireScrollChanged();
      }
    }
    
    public event EventHandler<ScrollArgs> ScrollChanged;

    private void FireScrollChanged()
    {     
      EventHandler<ScrollArgs> h = ScrollChanged;

      // Offsets come from the canvas position, so they match what the HorizontalOffset and
      // VerticalOffset properties return.
      if (h != null)
        h(this, new ScrollArgs() { HorizontalOffset = -Canvas.GetLeft(scrollAcceleratedCanvas), VerticalOffset = -Canvas.GetTop(scrollAcceleratedCanvas) });
    }

    /// <summary>
    /// Handles LayoutUpdated event for the VerticalScrollBar
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The instance containing the event data.</param>
    private void PART_VerticalScrollBar_LayoutUpdated(object sender, EventArgs e)
    {
      // If the visibility of the VerticalScrollBar it set to NoVisibility or Hidden then collapse the ScrollBar
      // NOTE: It only gets hidden when it's visible initially. If it's collapsed the it's not necessary to collapse it again.
      if (null != verticalScrollBar)
      {
        // A bar that is shown while its setting is Disabled or Hidden is collapsed. The resulting
        // layout pass then clears its thickness through the branch below.
        if ((VerticalScrollBarVisibility == ScrollBarVisibility.Disabled ||
             VerticalScrollBarVisibility == ScrollBarVisibility.Hidden) &&
            verticalScrollBar.Visibility != Visibility.Collapsed)
        {
          verticalScrollBar.Visibility = Visibility.Collapsed;
          return;
        }

        // Pick up the width of the VerticalScrollBar and update the ScrollBar visibility and the ViewportHeight
        if (scrollbarWidth == 0.0 && verticalScrollBar.Visibility == Visibility.Visible)
        {
          scrollbarWidth = verticalScrollBar.ActualWidth;
          UpdateScrollbars();
        }
        else if (scrollbarWidth != 0.0 && verticalScrollBar.Visibility == Visibility.Collapsed)
        {
          scrollbarWidth = 0.0;
          UpdateScrollbars();
        }
      }
    }

    /// <summary>
    /// Handles LayoutUpdated event for the HorizontalScrollBar.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The instance containing the event data.</param>
    private void PART_HorizontalScrollBar_LayoutUpdated(object sender, EventArgs e)
    {
      // If the visibility of the HorizontalScrollBar it set to NoVisibility or Hidden then collapse the ScrollBar
      // NOTE: It only gets hidden when it's visible initially. If it's collapsed the it's not necessary to collapse it again.
      if (null != horizontalScrollBar)
      {
        if ((HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled ||
             HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden) &&
            horizontalScrollBar.Visibility != Visibility.Collapsed)
        {
          horizontalScrollBar.Visibility = Visibility.Collapsed;
          return;
        }

        // Pick up the height of the HorizontalScrollBar and update the ScrollBar visibility and the ViewportWidth
        if (scrollbarHeight == 0.0 && horizontalScrollBar.Visibility == Visibility.Visible)
        {
          scrollbarHeight = horizontalScrollBar.ActualHeight;
          UpdateScrollbars();
        }
        else if (scrollbarHeight != 0.0 && horizontalScrollBar.Visibility == Visibility.Collapsed)
        {
          scrollbarHeight = 0.0;
          UpdateScrollbars();
        }
      }
    }

    /// <summary>
    /// Handles the MouseLeftButtonDown routed event for PART_ContentControl
    /// Used to shift focus to the containing ScrollViewer when ContentControl or its children are clicked
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void PART_ContentControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Let this element gain focus if it did not
      ContentControl cc = sender as ContentControl;
      if (null != cc)
        cc.Focus();
    }

    /// <summary>
    /// Called when a Key is pressed while focus is on this control.
    /// </summary>
    /// <param name="e">Event data for the event..</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      ScrollInDirection(e);
    }

    /// <summary>
    /// Called before the MouseWheel event occurs.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
      // When the mouse wheel is scrolled, allow the ScrollViewer to move.
      if (!e.Handled)
      {
        if (e.Delta > 0)
        {
          // The wheel step is based on the bar's current value, not on an offset still pending in
          // the queue.
          EnqueueCommand(Commands.SetVerticalOffset, verticalScrollBar.Value - MouseWheelDelta, null);
        }
        else
        {
          EnqueueCommand(Commands.SetVerticalOffset, verticalScrollBar.Value + MouseWheelDelta, null);
        }

        // Marked handled so an enclosing scroller does not also scroll on the same wheel event.
        e.Handled = true;
      }
    }

    /// <summary>
    /// Scrolls the in direction.
    /// </summary>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    private void ScrollInDirection(KeyEventArgs e)
    {
      bool ctrl = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0;
      bool alt = (e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != 0x0000;
      // Nullable only in form; it always holds true or false.
      bool? rightToLeft = this.FlowDirection == FlowDirection.RightToLeft;

      // Alt combinations are left unhandled for menus and access keys.
      if (alt) return;

      switch (e.Key)
      {
        case Key.PageUp:
          PageUp();
          e.Handled = true;
          break;
        case Key.PageDown:
          PageDown();
          e.Handled = true;
          break;
        case Key.End:
          // Home and End act horizontally, and with Ctrl they act vertically.
          if (!ctrl)
          {
            ScrollToRightEnd();
          }
          else
          {
            ScrollToBottom();
          }
          e.Handled = true;
          break;
        case Key.Home:
          if (!ctrl)
          {
            ScrollToLeftEnd();
          }
          else
          {
            ScrollToTop();
          }
          e.Handled = true;
          break;
        case Key.Left:
          // Under right-to-left flow, the Left and Right keys swap direction.
          if (rightToLeft == false)
          {
            LineLeft();
          }
          else
          {
            LineRight();
          }
          e.Handled = true;
          break;
        case Key.Up:
          LineUp();
          e.Handled = true;
          break;
        case Key.Right:
          if (rightToLeft == false)
          {
            LineRight();
          }
          else
          {
            LineLeft();
          }
          e.Handled = true;
          break;
        case Key.Down:
          LineDown();
          e.Handled = true;
          break;
      }
    }

    /// <summary>
    /// Hook up an OnLayoutUpdate call to keep to execute queued operations, and prompt a new layout.
    /// </summary>
    void EnsureLayoutUpdatedHandler()
    {
      // Attached at most once. The stored delegate is what allows it to be detached later.
      if (layoutUpdatedHandler == null)
      {
        layoutUpdatedHandler = new EventHandler(OnLayoutUpdated);
        LayoutUpdated += layoutUpdatedHandler;
      }
      // Forces a layout pass, so LayoutUpdated fires even when nothing else changes.
      InvalidateArrange();
    }

    /// <summary>
    /// Remove the LayoutUpdated handler when the command queue is empty so we don't waste cycles running that
    /// callback when it isn't needed.
    /// </summary>
    void ClearLayoutUpdatedHandler()
    {
      // Kept attached while commands remain, so each later layout pass runs the next one.
      if (layoutUpdatedHandler != null && commandQueue.IsEmpty)
      {
        LayoutUpdated -= layoutUpdatedHandler;
        layoutUpdatedHandler = null;
      }
    }

    /// <summary>
    /// Execute a queued command, if present, Hang onto the LayoutUpdated handler if there is more pending work
    /// Can be called from other places in the code, but is always called from the LayoutUpdated handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    void OnLayoutUpdated(object sender, EventArgs e)
    {
      // One command per pass. Each one triggers a new arrange, so the next command sees the layout
      // produced by the previous one.
      if (ExecuteNextCommand())
      {
        InvalidateArrange();
      }
      else
      {
        ClearLayoutUpdatedHandler();
      }
    }

    #endregion

    #region Properties

    EventHandler layoutUpdatedHandler;

    #region HorizontalOffset

    /// <summary>
    /// Gets the viewable HorizontalOffset of the scrollable content.
    /// </summary>
    /// <value></value>
    public double HorizontalOffset
    {
      get
      {
        if (null != scrollAcceleratedCanvas)
        {
          return (-Canvas.GetLeft(scrollAcceleratedCanvas));
        }

        return 0.0;
      }
    }

    #endregion

    #region VerticalOffset

    /// <summary>
    /// Gets the viewable vertical offset of the scrollable content.
    /// </summary>
    /// <value></value>
    public double VerticalOffset
    {
      get
      {
        if (null != scrollAcceleratedCanvas)
        {
          return (-Canvas.GetTop(scrollAcceleratedCanvas));
        }

        return 0.0;
      }
    }

    #endregion

    #region ViewportWidth

    /// <summary>
    /// Gets the width of the viewport.
    /// </summary>
    /// <value>The width of the viewport.</value>
    public double ViewportWidth
    {
      get { return viewportWidth; }
    }

    #endregion ViewportWidth

    #region ViewportHeight

    /// <summary>
    /// Gets the height of the viewport.
    /// </summary>
    /// <value>The height of the viewport.</value>
    public double ViewportHeight
    {
      get { return viewportHeight; }
    }

    #endregion ViewportHeight

    #region ScrollableWidth

    /// <summary>
    /// Gets the total horizontal range over which content can be scrolled.
    /// </summary>
    /// <value></value>
    public double ScrollableWidth
    {
      // Throws if the template has not been applied, since the bar field is still null then.
      get { return horizontalScrollBar.Maximum; }
    }

    #endregion

    #region ScrollableHeight

    /// <summary>
    /// Gets the total vertical range over which content can be scrolled.
    /// </summary>
    /// <value></value>
    public double ScrollableHeight
    {
      get { return verticalScrollBar.Maximum; }
    }

    #endregion

    #region HorizontalScrollBarVisibility

    /// <summary>
    /// Gets or sets the Visibility of the horizontal scrollbar.
    /// </summary>
    /// <value></value>
    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
      get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
      set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
    }

    #endregion

    #region VerticalScrollBarVisibility

    /// <summary>
    /// Gets or sets the Visibility of the vertical scrollbar.
    /// </summary>
    /// <value></value>
    public ScrollBarVisibility VerticalScrollBarVisibility
    {
      get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
      set { SetValue(VerticalScrollBarVisibilityProperty, value); }
    }

    #endregion

    #region FrictionProperty
    /// <summary>
    /// Gets or sets the friction.
    /// </summary>
    /// <value>The friction.</value>
    public double Friction
    {
      get { return (double)GetValue(FrictionProperty); }
      set { SetValue(FrictionProperty, value); }
    }
    #endregion

    #region ScrollGranularityProperty
    /// <summary>
    /// Gets or sets the scroll granularity.
    /// </summary>
    /// <value>The scroll granularity.</value>
    public double ScrollGranularity
    {
      get { return (double)GetValue(ScrollGranularityProperty); }
      set { SetValue(ScrollGranularityProperty, value); }
    }
    #endregion

    #region KineticScrollingEnabledProperty
    /// <summary>
    /// Gets or sets a value indicating whether [kinetic scrolling enabled].
    /// </summary>
    /// <value>
    /// 	<c>true</c> if [kinetic scrolling enabled]; otherwise, <c>false</c>.
    /// </value>
    public bool KineticScrollingEnabled
    {
      get { return (bool)GetValue(KineticScrollingEnabledProperty); }
      set { SetValue(KineticScrollingEnabledProperty, value); }
    }

    /// <summary>
    /// Handler for when KineticScrollingEnabled Dependency Property value changes
    /// </summary>
    /// <param name="d">The object that fired this event, normally our AcceleratedScrollViewer.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void OnKineticScrollingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {

      // d should always be an AcceleratedScrollViewer
      AcceleratedScrollViewer scroller = d as AcceleratedScrollViewer;
      
      // Each change to true adds the handlers once more. They are static, so the same delegates
      // are removed on false.
      if ((bool)e.NewValue == true)             // If KinenticScrolling is enabled...
      {
        scroller.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown; // ... add these event handlers
        scroller.PreviewMouseMove += OnPreviewMouseMove;
        scroller.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
      }
      else
      {                                       // If KineticScrolling is not enabled... remove the respective event handlers.
        scroller.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        scroller.PreviewMouseMove -= OnPreviewMouseMove;
        scroller.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
      }
    }

    #region Mouse response handlers
    /// <summary>
    /// Called when [preview mouse left button down].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      AcceleratedScrollViewer scrollViewer = (AcceleratedScrollViewer)sender;

      // Every press starts a fresh gesture. Any running inertia is stopped, and the press point
      // and offsets become the drag origin.
      scrollViewer.isMouseCapturedForKineticScrolling = false;
      if (scrollViewer.IsMouseOver)
      {
        scrollViewer.kineticInertiaProcessor.StopInertiaScroll();
        Point point = e.GetPosition(scrollViewer);
        scrollViewer.dragScrollStartPoint = point;
        scrollViewer.dragScrollStartOffset = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
        scrollViewer.canStartDragScrolling = true;
      }
    }

    /// <summary>
    /// Called when [preview mouse move].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
      AcceleratedScrollViewer scrollViewer = (AcceleratedScrollViewer)sender;

      if (scrollViewer.canStartDragScrolling)
      {
        // The button was released outside the usual up path, so the drag may not start.
        if (Mouse.LeftButton != MouseButtonState.Pressed)
          scrollViewer.canStartDragScrolling = false;

        // Mouse capture is taken only after the pointer moves more than ScrollGranularity, so
        // plain clicks still reach the content.
        if (Mouse.LeftButton == MouseButtonState.Pressed && !scrollViewer.IsMouseCaptured && !scrollViewer.isMouseCapturedForKineticScrolling &&
            DraggedEnoughToStartScrolling(scrollViewer.dragScrollStartPoint, e.GetPosition(scrollViewer), scrollViewer.ScrollGranularity))
        {
          scrollViewer.isMouseCapturedForKineticScrolling = true;
          scrollViewer.CaptureMouse();
        }
      }

      if (scrollViewer.IsMouseCaptured)
      {
        Point scrollMousePoint = e.GetPosition(scrollViewer);

        Point dragScrollStartPoint = scrollViewer.dragScrollStartPoint;
        // The offset moves opposite to the pointer. Dragging down by 50 from offset 200 targets
        // offset 150.
        Point diff = new Point(dragScrollStartPoint.X - scrollMousePoint.X,
            dragScrollStartPoint.Y - scrollMousePoint.Y);
        Point dragScrollStartOffset = scrollViewer.dragScrollStartOffset;

        Point offset = new Point(dragScrollStartOffset.X + diff.X,
            dragScrollStartOffset.Y + diff.Y);

        InertiaHandler inertiaHandler = scrollViewer.kineticInertiaProcessor;
        if (inertiaHandler != null)
        {
          // Velocity is sampled on each captured move, and the last sample is what inertia starts
          // with.
          inertiaHandler.SetVelocity(scrollMousePoint);
          inertiaHandler.ScrollTarget = offset;
        }
        double scrollGranularity = scrollViewer.ScrollGranularity;
        Point amountScrolled = new Point(offset.X - scrollViewer.HorizontalOffset,
            offset.Y - scrollViewer.VerticalOffset);

        // Moves smaller than the granularity are not applied. This keeps the queue from filling
        // with tiny offset changes.
        if (Math.Abs(amountScrolled.X) >= scrollGranularity)
        {
          scrollViewer.ScrollToHorizontalOffset(offset.X);
        }
        if (Math.Abs(amountScrolled.Y) >= scrollGranularity)
        {
          scrollViewer.ScrollToVerticalOffset(offset.Y);
        }
        // Handled so the content does not act on moves that are part of a drag.
        e.Handled = true;
      }
    }

    /// <summary>
    /// Determines whether [is dragged enough to start scrolling] [the specified start].
    /// </summary>
    /// <param name="start">The start.</param>
    /// <param name="current">The current.</param>
    /// <param name="scrollGranularity">The scroll granularity.</param>
    /// <returns>
    /// 	<c>true</c> if [is dragged enough to start scrolling] [the specified start]; otherwise, <c>false</c>.
    /// </returns>
    private static bool DraggedEnoughToStartScrolling(Point start, Point current, double scrollGranularity)
    {
      Vector move = current - start;
      // Move.Length is never negative. The comparison is strict, so a move exactly equal to the
      // granularity does not start a drag.
      return (Math.Abs(move.Length) > scrollGranularity);
    }

    /// <summary>
    /// Called when [preview mouse left button up].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      AcceleratedScrollViewer scrollViewer = (AcceleratedScrollViewer)sender;

      if (scrollViewer.IsMouseCaptured)
      {
        scrollViewer.isMouseCapturedForKineticScrolling = false;
        scrollViewer.ReleaseMouseCapture();
        // Inertia starts only when a drag actually captured the mouse. A plain click only clears
        // the drag flag.
        scrollViewer.kineticInertiaProcessor.StartInertiaScroll();
      }

      scrollViewer.canStartDragScrolling = false;
    }
    #endregion
    #endregion

    #region Kinetic scrolling variables
    Point dragScrollStartPoint;
    Point dragScrollStartOffset;

    bool canStartDragScrolling;
    bool isMouseCapturedForKineticScrolling;

    InertiaHandler kineticInertiaProcessor;
    #endregion

    #region Kinetic scrolling processor
    /// <summary>
    /// Keeps the drag going after release. On each 20 ms tick it moves the target by the velocity
    /// and then scales the velocity by Friction.
    /// </summary>
    private class InertiaHandler : IDisposable
    {
      public InertiaHandler(AcceleratedScrollViewer scroller)
      {
        if (scroller == null)
        {
          throw new ArgumentNullException("scroller");
        }
        this.scroller = scroller;

        // Records the offset that actually resulted from each scroll that inertia applies. The
        // tick handler uses it to detect scrolling from another source.
        this.scroller.ScrollChanged += new EventHandler<ScrollArgs>(scroller_ScrollChanged);

        animationTimer = new System.Windows.Threading.DispatcherTimer();
        animationTimer.Interval = new TimeSpan(0, 0, 0, 0, VelocityTimeIntervalMs);
        animationTimer.Tick += new EventHandler(this.HandleWorldTimerTick);

        this.lastInertiaScrollPosition = new Point();

        this.stopWatch = new System.Diagnostics.Stopwatch();
        this.stopWatch.Start();
        this.previousPointMs = stopWatch.ElapsedMilliseconds;
      }

      public Point ScrollTarget
      {
        get
        {
          return this.scrollTarget;
        }
        set
        {
          this.scrollTarget = value;
          // Marks a new target as already applied, so the next tick only moves once the target has
          // moved on by minScrollAmount.
          this.lastAppliedScrollTarget = this.scrollTarget;
          this.firstInertiaScroll = true;
        }
      }

      public void Dispose()
      {
        this.scroller.ScrollChanged -= new EventHandler<ScrollArgs>(scroller_ScrollChanged);
        this.animationTimer.Stop();
        this.stopWatch.Stop();
      }

      public void SetVelocity(Point currentPoint)
      {
        // The direction is reversed, to match the drag offset, where the content moves against the
        // pointer.
        Vector velocity = previousPoint - currentPoint;
        long now = this.stopWatch.ElapsedMilliseconds;
        // Converts to pixels per tick. Example: 30 px in 15 ms is 2 px/ms, which gives a velocity
        // of 40 px per 20 ms tick.
        velocity = velocity / (double)(now - previousPointMs);
        this.velocity = velocity * (double)VelocityTimeIntervalMs;
        previousPoint = currentPoint;
        previousPointMs = now;
      }

      public void StartInertiaScroll()
      {
        this.animationTimer.Start();
        this.firstInertiaScroll = true;
        // The smallest step is taken when inertia starts, so later changes to ScrollGranularity do
        // not affect a running fling.
        this.minScrollAmount = this.scroller.ScrollGranularity;
      }

      public void StopInertiaScroll()
      {
        // Velocity is cleared too, so a later StartInertiaScroll without new samples does not
        // move.
        this.velocity.X = 0.0;
        this.velocity.Y = 0.0;
        this.animationTimer.Stop();
      }

      private void scroller_ScrollChanged(object sender, ScrollArgs e)
      {
        if (this.updateLastScrollPosition)
        {
          this.updateLastScrollPosition = false;
          this.lastInertiaScrollPosition.X = e.HorizontalOffset;
          this.lastInertiaScrollPosition.Y = e.VerticalOffset;
        }
      }

      private void HandleWorldTimerTick(object sender, EventArgs e)
      {
        try
        {
          // If it isn't the first inertia scroll, make sure that the user didn't try to scroll on us!
          if (!firstInertiaScroll && !updateLastScrollPosition)
          {
            if (!DoubleUtil.AreClose(scroller.HorizontalOffset, lastInertiaScrollPosition.X) || !DoubleUtil.AreClose(scroller.VerticalOffset, lastInertiaScrollPosition.Y))
            {
              this.StopInertiaScroll();
              return;
            }
          }

          // Steps smaller than minScrollAmount build up in scrollTarget until they are large
          // enough to apply.
          if (Math.Abs(scrollTarget.X - lastAppliedScrollTarget.X) >= minScrollAmount)
          {
            firstInertiaScroll = false;
            updateLastScrollPosition = true;
            scroller.ScrollToHorizontalOffset(scrollTarget.X);
            lastAppliedScrollTarget.X = scrollTarget.X;
          }

          if (Math.Abs(scrollTarget.Y - lastAppliedScrollTarget.Y) >= minScrollAmount)
          {
            firstInertiaScroll = false;
            updateLastScrollPosition = true;
            scroller.ScrollToVerticalOffset(scrollTarget.Y);
            lastAppliedScrollTarget.Y = scrollTarget.Y;
          }
          scrollTarget.X += velocity.X;
          scrollTarget.Y += velocity.Y;

          // With Friction 0.92, 40 px per tick falls to 1 px after about 45 ticks, which is about
          // 0.9 s.
          velocity = velocity * (scroller.Friction);

          bool hitHorizontalEdge = false;
          if (velocity.X > 0 && scroller.HorizontalOffset >= scroller.ScrollableWidth)
          {
            hitHorizontalEdge = true;
          }
          else if (velocity.X < 0 && scroller.HorizontalOffset <= 0)
          {
            hitHorizontalEdge = true;
          }
          // A speed of 1 px per tick or less counts as stopped on that axis.
          if (Math.Abs(velocity.X) <= 1)
          {
            hitHorizontalEdge = true;
          }

          bool hitVerticalEdge = false;
          if (velocity.Y > 0 && scroller.VerticalOffset >= scroller.ScrollableHeight)
          {
            hitVerticalEdge = true;
          }
          else if (velocity.Y < 0 && scroller.VerticalOffset <= 0)
          {
            hitVerticalEdge = true;
          }
          if (Math.Abs(velocity.Y) <= 1)
          {
            hitVerticalEdge = true;
          }

          // Inertia runs until both axes are stopped, either at an edge or by slowing down.
          if (hitHorizontalEdge && hitVerticalEdge)
          {
            StopInertiaScroll();
          }
        }
        catch (ArgumentOutOfRangeException)
        {
          // The timer is stopped but the velocity is kept. A later StartInertiaScroll would resume
          // with it.
          animationTimer.Stop();
        }
      }

      const int VelocityTimeIntervalMs = 20;
      AcceleratedScrollViewer scroller;
      System.Windows.Threading.DispatcherTimer animationTimer;
      Point scrollTarget;
      Point lastAppliedScrollTarget;
      double minScrollAmount;
      Point lastInertiaScrollPosition;
      bool updateLastScrollPosition;
      bool firstInertiaScroll = true;

      System.Diagnostics.Stopwatch stopWatch;
      long previousPointMs;
      Point previousPoint;
      Vector velocity;
    }
    #endregion
    #endregion properties
  }
}
