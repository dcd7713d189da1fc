/*
 * Keeps WPF windows that opt in through an attached property sized to the CMP session: an Obrotro
 * protocol connection gets a borderless window pinned at (0,0) with the client viewport's size,
 * any other known connection gets a normal resizable window matched to its owner or to
 * DefaultWindowSize, and an unknown state gets a maximized borderless window. Initalise must run
 * first; it stores the API object, subscribes to session and viewport events and fetches the
 * viewport asynchronously. Registered windows are held through weak references in a lock-guarded
 * list. Each event snapshots the last viewport and client state into RefreshLayouts, which lays
 * out every live window on its own dispatcher. A separate attached property binds a window
 * content's ScaleTransform to the API's DPI scaling factors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace Obrotro.Cmp
{
    /// <summary>
    /// A helper class that automatically keeps Window objects sized appropriately to work with
    /// CMP session seamless window mode and frameless window mode.
    ///
    /// To use, you must create a CmpWpfApi instance at application startup, and then add the
    /// AutoWindowLayout.LayoutEnabled="True" attribute to any Window where you wish CMP to manage the
    /// size of that window dynamically at runtime.
    /// </summary>
    public class AutoWindowLayout
    {
        /// <summary>
        /// Win32 SetWindowPos flag bits; DoViewportMatch ORs them into a short, which is widened to
        /// int when passed to SetWindowPos.
        /// </summary>
        const short SWP_NOSIZE = 0x0001;
        const short SWP_NOMOVE = 0x0002;
        const short SWP_NOZORDER = 0x0004;
        const short SWP_NOACTIVATE = 0x0010;
        const short SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// Work In Progress - may be changed or removed. Used by platform specific code.
        /// </summary>
        public static readonly DependencyProperty FallbackWindowStyleProperty = DependencyProperty.RegisterAttached(
                "FallbackWindowStyle",
                typeof(WindowStyle),
                typeof(AutoWindowLayout),
                new UIPropertyMetadata(WindowStyle.ThreeDBorderWindow));

        /// <summary>
        /// Work In Progress - may be changed or removed. Used by platform specific code.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static WindowStyle GetFallbackWindowStyle(DependencyObject obj)
        {
            // The fallback style, ThreeDBorderWindow unless set, is what LayoutWindow and
            // Window_Activated apply whenever ShowWindowChrome is true.
            return (WindowStyle)obj.GetValue(FallbackWindowStyleProperty);
        }

        /// <summary>
        /// Work In Progress - may be changed or removed. Used by platform specific code.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static void SetFallbackWindowStyle(DependencyObject obj, WindowStyle value)
        {
            obj.SetValue(FallbackWindowStyleProperty, value);
        }

        /// <summary>
        /// The default window size when not connected via ObrotroProtocol (like local RDP)
        /// </summary>
        private static Size defaultWindowSize = new Size(1024, 768);
        /// <summary>
        /// The default window size when not connected via ObrotroProtocol (like local RDP)
        /// </summary>        
        public static Size DefaultWindowSize
        { 
            get
            {
                // Reads under stateLock, the same lock the setter and the window registry use.
                lock (stateLock)
                {
                    return defaultWindowSize;
                }
            }
            set
            {
                lock (stateLock)
                {
                    // Negative components are made positive because the Size constructor rejects
                    // negative values; for example, setting (-800, 600) stores 800 by 600.
                    // LayoutWindow reads this value only for a chrome-showing window that has no
                    // owner.
                    defaultWindowSize = new System.Windows.Size(Math.Abs(value.Width), Math.Abs(value.Height));
                }
            }
        }

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        [Obsolete("Use LayoutEnabledProperty instead")]
        public static readonly DependencyProperty EnableProperty = DependencyProperty.RegisterAttached(
                "Enable",
                typeof(bool),
                typeof(AutoWindowLayout),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnLayoutEnabledChanged)));

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        [Obsolete("Use GetLayoutEnabled instead")]
        public static bool GetEnable(DependencyObject obj)
        {
            // Enable and LayoutEnabled both route their changes to OnLayoutEnabledChanged, so
            // either one registers or unregisters the window in the same way.
            return (bool)obj.GetValue(EnableProperty);
        }

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        [Obsolete("Use SetLayoutEnabled instead")]
        public static void SetEnable(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableProperty, value);
        }

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        public static readonly DependencyProperty LayoutEnabledProperty = DependencyProperty.RegisterAttached(
                "LayoutEnabled",
                typeof(bool),
                typeof(AutoWindowLayout),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnLayoutEnabledChanged)));

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        public static bool GetLayoutEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(LayoutEnabledProperty);
        }

        /// <summary>
        /// Indicates if this window should be hooked up to CMP for resizing.
        /// </summary>
        public static void SetLayoutEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(LayoutEnabledProperty, value);
        }

        /// <summary>
        /// Guards registeredWindows and defaultWindowSize.
        /// </summary>
        private static object stateLock = new object();
        /// <summary>
        /// Weak references, so registering a window does not keep it from being collected; dead
        /// entries are pruned by ManageRegisteredWindows.
        /// </summary>
        private static List<WeakReference> registeredWindows = new List<WeakReference>();
        /// <summary>
        /// Latest viewport and client state seen from CMP. Both start null, and a null state makes
        /// LayoutWindow produce a maximized borderless window until Initalise or an event fills it.
        /// </summary>
        private static ViewportInfo lastViewportInfo = null;
        private static ClientState lastConnectionState = null;
        /// <summary>
        /// Set by Initalise; VerifyInitialised throws while it is null.
        /// </summary>
        private static CmpWpfApi apiRef = null;

        /// <summary>
        /// Acts only on Window targets; setting the property on any other element type has no
        /// effect.
        /// </summary>
        private static void OnLayoutEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if (window != null)
            {
                if ((bool)e.NewValue)
                {
                    // Scans for an existing live entry so that setting the property to true twice
                    // neither adds a second reference nor hooks the events twice.
                    bool windowFound = false;
                    lock (stateLock)
                    {
                        foreach (var windowRef in registeredWindows)
                        {
                            if (windowRef.IsAlive)
                            {
                                try
                                {
                                    Window tmpWindow = (Window)windowRef.Target;
                                    if (object.ReferenceEquals(window, tmpWindow))
                                    {
                                        windowFound = true;
                                        break;
                                    }
                                }
                                catch (InvalidOperationException)
                                {
                                }
                            }
                        }

                        if (!windowFound)
                        {
                            registeredWindows.Add(new WeakReference(window));
                        }
                    }

                    // Event hookup and the first layout happen outside the lock and only for a new
                    // registration; that first layout uses whatever viewport and state were last
                    // cached.
                    if (!windowFound)
                    {
                        window.SizeChanged += SizeChangedHandler;
                        window.Activated += ActivatedHandler;
                        LayoutWindow(window, lastViewportInfo, lastConnectionState);
                    }
                }
                else
                {
                    // Unhooks the shared handler instances, then drops this window, along with any
                    // dead references, from the registry.
                    window.SizeChanged -= SizeChangedHandler;
                    window.Activated -= ActivatedHandler;
                    ManageRegisteredWindows(window);
                }
            }
        }

        /// <summary>
        /// Single delegate instances shared by all windows, so the same object is added on
        /// registration and removed on unregistration.
        /// </summary>
        static SizeChangedEventHandler SizeChangedHandler = new SizeChangedEventHandler(Window_SizeChanged);
        static EventHandler ActivatedHandler = new EventHandler(Window_Activated);

        /// <summary>
        /// Indicates if ALL SIZES should be controlled by the Dpi scaling.
        /// </summary>
        public static readonly DependencyProperty DpiScalingEnabledProperty = DependencyProperty.RegisterAttached(
            "DpiScalingEnabled",
            typeof(bool),
            typeof(AutoWindowLayout),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnDpiScalingEnabledChanged)));


        /// <summary>
        /// Indicates if ALL SIZES should be controlled by the Dpi scaling.
        /// </summary>
        public static bool GetDpiScalingEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(DpiScalingEnabledProperty);
        }

        /// <summary>
        /// Indicates if ALL SIZES should be controlled by the Dpi scaling.
        /// </summary>
        public static void SetDpiScalingEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(DpiScalingEnabledProperty, value);
        }

        /// <summary>
        /// Enabling only arranges for the scale bindings to be made when the window's native source
        /// is created; disabling also strips the ScaleTransform from the window's content.
        /// </summary>
        private static void OnDpiScalingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if (window != null)
            {
                if ((bool)e.NewValue)
                {
                    window.SourceInitialized += SourceInitializedHandler;
                }
                else
                {
                    window.SourceInitialized -= SourceInitializedHandler;
                    RemoveScaleTransform(window.Content as FrameworkElement);
                }
            }
        }

        /// <summary>
        /// Stores if this window is currently processing a resize event
        /// </summary>
        private static readonly DependencyProperty IsProcessingResizeProperty = DependencyProperty.RegisterAttached(
            "IsProcessingResize",
            typeof(bool),
            typeof(AutoWindowLayout),
            new UIPropertyMetadata(false));

        private static bool GetIsProcessingResize(DependencyObject obj)
        {
            // Stored per window as an attached value, so each window's reentrancy guard is
            // independent.
            return (bool)obj.GetValue(IsProcessingResizeProperty);
        }

        private static void SetIsProcessingResize(DependencyObject obj, bool value)
        {
            obj.SetValue(IsProcessingResizeProperty, value);
        }

        static EventHandler SourceInitializedHandler = new EventHandler(Window_SourceInitialized);

        /// <summary>
        /// Runs once the window's native handle exists.
        /// </summary>
        static void Window_SourceInitialized(object sender, EventArgs e)
        {
            // This should always be true
            VerifyInitialised();

            // The sender will be a Window object
            Window window = sender as Window;

            // Windows whose content is not a FrameworkElement get no scaling.
            if (window != null && window.Content != null
                && window.Content is FrameworkElement)
            {
                // This will set up the BindingExpressions between the Content and its scaling transform
                FrameworkElement content = (FrameworkElement)window.Content;
                // Reuses a ScaleTransform already on the content, either directly or inside a
                // TransformGroup; otherwise a new one replaces whatever LayoutTransform was set.
                ScaleTransform trans = FindScaleTransform(content.LayoutTransform);

                if (trans == null)
                {
                    trans = new ScaleTransform();
                    content.LayoutTransform = trans;
                }

                // Create bindings to set the Dpi based on the Xaml element
                Binding factorXBinding = new Binding("ScalingFactorX") { Source = apiRef.DpiScaling };
                Binding factorYBinding = new Binding("ScalingFactorY") { Source = apiRef.DpiScaling };

                BindingOperations.SetBinding(trans, ScaleTransform.ScaleXProperty, factorXBinding);
                BindingOperations.SetBinding(trans, ScaleTransform.ScaleYProperty, factorYBinding);
            }
        }

        /// <summary>
        /// Returns the transform itself when it is a ScaleTransform, otherwise the first
        /// ScaleTransform directly inside a TransformGroup, otherwise null; nested groups are not
        /// searched.
        /// </summary>
        private static ScaleTransform FindScaleTransform(Transform source)
        {
            if (source != null)
            {
                if (source is ScaleTransform)
                {
                    return source as ScaleTransform;
                }
                else if (source is TransformGroup)
                {
                    TransformGroup group = (TransformGroup)source;

                    foreach (Transform t in group.Children)
                    {
                        if (t is ScaleTransform)
                        {
                            return (ScaleTransform)t;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Undoes the scaling set up in Window_SourceInitialized: a lone ScaleTransform is cleared,
        /// and in a group only the first ScaleTransform child is removed.
        /// </summary>
        private static void RemoveScaleTransform(FrameworkElement target)
        {
            if (target != null)
            {
                if (target.LayoutTransform is ScaleTransform)
                {
                    target.LayoutTransform = null;
                }
                else if (target.LayoutTransform is TransformGroup)
                {
                    TransformGroup group = (TransformGroup)target.LayoutTransform;

                    foreach (Transform t in group.Children)
                    {
                        if (t is ScaleTransform)
                        {
                            group.Children.Remove(t);
                            // The loop must stop right after Remove, because continuing to
                            // enumerate a collection that has just changed throws.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies the viewport size when a managed window is resized while CMP is available and
        /// a client viewport is known.
        /// </summary>
        private static void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window window = sender as Window;
            // Reads the cached viewport once so that the checks and DoViewportMatch use the same
            // object even if an event replaces it in the meantime.
            ViewportInfo viewport = lastViewportInfo;

            if (window != null && UseManualResize(viewport))
            {
                // This check prevents re-processing changes we make below
                if (viewport.ClientViewport.Value.Width != e.NewSize.Width || viewport.ClientViewport.Value.Height != e.NewSize.Height)
                {
                    // For example, with a 1280 by 800 viewport, a resize to 1000 by 700 calls
                    // DoViewportMatch, while the 1280 by 800 SizeChanged that follows from it does
                    // not.
                    DoViewportMatch(window, viewport);
                }
            }
        }

        private static void Window_Activated(object sender, EventArgs e)
        {
            // When chrome is shown, activation restores the fallback style and snaps the window to
            // its owner's position and size; in every case it then asks CMP for a fresh viewport.
            if (sender is Window && ShowWindowChrome(lastConnectionState))
            {
                Window window = (Window)sender;

                window.WindowStyle = GetFallbackWindowStyle(window);

                if (window.Owner != null)
                {
                    window.Top = window.Owner.Top;
                    window.Left = window.Owner.Left;
                    window.Width = window.Owner.ActualWidth;
                    window.Height = window.Owner.ActualHeight;
                }
            }

            RefreshCmpState();
        }

        private static void RefreshCmpState()
        {
            VerifyInitialised();

            // The callback caches the viewport and re-lays out all windows, but a CmpException
            // from EndGetViewport leaves both the cache and the layouts unchanged.
            apiRef.Display.BeginGetViewport(ar =>
                {
                    try
                    {
                        ViewportInfo viewport = apiRef.Display.EndGetViewport(ar);
                        lastViewportInfo = viewport;
                        RefreshLayouts();
                    }
                    catch (CmpException)
                    {
                    }
                });
        }

        private static void Display_ViewportInfoChanged(object sender, ViewportInfoChangedArgs e)
        {
            // Viewport events carry the new state directly, so no round trip is needed before
            // laying out again.
            lastViewportInfo = e.NewState;
            RefreshLayouts();
        }

        /// <summary>
        /// Initalise the AutoWindowLayout with the context in which to operate.  Subscribes to changes in session connection state
        /// and display viewport information.
        /// </summary>
        /// <param name="cmpApi">The high-level CMP API object used to gain access to individual CMP features.</param>
        internal static void Initalise(CmpWpfApi cmpApi)
        {
            if (cmpApi == null)
            {
                throw new ArgumentNullException("cmpApi");
            }

            // Stored before the subscriptions and RefreshCmpState because the handlers and
            // VerifyInitialised rely on it.
            apiRef = cmpApi;

            cmpApi.SessionManager.SessionConnected += new EventHandler<SessionConnectedArgs>(SessionManager_SessionConnected);
            cmpApi.Display.ViewportInfoChanged += new EventHandler<ViewportInfoChangedArgs>(Display_ViewportInfoChanged);
            // Seeds the client state synchronously so that layouts made before the first
            // SessionConnected event see the current connection.
            lastConnectionState = apiRef.SessionManager.GetClientState();
            RefreshCmpState();
        }

        private static void SessionManager_SessionConnected(object sender, SessionConnectedArgs e)
        {
            lastConnectionState = e.NewState;

            // Unlike RefreshCmpState, the finally block lays out the windows again even when
            // fetching the viewport fails, so a new connection state is applied with the
            // previously cached viewport.
            apiRef.Display.BeginGetViewport((ar) =>
                {
                    try
                    {
                        try
                        {
                            ViewportInfo viewport = apiRef.Display.EndGetViewport(ar);
                            lastViewportInfo = viewport;
                        }
                        catch (CmpException)
                        {
                        }
                    }
                    finally
                    {
                        RefreshLayouts();
                    }
                });
        }

        private static void RefreshLayouts()
        {
            // Copies both cached values once so that every window is laid out against the same
            // pair.
            ViewportInfo viewport = lastViewportInfo;
            ClientState connectionState = lastConnectionState;

            // Passing null prunes dead references and returns every live registered window.
            var windows = ManageRegisteredWindows(null);

            foreach (Window window in windows)
            {
                Window target = window;
                // LayoutWindow touches window properties, so it runs directly only on the window's
                // own thread; from any other thread, such as an asynchronous CMP callback, it is
                // queued on the window's dispatcher with the captured values.
                if (target.CheckAccess())
                {
                    LayoutWindow(target, viewport, connectionState);
                }
                else
                {
                    target.Dispatcher.BeginInvoke(new Action(() => LayoutWindow(target, viewport, connectionState)));
                }
            }
        }

        /// <summary>
        /// Rebuilds the registry under the lock: an entry is kept only if its target is still a
        /// live Window other than optionalWindowToRemove, and those kept windows are returned. Dead
        /// entries, non-Window targets and the named window are collected first and removed after
        /// the loop, because removing from registeredWindows while enumerating it would throw.
        /// </summary>
        private static HashSet<Window> ManageRegisteredWindows(Window optionalWindowToRemove)
        {
            var toReturn = new HashSet<Window>();

            lock (stateLock)
            {
                var windowsToRemove = new HashSet<WeakReference>();

                foreach (var windowRef in registeredWindows)
                {
                    // Here remove set to true marks an entry to keep; entries left false are the
                    // ones deleted below.
                    bool remove = false;
                    if (windowRef.IsAlive)
                    {
                        try
                        {
                            object obj = windowRef.Target;
                            Window window = obj as Window;
                            if (window != null)
                            {
                                if (optionalWindowToRemove == null || !object.ReferenceEquals(optionalWindowToRemove, window))
                                {
                                    remove = true;
                                    toReturn.Add(window);
                                }
                            }
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }

                    if (!remove)
                    {
                        windowsToRemove.Add(windowRef);
                    }
                }

                foreach (WeakReference windowRef in windowsToRemove)
                {
                    registeredWindows.Remove(windowRef);
                }
            }

            return toReturn;
        }

        private static bool UseManualResize(ViewportInfo view)
        {
            // True only when CMP reports itself available and a client viewport is known; a null
            // viewport, as before the first fetch completes, gives false.
            VerifyInitialised();

            return (apiRef != null)
                && (apiRef.SessionManager.IsCmpAvailable)
                && view != null
                && (view.ClientViewport != null);
        }

        private static void LayoutWindow(Window window, ViewportInfo viewport, ClientState connection)
        {
            // Chooses among three layouts by connection state. The first branch takes every
            // Obrotro protocol connection, so the chrome branch is reached for any other non-null
            // state, and the final branch runs only when the state is null.
            if (connection != null && connection.IsObrotroProtocol)
            {
                DoViewportMatch(window, viewport);
            }
            else if (ShowWindowChrome(connection))
            {
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                window.WindowState = WindowState.Normal;

                // An owned window follows its owner's bounds, with each pair assigned only when it
                // differs; an unowned window gets DefaultWindowSize instead.
                if (window.Owner != null)
                {
                    if (window.Top != window.Owner.Top || window.Left != window.Owner.Left)
                    {
                        window.Top = window.Owner.Top;
                        window.Left = window.Owner.Left;
                    }

                    if (window.ActualWidth != window.Owner.ActualWidth || window.ActualHeight != window.Owner.ActualHeight)
                    {
                        window.Width = window.Owner.ActualWidth;
                        window.Height = window.Owner.ActualHeight;
                    }
                }
                else
                {
                    Size defaultSize = DefaultWindowSize;
                    window.Height = defaultSize.Height;
                    window.Width = defaultSize.Width;
                }

                // setting window.WindowStyle when not visible throws an exception
                if (window.IsVisible)
                {
                    window.WindowStyle = GetFallbackWindowStyle(window);
                }
            }
            else
            {
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStyle = WindowStyle.None;
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Helper method determining whether to force windowed mode and show window chrome (close button etc)
        /// </summary>
        /// <param name="clientState"></param>
        /// <returns></returns>
        public static bool ShowWindowChrome(ClientState clientState)
        {
            // Chrome is shown for every known connection except a Obrotro protocol session on a
            // mobile device. A null state (not yet known) returns false.
            return
                clientState != null
                && !(clientState.IsObrotroProtocol
                && clientState.IsMobileFormFactor);
        }

        private static void DoViewportMatch(Window window, ViewportInfo viewport)
        {
            // Style and resize mode are forced to borderless and fixed on every call, even when
            // the viewport is unusable or a resize is already in progress.
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;

            // This should always run at start anyway
            if (!GetIsProcessingResize(window))
            {
                // This flag prevents the DoViewportMatch being run reentrantly
                SetIsProcessingResize(window, true);

                // Resizes only with a non-zero viewport and only when the window is not already at
                // (0,0) with that size. For example, a 1024 by 768 window at (10,10) with a 1280
                // by 800 viewport is moved to (0,0) and set to 1280 by 800, while a viewport of
                // width 0 changes nothing.
                if ((viewport != null) && (viewport.ClientViewport != null)
                    && (viewport.ClientViewport.Value.Width != 0) && (viewport.ClientViewport.Value.Height != 0)
                    && (window.Width != viewport.ClientViewport.Value.Width
                        || window.Height != viewport.ClientViewport.Value.Height
                        || window.Top != 0 || window.Left != 0))
                {
                    // The native handle is needed because the move and resize are done through
                    // SetWindowPos before the WPF properties are updated to the same values.
                    IntPtr wndHandle = new WindowInteropHelper(window).Handle;
                    Trace.WriteLine(
                        "DoViewportChange Changing the Window width and height from ("
                        + window.Width + "," + window.Height
                        + ") to (" + viewport.ClientViewport.Value.Width + "," + viewport.ClientViewport.Value.Height + ")");
                    Trace.WriteLine("DoViewportChange Changing origin from ("
                        + window.Left + "," + window.Top + ") to (0,0)");

                    // SWP_SHOWWINDOW | SWP_NOZORDER, plus SWP_NOACTIVATE when not in the foreground
                    short swpFlags = SWP_SHOWWINDOW | SWP_NOZORDER;
                    // The flags come to 0x0044, or 0x0054 with SWP_NOACTIVATE, so a window is not
                    // activated by the resize while another process holds the foreground.
                    if (!IsActivated())
                    {
                        swpFlags = (short)(swpFlags | SWP_NOACTIVATE);
                    }

                    // With SWP_NOZORDER, the insert-after argument of 0 is ignored; the viewport's
                    // double width and height are truncated to int for the native call.
                    SetWindowPos(
                        wndHandle, 0, 0, 0, (int)viewport.ClientViewport.Value.Width, (int)viewport.ClientViewport.Value.Height, swpFlags);

                    // Setting the WPF properties as well keeps them in line with the native
                    // position and size.
                    window.Top = 0;
                    window.Left = 0;
                    window.Width = viewport.ClientViewport.Value.Width;
                    window.Height = viewport.ClientViewport.Value.Height;
                }

                SetIsProcessingResize(window, false);
            }
        }

        private static void VerifyInitialised()
        {
            // Called at the entry points that dereference apiRef, so a missing CmpWpfApi surfaces
            // as an InvalidOperationException with an explanatory message.
            if (apiRef == null)
            {
                throw new InvalidOperationException("CMP.NET WPF extensions not initialized. You must create a CmpWpfApi instance at application startup.");
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowPos(
          IntPtr hWnd,           // window handle
          int hWndInsertAfter,   // placement-order handle
          int x,                 // horizontal position
          int Y,                 // vertical position
          int cx,                // width
          int cy,                // height
          int wFlags);           // window positioning options

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        private static bool IsActivated()
        {
            // True only when the foreground window belongs to this process, found by comparing the
            // process id from GetWindowThreadProcessId with the current one; having no foreground
            // window gives false.
            bool result = false;

            IntPtr activatedHandle = GetForegroundWindow();

            if (activatedHandle != IntPtr.Zero)
            {
                int procId = Process.GetCurrentProcess().Id;
                int activeProcId = 0;

                int activeWindowThread = GetWindowThreadProcessId(activatedHandle, out activeProcId);

                result = activeProcId == procId;
            }

            return result;
        }
    }
}
