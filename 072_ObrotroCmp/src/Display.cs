/*
 * Exposes display, orientation and viewport information for a session reached through COM
 * interfaces from the session manager, and caches which of those features the session reports.
 * When the session manager raises LoadCapabilities, three loaders query ICapabilities and publish
 * the results into lock-guarded flag fields and an initial DisplayState; a disconnect clears most
 * of them. The public Supported and CanSet properties read those flags, and the worker methods
 * check them before calling COM. Each operation is a Begin/End pair built on CmpAsync and
 * sdkParent.BeginInternalDispatch, plus a blocking form that either runs the same Do worker
 * through InternalDispatch and rethrows its error, or chains Begin and End. COM notifications
 * wired up in Initialise become the public events, and like completion callbacks they are raised
 * through sdkParent.BeginExternalDispatch.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    #region Public Display API

    /// <summary>
    /// Contains API methods and properties for getting and setting display-related information.
    /// </summary>
    public partial class Display
    {
        #region Private Capabilities Constants

        /// <summary>
        /// Indices passed as the second argument to ICapabilities calls under
        /// CMP_CAP_ID.CAPID_DISPLAY_INFO. Members get consecutive values from zero in declaration
        /// order, so inserting or reordering a member shifts every later index sent to the COM
        /// side. Unlike the other capability enums it is internal, so it is visible elsewhere in
        /// the assembly.
        /// </summary>
        internal enum DisplayInfoCaps : short
        {
            CAP_DISPLAY_ENABLE,
            CAP_DISPLAY_RESOLUTION_FLAG,
            CAP_DISPLAY_COLOR_FLAG,
            CAP_DISPLAY_PHYSICAL_FLAG,
            CAP_DISPLAY_PPI_FLAG,
            CAP_DISPLAY_PPI_X_Y_FLAG,
            CAP_DISPLAY_ORIENTATION_FLAG,
            CAP_DISPLAY_METRICS,
            CAP_DISPLAY_WIDTH,
            CAP_DISPLAY_HEIGHT,
            CAP_DISPLAY_X_MILLI_INCHES,
            CAP_DISPLAY_Y_MILLI_INCHES,
            CAP_DISPLAY_PIXELS_PER_INCH,
            CAP_DISPLAY_X_PIXELS_PER_INCH,
            CAP_DISPLAY_Y_PIXELS_PER_INCH,
            CAP_DISPLAY_INITIAL_ORIENTATION,
            CAP_DISPLAY_COLOR_DEPTH
        }

        /// <summary>
        /// Single index queried under CAPID_VIEWPORT by LoadMiscCaps; its answer decides
        /// CanSetViewport.
        /// </summary>
        private enum ViewportCaps : short
        {
            CAP_VIEWPORT_ENABLE
        }

        /// <summary>
        /// Indices queried under CAPID_ORIENTATION by LoadOrientationCaps. Because of the explicit
        /// assignments, PORTRAIT is 3 and the next three members follow as 4, 5 and 6, while
        /// LOCK_UNLOCK and FOLLOW_SENSOR are fixed at 9 and 10. Indices 2, 7 and 8 are not sent by
        /// this class. New members need explicit values to avoid taking over an existing number.
        /// </summary>
        private enum OrientationV1Caps : short
        {
            CAP_ORIENTATION_ENABLE,
            CAP_ORIENTATION_DEVICE,
            CAP_ORIENTATION_PORTRAIT = 3,
            CAP_ORIENTATION_PORTRAIT_DOWN,
            CAP_ORIENTATION_LANDSCAPE_LEFT,
            CAP_ORIENTATION_LANDSCAPE_RIGHT,
            CAP_ORIENTATION_LOCK_UNLOCK = 9,
            CAP_ORIENTATION_FOLLOW_SENSOR = 10,
        };

        /// <summary>
        /// Indices queried under CAPID_SUPPORTED_ORIENTATIONS, numbered 0 to 4 in declaration
        /// order. ENABLE is read first and decides whether the other four are read at all.
        /// </summary>
        private enum OrientationV2Caps : short
        {
            CAP_SUPPORTED_ORIENTATIONS_ENABLE,
            CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_LEFT,
            CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_RIGHT,
            CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_UP,
            CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_DOWN,
        };

        #endregion

        #region Private Constants

        /// <summary>
        /// Upper bound checked by BeginSetViewportZoomLevel; the lower bound of 1 is written
        /// directly in that check.
        /// </summary>
        private const short MaxZoomValue = 1000;
        /// <summary>
        /// Tag strings are given to CmpAsync when an operation begins and to
        /// CmpAsync.EndAsyncOperation when it ends. Each Begin/End pair uses the same constant, so
        /// changing one value changes both sides together.
        /// </summary>
        private const string GetDisplayStateAsyncTag = "getdisplay";
        private const string GetOrientationAsyncTag = "getorientation";
        private const string LockOrientationAsyncTag = "lockorientation";
        private const string SetSupportedOrientationAsyncTag = "SetSupportedOrientation";
        private const string GetSupportedOrientationAsyncTag = "GetSupportedOrientation";
        private const string UnlockOrientationAsyncTag = "unlockorientation";
        private const string GetViewportOriginAsyncTag = "getviewportorigin";
        private const string SetViewportOriginAsyncTag = "setviewportorigin";
        private const string SetViewport2AsyncTag = "setviewport2";
        private const string GetViewportStateAsyncTag = "getviewportstate";
        #endregion

        #region Internal/Private Members

        /// <summary>
        /// Every read and write of the caps fields and capsDisplayState below happens inside
        /// lock(stateLock): in the property getters, the three Load methods, BuildDisplayState,
        /// DoGetDisplayState and OnSessionDisconnected. The Load methods gather values into locals
        /// first and take the lock only to publish them, so no COM call is made while the lock is
        /// held.
        /// </summary>
        private object stateLock = new object(); // Guards the fields below
        /// <summary>
        /// Set from CAP_DISPLAY_ENABLE. When it is false, LoadDisplayState skips every other
        /// display-info query, so the display flags that follow are published as false as well.
        /// </summary>
        private bool capsAllDisplayCapsAvailable;
        private bool capsResolutionAvailable;
        private bool capsColorDepthAvailable;
        private bool capsPhysicalScreenSizeAvailable;
        /// <summary>
        /// capsNormalisedDpiAvailable follows CAP_DISPLAY_PPI_FLAG, a single pixels-per-inch value,
        /// and capsNativeDpiAvailable follows CAP_DISPLAY_PPI_X_Y_FLAG, separate horizontal and
        /// vertical values. DpiSupported is true if either is set, and BuildDpi reconciles the two
        /// sources when both are present.
        /// </summary>
        private bool capsNormalisedDpiAvailable;
        private bool capsNativeDpiAvailable;
        /// <summary>
        /// Set from CAP_ORIENTATION_ENABLE. When false, LoadOrientationCaps publishes the seven V1
        /// orientation flags that follow as false without querying them.
        /// </summary>
        private bool capsOrientationAvailable;
        private bool capsOrientationCanChange;
        private bool capsOrientationPortraitSupported;
        private bool capsOrientationReversePortraitSupported;
        private bool capsOrientationLandscapeSupported;
        private bool capsOrientationReverseLandscapeSupported;
        private bool capsOrientationLockSupported;
        private bool capsOrientationFollowSensorSupported;
        /// <summary>
        /// Filled by LoadMiscCaps from the viewport capability. Through CanSetViewport it gates
        /// both DoSetViewportOrigin and BeginSetViewportZoomLevel.
        /// </summary>
        private bool capsViewportSetSupported;
        /// <summary>
        /// The V2 flags come from CAPID_SUPPORTED_ORIENTATIONS and are read even when the V1
        /// orientation enable is false. capsV2OrientationLockSupported guards both the set and get
        /// supported-orientation operations.
        /// </summary>
        private bool capsV2OrientationLockSupported;
        private bool capsV2LandscapeLeft;
        private bool capsV2LandscapeRight;
        private bool capsV2PortraitUp;
        private bool capsV2PortraitDown;

        /// <summary>
        /// DisplayState read at capability-load time. It is a new DisplayState object after each
        /// load, possibly with no values filled, and null before the first load and after a
        /// disconnect.
        /// </summary>
        private DisplayState capsDisplayState;

        /// <summary>
        /// Provides the internal dispatch used by every public operation, and the external dispatch
        /// used for completion callbacks and for Notify.
        /// </summary>
        private readonly CmpApi sdkParent;
        /// <summary>
        /// Taken from sdkParent in the constructor. It supplies the COM objects (SafeCom for calls,
        /// RawCom for notifications), IsCmpAvailable, and the load and disconnect events.
        /// </summary>
        private readonly SessionManager sessionMgr;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the display state capabilities associated with the current session.
        /// </summary>
        public DisplayState CapabilitiesDisplayState
        {
            get
            {
                DisplayState tempState;

                // Only the reference is copied under the lock. Each reload stores a newly built
                // object rather than changing the old one, so a caller keeps the state that was
                // current when it read the property.
                lock (stateLock)
                {
                    tempState = capsDisplayState;
                }

                return (tempState);
            }
        }

        /// <summary>
        /// Indicates whether the color depth of the display is available for query.
        /// </summary>
        public bool ColorDepthSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsColorDepthAvailable;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether all properties of the display are available for query.
        /// </summary>
        public bool DisplayStateSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // Mirrors CAP_DISPLAY_ENABLE. DoGetDisplayState returns a
                    // NotSupportedException when this is false, before any COM call.
                    supported = capsAllDisplayCapsAvailable;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the native or normalised dpi of the display is available for query.
        /// </summary>
        public bool DpiSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // True when the session reports either a single normalised value or a native
                    // x/y pair. DisplayState.Dpi can still be null if the flag was set but reading
                    // the values failed during load.
                    supported = capsNativeDpiAvailable || capsNormalisedDpiAvailable;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the physical size of the display is available for query.
        /// </summary>
        public bool PhysicalScreenSizeSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsPhysicalScreenSizeAvailable;
                }

                return supported;
            }
        }
        /// <summary>
        /// Indicates whether the resolution of the display is available for query.
        /// </summary>
        public bool ResolutionSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsResolutionAvailable;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the device orientation can change.
        /// </summary>
        public bool OrientationCanChange
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // Comes from CAP_ORIENTATION_DEVICE and is false whenever the V1 orientation
                    // enable was false or failed.
                    supported = capsOrientationCanChange;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether portrait orientation is supported.
        /// </summary>
        public bool PortraitOrientationSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsOrientationPortraitSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether reverse portrait orientation is supported.
        /// </summary>
        public bool ReversePortraitOrientationSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsOrientationReversePortraitSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether landscape orientation is supported.
        /// </summary>
        public bool LandscapeOrientationSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsOrientationLandscapeSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether reverse landscape orientation is supported.
        /// </summary>
        public bool ReverseLandscapeOrientationSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsOrientationReverseLandscapeSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the orientation can be locked and unlocked.
        /// </summary>
        public bool OrientationLockingSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // Both DoLockOrientation and DoUnlockOrientation return NotSupportedException
                    // when this flag is false.
                    supported = capsOrientationLockSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the set of supported orientations can be queried and set.
        /// </summary>
        public bool OrientationLockingV2Supported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // Read on the worker by BeginSetSupportedOrientations and
                    // BeginGetSupportedOrientations, which fail with NotSupportedException before
                    // touching IOrientation when it is false.
                    supported = capsV2OrientationLockSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the orientation can follow the device sensor.
        /// </summary>
        public bool OrientationFollowSensorSupported
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    supported = capsOrientationFollowSensorSupported;
                }

                return supported;
            }
        }

        /// <summary>
        /// Indicates whether the viewport can be set.
        /// </summary>
        public bool CanSetViewport
        {
            get
            {
                bool supported;

                lock (stateLock)
                {
                    // DoSetViewportOrigin and BeginSetViewportZoomLevel check this getter, so they
                    // take the same lock while running on the worker.
                    supported = capsViewportSetSupported;
                }

                return supported;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the client or application changes the config of a display (at the same time as the Client
        /// changes orientation or the display size).
        /// </summary>
        public event EventHandler<DisplayStateChangedArgs> DisplayStateChanged;

        /// <summary>
        /// Occurs when either the device or application orientation changes.
        /// </summary>
        public event EventHandler<OrientationStateChangedArgs> OrientationStateChanged;

        /// <summary>
        /// Occurs when the set of orientations allowed by the application has changed
        /// </summary>
        public event EventHandler<SupportedOrientationsChangedArgs> SupportedOrientationsChanged;

        /// <summary>
        /// Occurs when the ViewportInfo has changed.
        /// </summary>
        public event EventHandler<ViewportInfoChangedArgs> ViewportInfoChanged;

        /// <summary>
        /// Occurs when the ViewportOrigin has changed.
        /// </summary>
        public event EventHandler<ViewportOriginChangedArgs> ViewportOriginChanged;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Used only for class creation by CmpSdk.
        /// </summary>
        /// <param name="parent">Used as a reference for dispatching calls to the worker thread.</param>
        internal Display(CmpApi parent)
        {
            // Checked first because the next lines dereference parent to reach its SessionManager.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;
            this.sessionMgr = this.sdkParent.SessionManager;

            // From here on, each LoadCapabilities raised by the session manager reruns the three
            // capability loaders, and each SessionDisconnectedInternal clears cached flags. The
            // COM notifications are wired separately in Initialise.
            this.sessionMgr.LoadCapabilities += OnLoadCapabilities;
            this.sessionMgr.SessionDisconnectedInternal += OnSessionDisconnected;
        }

        #endregion

        #region Public Methods (Display State)

        /// <summary>
        /// Begins an asynchronous query of the current display state.
        /// </summary>
        public IAsyncResult BeginGetDisplayState(Action<IAsyncResult> endCallback)
        {
            // Every Begin method follows this pattern. The CmpAsync is returned at once, while the
            // lambda runs later through BeginInternalDispatch: it runs the worker, stores the
            // error and result with SetCompleted, and only then queues endCallback through
            // BeginExternalDispatch. The outcome is therefore already stored when the callback
            // receives the result.
            CmpAsync asyncOp = new CmpAsync(GetDisplayStateAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                DisplayState state = DoGetDisplayState(out error);

                // DoGetDisplayState returns null whenever it sets error, so a failed query stores
                // a null state alongside the exception.
                asyncOp.SetCompleted(error, state);

                // A null callback is allowed. The caller then has to finish the operation by
                // calling EndGetDisplayState itself.
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous query of the current display state.
        /// </summary>
        public DisplayState EndGetDisplayState(IAsyncResult asyncResult)
        {
            // Passes the same tag BeginGetDisplayState gave its CmpAsync.
            CmpAsync.EndAsyncOperation(asyncResult, GetDisplayStateAsyncTag);

            // The 'as' cast yields null instead of throwing when the stored value is not a
            // DisplayState, for example after a failed query.
            return asyncResult.AsyncState as DisplayState;
        }

        /// <summary>
        /// Gets the current display state.
        /// </summary>
        public DisplayState GetDisplayState()
        {
            // These locals are captured by the lambda and read after InternalDispatch returns.
            // Whatever the worker assigned to state and error is what this method returns or
            // rethrows.
            DisplayState state = null;
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                state = DoGetDisplayState(out error);
            });

            if (error != null)
            {
                // The exception built by the worker (CmpException, CmpCallFailedException or
                // NotSupportedException) surfaces here, in the caller's method.
                throw error;
            }

            return state;
        }

        #endregion

        #region Public Methods (Orientation)

        /// <summary>
        /// Begins an asynchronous query of the current orientation state.
        /// </summary>
        public IAsyncResult BeginGetOrientationState(Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(GetOrientationAsyncTag, null);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // Orientation reads are not gated by any capability flag; DoGetOrientationState
                // only checks IsCmpAvailable.
                OrientationState state = DoGetOrientationState(out error);

                asyncOp.SetCompleted(error, state);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous query of the current orientation state.
        /// </summary>
        public OrientationState EndGetOrientationState(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetOrientationAsyncTag);

            // Null when the query failed, because the worker leaves its state null on every error
            // path.
            return asyncResult.AsyncState as OrientationState;
        }

        /// <summary>
        /// Gets the current orientation state.
        /// </summary>
        public OrientationState GetOrientationState()
        {
            Exception error = null;
            OrientationState state = null;

            sdkParent.InternalDispatch(() =>
            {
                state = DoGetOrientationState(out error);
            });

            if (error != null)
            {
                throw error;
            }

            return state;
        }

        /// <summary>
        /// Begins an asynchronous lock of the orientation.
        /// </summary>
        [Obsolete("Use BeginSetSupportedOrientations instead")]
        public IAsyncResult BeginLockOrientation(Orientation orientation, Action<IAsyncResult> endCallback)
        {
            // Same Begin pattern as the display query, but SetCompleted gets no value, so the
            // result carries only an error or success.
            CmpAsync asyncOp = new CmpAsync(LockOrientationAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // Calls the V1 worker, which requires OrientationLockingSupported, not the V2
                // flag.
                DoLockOrientation(orientation, out error);

                asyncOp.SetCompleted(error);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous lock of the orientation.
        /// </summary>
        public void EndLockOrientation(IAsyncResult asyncResult)
        {
            // Nothing is returned. Whether a stored error is raised here depends on
            // CmpAsync.EndAsyncOperation.
            CmpAsync.EndAsyncOperation(asyncResult, LockOrientationAsyncTag);
        }

        /// <summary>
        /// Locks the orientation.
        /// </summary>
        [Obsolete("Use SetSupportedOrientations instead")]
        public void LockOrientation(Orientation orientation)
        {
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                DoLockOrientation(orientation, out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Begins an asynchronous setting of the orientations the application permits.
        /// </summary>
        public IAsyncResult BeginSetSupportedOrientations(SupportedOrientations permittedOrientations, Action<IAsyncResult> endCallback)
        {
            // This Begin method has no separate Do worker. The checks and the IOrientation call
            // are written inline in the lambda, in this order: availability, V2 flag, interface
            // cast, COM call. The first failing step supplies the error and later steps are
            // skipped.
            CmpAsync asyncOp = new CmpAsync(SetSupportedOrientationAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error = null;

                if (!sessionMgr.IsCmpAvailable)
                {
                    error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                }
                else if (!OrientationLockingV2Supported)
                {
                    // OrientationLockingV2Supported is read through its getter, so the flag check
                    // takes stateLock on the worker thread.
                    error = new NotSupportedException(Properties.Resources.LockOrientationNotSupported);
                }
                else
                {
                    try
                    {
                        // SafeCom is cast to IOrientation here, not IDisplay. A null cast result
                        // becomes a CmpException that names the interface.
                        IOrientation pAPI = this.sessionMgr.SafeCom as IOrientation;
                        if (null != pAPI)
                        {
                            int result = pAPI.SetSupportedOrientations(permittedOrientations);

                            // CmpStatus.Succeeded decides whether the returned code counts as
                            // success. A failing code is wrapped in CmpCallFailedException and
                            // traced with this method and the COM method name.
                            if (!CmpStatus.Succeeded(result))
                            {
                                error = new CmpCallFailedException(result);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                    "SetSupportedOrientations", result);
                            }
                        }
                        else
                        {
                            error = new CmpException(Properties.Resources.ComInterfaceCastError("IOrientation"));
                        }
                    }
                    catch (COMException exc)
                    {
                        // Only COMException is caught and rewrapped, keeping its message and the
                        // original as inner exception. Other exception types are not caught here.
                        error = new CmpException(exc.Message, exc);
                    }
                }

                // Reached on every path through the checks above, so the operation completes with
                // either a null error or the first error found.
                asyncOp.SetCompleted(error);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous setting of the orientations the application permits.
        /// </summary>
        public void EndSetSupportedOrientations(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, SetSupportedOrientationAsyncTag);
        }

        /// <summary>
        /// Sets the orientations the application permits.
        /// </summary>
        public void SetSupportedOrientations(SupportedOrientations permittedOrientations)
        {
            // The blocking form chains the Begin/End pair with no callback instead of using
            // InternalDispatch. It runs the same checks, and its outcome is whatever
            // EndSetSupportedOrientations reports for the finished CmpAsync.
            IAsyncResult asyncResult = BeginSetSupportedOrientations(permittedOrientations, null);
            EndSetSupportedOrientations(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous query of the orientations the application permits.
        /// </summary>
        public IAsyncResult BeginGetSupportedOrientations(Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(GetSupportedOrientationAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error = null;
                // Starts as None so that the availability, capability and cast failures complete
                // with None. After the COM call it holds whatever the out parameter returned,
                // including when the status code was a failure.
                SupportedOrientations orientations = SupportedOrientations.None;

                if (!sessionMgr.IsCmpAvailable)
                {
                    error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                }
                else if (!OrientationLockingV2Supported)
                {
                    error = new NotSupportedException(Properties.Resources.LockOrientationV2NotSupported);
                }
                else
                {
                    try
                    {
                        IOrientation pAPI = this.sessionMgr.SafeCom as IOrientation;
                        if (null != pAPI)
                        {
                            int result = pAPI.GetSupportedOrientations(out orientations);

                            if (!CmpStatus.Succeeded(result))
                            {
                                error = new CmpCallFailedException(result);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                    "GetSupportedOrientations", result);
                            }
                        }
                        else
                        {
                            error = new CmpException(Properties.Resources.ComInterfaceCastError("IOrientation"));
                        }
                    }
                    catch (COMException exc)
                    {
                        error = new CmpException(exc.Message, exc);
                    }
                }

                // The orientations are boxed into the result's state here;
                // EndGetSupportedOrientations unboxes them again.
                asyncOp.SetCompleted(error, orientations);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous query of the orientations the application permits.
        /// </summary>
        public SupportedOrientations EndGetSupportedOrientations(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetSupportedOrientationAsyncTag);

            // A type test is used because the value is an enum. If the state holds anything else,
            // such as null, None is returned instead of failing on the unboxing.
            if (asyncResult.AsyncState is SupportedOrientations)
            {
                return (SupportedOrientations)asyncResult.AsyncState;
            }

            return SupportedOrientations.None;
        }

        /// <summary>
        /// Gets the orientations the application permits.
        /// </summary>
        public SupportedOrientations GetSupportedOrientations()
        {
            // Blocking form built on the Begin/End pair like SetSupportedOrientations. The V2 flag
            // is checked on the worker, not here.
            IAsyncResult asyncResult = BeginGetSupportedOrientations(null);
            return EndGetSupportedOrientations(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous unlock of the orientation.
        /// </summary>
        public IAsyncResult BeginUnlockOrientation(Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(UnlockOrientationAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // The unlock worker checks the same V1 lock flag as locking does.
                DoUnlockOrientation(out error);

                asyncOp.SetCompleted(error);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous unlock of the orientation.
        /// </summary>
        public void EndUnlockOrientation(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, UnlockOrientationAsyncTag);
        }

        /// <summary>
        /// Unlocks the orientation.
        /// </summary>
        public void UnlockOrientation()
        {
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                DoUnlockOrientation(out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        #endregion

        #region Public Methods (Viewport)

        /// <summary>
        /// Begins an asynchronous query of the viewport origin.
        /// </summary>
        public IAsyncResult BeginGetViewportOrigin(Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(GetViewportOriginAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // DoGetViewportOrigin returns (0,0) together with the error when it fails.
                Point origin = DoGetViewportOrigin(out error);

                asyncOp.SetCompleted(error, origin);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous query of the viewport origin.
        /// </summary>
        public Point EndGetViewportOrigin(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetViewportOriginAsyncTag);

            // Point is a struct, so a type test and unboxing are used instead of 'as'.
            if (asyncResult.AsyncState is Point)
            {
                return (Point)asyncResult.AsyncState;
            }

            // The (0,0) fallback looks the same as a real origin at the top-left, so callers need
            // the error, not this value, to detect failure.
            return new Point(0, 0);
        }

        /// <summary>
        /// Gets the viewport origin.
        /// </summary>
        public Point GetViewportOrigin()
        {
            // Starts as the default Point (0,0). On failure the worker's error is thrown, so this
            // default is never returned after a failed call.
            Point state = new Point();
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                state = DoGetViewportOrigin(out error);
            });

            if (error != null)
            {
                throw error;
            }

            return state;
        }

        /// <summary>
        /// Begins an asynchronous query of the viewport.
        /// </summary>
        public IAsyncResult BeginGetViewport(Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(GetViewportStateAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // The worker leaves info null whenever it sets error.
                ViewportInfo info = DoGetViewport(out error);

                asyncOp.SetCompleted(error, info);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous query of the viewport.
        /// </summary>
        public ViewportInfo EndGetViewport(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetViewportStateAsyncTag);

            // Null after a failed query, because the worker only builds a ViewportInfo on success.
            return asyncResult.AsyncState as ViewportInfo;
        }

        /// <summary>
        /// Gets the viewport.
        /// </summary>
        public ViewportInfo GetViewport()
        {
            ViewportInfo state = null;
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                state = DoGetViewport(out error);
            });

            if (error != null)
            {
                throw error;
            }

            return state;
        }

        /// <summary>
        /// Begins an asynchronous setting of the viewport origin.
        /// </summary>
        public IAsyncResult BeginSetViewportOrigin(int top, int left, Action<IAsyncResult> endCallback)
        {
            CmpAsync asyncOp = new CmpAsync(SetViewportOriginAsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error;
                // The public setters always pass false for resetZoom, so
                // SetViewportOriginFlags.ResetZoom is never sent from these methods.
                DoSetViewportOrigin(top, left, false, out error);

                asyncOp.SetCompleted(error);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous setting of the viewport origin.
        /// </summary>
        public void EndSetViewportOrigin(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, SetViewportOriginAsyncTag);
        }

        /// <summary>
        /// Sets the viewport origin.
        /// </summary>
        public void SetViewportOrigin(int top, int left)
        {
            Exception error = null;

            sdkParent.InternalDispatch(() =>
            {
                DoSetViewportOrigin(top, left, false, out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Begins an asynchronous setting of the viewport zoom level.
        /// </summary>
        /// <param name="zoomPercent">Zoom level in percent, from 1 to 1000.</param>
        public IAsyncResult BeginSetViewportZoomLevel(short zoomPercent, Action<IAsyncResult> endCallback)
        {
            // Validation runs on the caller's thread before any dispatch. A zoom of 0 or 1001
            // throws ArgumentOutOfRangeException straight from this method and no CmpAsync is
            // created, while 1 and 1000 are accepted. SetViewportZoomLevel gets the same exception
            // because it calls this method.
            if (1 > zoomPercent || zoomPercent > MaxZoomValue)
            {
                throw new ArgumentOutOfRangeException("zoomPercent");
            }

            // Zoom changes use the SetViewport2 tag, which EndSetViewportZoomLevel passes back.
            CmpAsync asyncOp = new CmpAsync(SetViewport2AsyncTag);

            sdkParent.BeginInternalDispatch(() =>
            {
                Exception error = null;

                if (!sessionMgr.IsCmpAvailable)
                {
                    error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                }
                else if (!CanSetViewport)
                {
                    error = new NotSupportedException(Properties.Resources.SetViewportNotSupported);
                }
                else
                {
                    try
                    {
                        IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                        if (null != pAPI)
                        {
                            // A default CMP_DISPLAY_RECT is created because SetViewport takes the
                            // rectangle by reference. The flag argument is SetZoomLevel alone,
                            // without SetServerViewportRect.
                            CMP_DISPLAY_RECT viewportRect = new CMP_DISPLAY_RECT();
                            // zoomPercent already passed the range check, so the value sent is
                            // between 1 and MaxZoomValue.
                            int result = pAPI.SetViewport((short)SetServerViewportFlags.SetZoomLevel, zoomPercent, ref viewportRect);

                            if (!CmpStatus.Succeeded(result))
                            {
                                error = new CmpCallFailedException(result);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                    "IDisplay.SetViewport", result);
                            }
                        }
                        else
                        {
                            error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                        }
                    }
                    catch (COMException exc)
                    {
                        error = new CmpException(exc.Message, exc);
                    }
                }

                // Completes with the first error found, or null after a successful SetViewport
                // call.
                asyncOp.SetCompleted(error);

                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(asyncOp));
                }
            });

            return asyncOp;
        }

        /// <summary>
        /// Ends an asynchronous setting of the viewport zoom level.
        /// </summary>
        public void EndSetViewportZoomLevel(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, SetViewport2AsyncTag);
        }

        /// <summary>
        /// Sets the viewport zoom level.
        /// </summary>
        /// <param name="zoomPercent">Zoom level in percent, from 1 to 1000.</param>
        public void SetViewportZoomLevel(short zoomPercent)
        {
            // Range errors are thrown by BeginSetViewportZoomLevel before End is reached. Later
            // failures come back through EndSetViewportZoomLevel.
            IAsyncResult asyncResult = BeginSetViewportZoomLevel(zoomPercent, null);
            EndSetViewportZoomLevel(asyncResult);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Initialise callbacks for this class
        /// </summary>
        internal void Initialise()
        {
            // Attaches handlers to the raw COM notifications. Each call adds another subscription
            // to each of the five events, so calling it twice would deliver every notification
            // twice. It uses RawCom, whereas the query and command paths use SafeCom.
            sessionMgr.RawCom.OrientationChanged += CmpCom_OrientationChanged;
            sessionMgr.RawCom.DisplaySettingsChanged += CmpCom_DisplaySettingsChanged;
            sessionMgr.RawCom.ViewportOriginChanged += CmpCom_ViewportOriginChanged;
            sessionMgr.RawCom.ViewportChanged += CmpCom_ViewportChanged;
            sessionMgr.RawCom.SupportedOrientationsChanged += CmpCom_SupportedOrientationsChanged;
        }

        #endregion

        #region Private Methods (Capabilities Query)

        /// <summary>
        /// Runs on every LoadCapabilities. It first asks for CAP_DISPLAY_ENABLE; only if that call
        /// succeeds and returns true does it read the six feature flags, then the values for each
        /// flag that is set. Every failed query is traced and treated as not available or value
        /// absent, never thrown. Results stay in locals until the final lock publishes them
        /// together, and DisplayStateChanged is raised afterwards.
        /// </summary>
        private void LoadDisplayState()
        {
            bool tempResSup = false;
            // Created up front so that a DisplayState object, possibly empty, is published and
            // announced even when nothing could be queried.
            DisplayState tempDisplayState = new DisplayState();
            UInt16 tempInitialOrientation = 0;

            bool tempAllCaps = false;
            bool tempResolutionAvailable = false;
            bool tempColourAvailable = false;
            bool tempPhyAvailable = false;
            bool tempPpiAvailable = false;
            bool tempOrientAvailable = false;
            bool tempXYPpiAvailable = false;

            // If SafeCom does not expose ICapabilities, every flag stays false and the state stays
            // empty. Both are still published and announced below.
            ICapabilities capCom = this.sessionMgr.SafeCom as ICapabilities;

            if (null != capCom)
            {
                int result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                    (short)DisplayInfoCaps.CAP_DISPLAY_ENABLE, out tempResSup);

                // The out value is used only when the call succeeded; a failed call counts as
                // false. The same rule is applied to every capability flag read below.
                tempAllCaps = CmpStatus.Succeeded(result) ? tempResSup : false;

                // A false or failed enable skips all further display queries. The else branch
                // traces the code returned by this call in both cases.
                if (tempAllCaps)
                {
                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_RESOLUTION_FLAG, out tempResSup);

                    tempResolutionAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_RESOLUTION_FLAG", result);
                    }

                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_COLOR_FLAG, out tempResSup);

                    tempColourAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_COLOR_FLAG", result);
                    }

                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_PHYSICAL_FLAG, out tempResSup);

                    tempPhyAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_PHYSICAL_FLAG", result);
                    }

                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_PPI_FLAG, out tempResSup);

                    tempPpiAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_PPI_FLAG", result);
                    }

                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_PPI_X_Y_FLAG, out tempResSup);

                    tempXYPpiAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_PPI_X_Y_FLAG", result);
                    }

                    result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                        (short)DisplayInfoCaps.CAP_DISPLAY_ORIENTATION_FLAG, out tempResSup);

                    tempOrientAvailable = CmpStatus.Succeeded(result) ? tempResSup : false;

                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAP_DISPLAY_ORIENTATION_FLAG", result);
                    }

                    // Common query of resolution data
                    if (tempResolutionAvailable)
                    {
                        // Width and height are both read before either code is checked. The Size
                        // is set only when both calls succeed; otherwise both codes are traced,
                        // including one that may have succeeded.
                        UInt32 resWidth, resHeight;

                        int widthResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_WIDTH, out resWidth);
                        int heightResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_HEIGHT, out resHeight);

                        if (CmpStatus.Succeeded(widthResult) && CmpStatus.Succeeded(heightResult))
                        {
                            // The UInt32 values widen to the double arguments of
                            // System.Windows.Size.
                            tempDisplayState.Resolution = new Size(resWidth, resHeight);
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_WIDTH", widthResult);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_HEIGHT", heightResult);
                        }
                    }

                    // Common query of colour data
                    if (tempColourAvailable)
                    {
                        UInt16 colDepth;

                        result = capCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_COLOR_DEPTH, out colDepth);

                        // On failure ColorDepth is left at DisplayState's default while
                        // ColorDepthSupported is still published as true.
                        if (CmpStatus.Succeeded(result))
                        {
                            tempDisplayState.ColorDepth = colDepth;
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt16: CAP_DISPLAY_COLOR_DEPTH", result);
                        }
                    }

                    // Nullable so that a value that was not queried, or whose query failed,
                    // reaches BuildDpi as null rather than as 0.
                    UInt32? singleDpiVal = null;
                    if (tempPpiAvailable)
                    {
                        UInt32 ppi;

                        result = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_PIXELS_PER_INCH, out ppi);

                        if (CmpStatus.Succeeded(result))
                        {
                            singleDpiVal = ppi;
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_PIXELS_PER_INCH", result);
                        }
                    }

                    // Common query of pixel-per-inch data
                    UInt32? dpiXVal = null;
                    UInt32? dpiYVal = null;
                    // The x and y values are kept only as a pair. If either read fails both stay
                    // null, so BuildDpi never receives half of a native pair from this method.
                    if (tempXYPpiAvailable)
                    {
                        UInt32 xppi, yppi;

                        int xResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_X_PIXELS_PER_INCH, out xppi);
                        int yResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_Y_PIXELS_PER_INCH, out yppi);

                        if (CmpStatus.Succeeded(xResult) && CmpStatus.Succeeded(yResult))
                        {
                            dpiXVal = xppi;
                            dpiYVal = yppi;
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_X_PIXELS_PER_INCH", xResult);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_Y_PIXELS_PER_INCH", yResult);
                        }
                    }

                    // Combines whatever was obtained. With neither source available, Dpi is null.
                    tempDisplayState.Dpi = BuildDpi(dpiXVal, dpiYVal, singleDpiVal);

                    // Common query of physical screen size data
                    if (tempPhyAvailable)
                    {
                        UInt32 physWidth, physHeight;

                        int physXResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_X_MILLI_INCHES, out physWidth);
                        int physYResult = capCom.GetCapabilityUInt32(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_Y_MILLI_INCHES, out physHeight);

                        // Like resolution, the physical size needs both calls to succeed. Both
                        // values are in milli-inches and are passed to ScreenSize unchanged.
                        if (CmpStatus.Succeeded(physXResult) && CmpStatus.Succeeded(physYResult))
                        {
                            tempDisplayState.ScreenSize = new ScreenSize(physWidth, physHeight);
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_X_MILLI_INCHES", physXResult);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt32: CAP_DISPLAY_Y_MILLI_INCHES", physYResult);
                        }
                    }

                    // Common query of orientation data
                    if (tempOrientAvailable)
                    {
                        int result2 = capCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DISPLAY_INFO,
                            (short)DisplayInfoCaps.CAP_DISPLAY_INITIAL_ORIENTATION, out tempInitialOrientation);

                        if (!CmpStatus.Succeeded(result2))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityUInt16: CAP_DISPLAY_INITIAL_ORIENTATION", result2);
                        }
                    }
                }
                else
                {
                    // Reached when the enable call failed or returned false. In both cases the
                    // code from that call is traced.
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAP_DISPLAY_ENABLE", result);
                }
            }
            else
            {
                // No COM interface means no queries at all; the method still falls through to
                // publish false flags.
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(),
                    "Failed to query ICapabilities interface");
            }

            // The six display flags and the state are written in one lock, so no reader holding
            // stateLock sees some of these fields updated and others not.
            lock (stateLock)
            {
                capsAllDisplayCapsAvailable = tempAllCaps;
                capsResolutionAvailable = tempResolutionAvailable;
                capsColorDepthAvailable = tempColourAvailable;
                capsPhysicalScreenSizeAvailable = tempPhyAvailable;
                capsNormalisedDpiAvailable = tempPpiAvailable;
                capsNativeDpiAvailable = tempXYPpiAvailable;
                capsDisplayState = tempDisplayState;
            }

            // Raised even when the enable capability was missing, in which case handlers receive
            // an empty DisplayState. The event args reference the same object that is now stored
            // in capsDisplayState.
            Notify(() => DisplayStateChanged.Raise(this, new DisplayStateChangedArgs(tempDisplayState)));
        }

        /// <summary>
        /// Chooses between a native x/y pair and a single normalised pixels-per-inch value. With
        /// all three present, the native pair is kept only if the normalised value is within 10% of
        /// their mean; otherwise the normalised value is used for both axes. With only one source,
        /// that source is used; with none, the result is null. Example: x 96, y 100, normalised 96
        /// gives mean 98, gap 2, 2/98 ≈ 0.02, result (96,100). With normalised 120 the gap is 22,
        /// 22/98 ≈ 0.22 &gt; 0.10, result (120,120).
        /// </summary>
        private Dpi BuildDpi(double? x, double? y, double? normalised)
        {
            if (normalised != null && x != null && y != null)
            {
                // determine the average dpi
                double average = (x.Value + y.Value) / 2;

                // the normalised dpi should be within 10% of the average of the (possibly differing) x and y dpi
                var difference = Math.Abs(average - normalised.Value);
                // The ratio is taken against the x/y mean, not against the normalised value, and a
                // ratio of exactly 0.10 still keeps the native pair.
                if (difference / average <= 0.10)
                {
                    return new Dpi(x.Value, y.Value);
                }

                return new Dpi(normalised.Value, normalised.Value);
            }

            // Reached when at least one of x or y is missing. The normalised value then wins on
            // its own, with no tolerance check.
            if (normalised != null)
            {
                return new Dpi(normalised.Value, normalised.Value);
            }

            // A single native axis is not enough: x set with y null and no normalised value falls
            // through to null.
            if (x != null && y != null)
            {
                return new Dpi(x.Value, y.Value);
            }

            return null;
        }

        /// <summary>
        /// Reads the viewport enable capability. Without ICapabilities it returns early and leaves
        /// capsViewportSetSupported unchanged, whereas LoadDisplayState publishes false values in
        /// that case.
        /// </summary>
        private void LoadMiscCaps()
        {
            ICapabilities capCom = this.sessionMgr.SafeCom as ICapabilities;

            if (null == capCom)
            {
                Diagnostics.TraceInternalError(
                    MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
                return;
            }

            bool empty;
            int result;

            bool viewportAvailable = false;
            result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_VIEWPORT,
                (short)ViewportCaps.CAP_VIEWPORT_ENABLE, out empty);
            // A failed call counts as not supported, the same as an explicit false.
            viewportAvailable = CmpStatus.Succeeded(result) ? empty : false;
            if (!CmpStatus.Succeeded(result))
            {
                Diagnostics.TraceCmpComError(
                    MethodBase.GetCurrentMethod(),
                    "ICapabilities.GetCapabilityBool: CAP_VIEWPORT_ENABLE",
                    result);
            }
            // The flag is published under the lock like the other caps.
            lock (stateLock)
            {
                if (capsViewportSetSupported != viewportAvailable)
                {
                    this.capsViewportSetSupported = viewportAvailable;
                }
            }
        }

        /// <summary>
        /// Queries the V1 orientation capabilities, gated by CAP_ORIENTATION_ENABLE, and then the
        /// V2 supported-orientation capabilities, gated by their own enable. Failures are traced
        /// and count as false. Without ICapabilities it returns early and leaves every orientation
        /// flag unchanged; otherwise all thirteen values are published together at the end.
        /// </summary>
        private void LoadOrientationCaps()
        {
            ICapabilities capCom = this.sessionMgr.SafeCom as ICapabilities;

            if (null == capCom)
            {
                Diagnostics.TraceInternalError(
                    MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
                return;
            }
            // 'empty' is reused as the out target for every query. Each answer is copied into its
            // own local before the next call overwrites it.
            bool empty;
            int result;
            bool orientationAvailable = false;
            bool canChange = false;
            bool portraitSupported = false;
            bool reversePortraitSupported = false;
            bool landscapeSupported = false;
            bool reverseLandscapeSupported = false;
            bool lockSupported = false;
            bool followSensorSupported = false;
            bool v2OrientationLockSupported = false;
            bool v2LandscapeLeft = false;
            bool v2LandscapeRight = false;
            bool v2PortraitDown = false;
            bool v2PortraitUp = false;

            result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                (short)OrientationV1Caps.CAP_ORIENTATION_ENABLE, out empty);
            orientationAvailable = CmpStatus.Succeeded(result) ? empty : false;
            if (!CmpStatus.Succeeded(result))
            {
                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                    "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_ENABLE", result);
            }

            // The seven V1 detail flags are read only when V1 is enabled; otherwise they are
            // published as false.
            if (orientationAvailable)
            {
                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_DEVICE, out empty);
                // CAP_ORIENTATION_DEVICE is what OrientationCanChange reports.
                canChange = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_DEVICE", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_PORTRAIT, out empty);
                // CAP_ORIENTATION_PORTRAIT feeds PortraitOrientationSupported, and PORTRAIT_DOWN
                // below feeds ReversePortraitOrientationSupported.
                portraitSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_PORTRAIT", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_PORTRAIT_DOWN, out empty);
                reversePortraitSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_PORTRAIT_DOWN", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_LANDSCAPE_LEFT, out empty);
                // LANDSCAPE_LEFT feeds LandscapeOrientationSupported, and LANDSCAPE_RIGHT below
                // feeds ReverseLandscapeOrientationSupported.
                landscapeSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_LANDSCAPE_LEFT", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_LANDSCAPE_RIGHT, out empty);
                reverseLandscapeSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_LANDSCAPE_RIGHT", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_LOCK_UNLOCK, out empty);
                // This flag is what both the lock and the unlock workers check through
                // OrientationLockingSupported.
                lockSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_LOCK_UNLOCK", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_ORIENTATION,
                    (short)OrientationV1Caps.CAP_ORIENTATION_FOLLOW_SENSOR, out empty);
                followSensorSupported = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_ORIENTATION / CAP_ORIENTATION_FOLLOW_SENSOR", result);
                }
            }

            // Now check props for the new API
            result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_SUPPORTED_ORIENTATIONS,
                    (short)OrientationV2Caps.CAP_SUPPORTED_ORIENTATIONS_ENABLE, out empty);
            // The V2 enable is queried whatever the V1 result was, so a session can report V2
            // support with V1 disabled.
            v2OrientationLockSupported = CmpStatus.Succeeded(result) ? empty : false;
            if (!CmpStatus.Succeeded(result))
            {
                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                    "ICapabilities.GetCapabilityBool: CAPID_SUPPORTED_ORIENTATIONS / CAP_SUPPORTED_ORIENTATIONS_ENABLE", result);
            }

            // The four V2 direction flags are read only when the V2 enable succeeded and returned
            // true.
            if (v2OrientationLockSupported)
            {
                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_SUPPORTED_ORIENTATIONS,
                    (short)OrientationV2Caps.CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_LEFT, out empty);
                v2LandscapeLeft = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_SUPPORTED_ORIENTATIONS / CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_LEFT", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_SUPPORTED_ORIENTATIONS,
                    (short)OrientationV2Caps.CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_RIGHT, out empty);
                v2LandscapeRight = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_SUPPORTED_ORIENTATIONS / CAP_SUPPORTED_ORIENTATIONS_LANDSCAPE_RIGHT", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_SUPPORTED_ORIENTATIONS,
                    (short)OrientationV2Caps.CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_UP, out empty);
                v2PortraitUp = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_SUPPORTED_ORIENTATIONS / CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_UP", result);
                }

                result = capCom.GetCapabilityBool(CMP_CAP_ID.CAPID_SUPPORTED_ORIENTATIONS,
                    (short)OrientationV2Caps.CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_DOWN, out empty);
                v2PortraitDown = CmpStatus.Succeeded(result) ? empty : false;
                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_SUPPORTED_ORIENTATIONS / CAP_SUPPORTED_ORIENTATIONS_PORTRAIT_DOWN", result);
                }
            }

            // V1 and V2 flags are published in one lock, so no reader holding stateLock sees a
            // partial update of these fields.
            lock (stateLock)
            {
                capsOrientationAvailable = orientationAvailable;
                capsOrientationCanChange = canChange;
                capsOrientationPortraitSupported = portraitSupported;
                capsOrientationReversePortraitSupported = reversePortraitSupported;
                capsOrientationLandscapeSupported = landscapeSupported;
                capsOrientationReverseLandscapeSupported = reverseLandscapeSupported;
                capsOrientationLockSupported = lockSupported;
                capsOrientationFollowSensorSupported = followSensorSupported;
                capsV2OrientationLockSupported = v2OrientationLockSupported;
                capsV2LandscapeLeft = v2LandscapeLeft;
                capsV2LandscapeRight = v2LandscapeRight;
                capsV2PortraitDown = v2PortraitDown;
                capsV2PortraitUp = v2PortraitUp;
            }
        }

        /// <summary>
        /// Runs the three loaders in sequence on whatever thread raises LoadCapabilities.
        /// DisplayStateChanged is queued by the first loader before the orientation and viewport
        /// flags are refreshed, so a handler that runs early may still see the earlier orientation
        /// or viewport flags.
        /// </summary>
        private void OnLoadCapabilities(object sender, EventArgs e)
        {
            // Order matters for the event: LoadDisplayState both publishes the display flags and
            // queues DisplayStateChanged.
            LoadDisplayState();
            LoadOrientationCaps();
            LoadMiscCaps();
        }

        #endregion

        #region Private Methods (Event Handling)

        /// <summary>
        /// Clears the display flags, the cached state, and the V1 orientation and viewport flags
        /// under the lock. Until the next load the matching properties report false and
        /// CapabilitiesDisplayState returns null. No event is raised here.
        /// </summary>
        private void OnSessionDisconnected(object sender, EventArgs e)
        {
            lock (stateLock)
            {
                capsDisplayState = null;

                capsAllDisplayCapsAvailable = false;
                capsResolutionAvailable = false;
                capsColorDepthAvailable = false;
                capsPhysicalScreenSizeAvailable = false;
                capsNormalisedDpiAvailable = false;
                capsNativeDpiAvailable = false;

                capsOrientationAvailable = false;
                capsOrientationCanChange = false;
                capsOrientationPortraitSupported = false;
                capsOrientationReversePortraitSupported = false;
                capsOrientationLandscapeSupported = false;
                capsOrientationReverseLandscapeSupported = false;
                capsOrientationLockSupported = false;
                capsOrientationFollowSensorSupported = false;
                capsViewportSetSupported = false;
            }
        }

        /// <summary>
        /// Builds a DisplayState from the notified values, filtered by the cached capability flags,
        /// and raises DisplayStateChanged with it. capsDisplayState itself is not replaced, so
        /// CapabilitiesDisplayState keeps the value from the last load.
        /// </summary>
        private void CmpCom_DisplaySettingsChanged(short metricsFlags, int pixelWidth, int pixelHeight, short colorDepth,
            int nativeDpiX, int nativeDpiY, CMP_ORIENTATION_POSITION orientation, int widthMilliInches, int heightMilliInches,
            int normalisedDpi)
        {
            // The milli-inch ints convert to the int? parameters and are never null on this path.
            // Here only capsPhysicalScreenSizeAvailable decides whether ScreenSize is set.
            DisplayState tempState = BuildDisplayState(
                pixelWidth, pixelHeight, colorDepth, nativeDpiX, nativeDpiY, normalisedDpi, widthMilliInches, heightMilliInches);

            Notify(() => DisplayStateChanged.Raise(this, new DisplayStateChangedArgs(tempState)));
        }

        /// <summary>
        /// Fills each part only when its cached flag is set; with capsResolutionAvailable false,
        /// for example, Resolution stays at DisplayState's default. ScreenSize also needs both
        /// milli-inch values to be non-null. Used both by the settings-changed notification and by
        /// DoGetDisplayState, so the two produce states filtered the same way.
        /// </summary>
        private DisplayState BuildDisplayState(int pixelWidth, int pixelHeight,
            short colorDepth, double xPixelsPerInch, double yPixelsPerInch, double normalisedPixelsPerInch,
            int? widthMilliInches, int? heightMilliInches)
        {
            DisplayState tempState = new DisplayState();

            double? normalised;
            double? dpiX;
            double? dpiY;
            // All flags are read under one lock, so a single state is built from one consistent
            // snapshot even if a reload or disconnect runs at the same time.
            lock (stateLock)
            {
                if (capsResolutionAvailable)
                {
                    tempState.Resolution = new Size(pixelWidth, pixelHeight);
                }

                if (capsColorDepthAvailable)
                {
                    tempState.ColorDepth = colorDepth;
                }

                if (capsPhysicalScreenSizeAvailable && widthMilliInches != null && heightMilliInches != null)
                {
                    tempState.ScreenSize = new ScreenSize(widthMilliInches.Value, heightMilliInches.Value);
                }

                // When a flag is off, the value becomes null here. For that reason the zeros that
                // DoGetDisplayState passes for unavailable sources never reach BuildDpi as real
                // readings.
                normalised = capsNormalisedDpiAvailable ? (double?)normalisedPixelsPerInch : null;
                dpiX = capsNativeDpiAvailable ? (double?)xPixelsPerInch : null;
                dpiY = capsNativeDpiAvailable ? (double?)yPixelsPerInch : null;

                tempState.Dpi = BuildDpi(dpiX, dpiY, normalised);
            }

            return tempState;
        }
        /// <summary>
        /// Only successful notifications produce an event; a failing rc is dropped without tracing.
        /// The positions are cast to short for the event args.
        /// </summary>
        private void CmpCom_OrientationChanged(int rc, CMP_ORIENTATION_POSITION deviceOrientation,
                                               CMP_ORIENTATION_POSITION appOrientation, short orientationFlags)
        {
            if (CmpStatus.Succeeded(rc))
            {
                Notify(() => OrientationStateChanged.Raise(this, new OrientationStateChangedArgs((short)deviceOrientation, (short)appOrientation, orientationFlags)));
            }
        }

        /// <summary>
        /// Forwards the new set as NewState. Unlike the V2 capability flags, this event is not
        /// filtered by any cached flag.
        /// </summary>
        private void CmpCom_SupportedOrientationsChanged(int rc, SupportedOrientations supportedOrientations)
        {
            // Make sure we are only running the handler code if the call didn't fail
            if (CmpStatus.Succeeded(rc))
            {
                Notify(() => SupportedOrientationsChanged.Raise(this, new SupportedOrientationsChangedArgs() { NewState = supportedOrientations }));
            }
        }

        /// <summary>
        /// The COM side reports x before y; the Point is built as (xLeft, yTop), matching
        /// DoGetViewportOrigin's Left-to-X and Top-to-Y mapping.
        /// </summary>
        private void CmpCom_ViewportOriginChanged(int rc, int xLeft, int yTop)
        {
            // Make sure we are only running the handler code if the call didn't fail
            if (CmpStatus.Succeeded(rc))
            {
                Notify(() => ViewportOriginChanged.Raise(this, new ViewportOriginChangedArgs(new Point(xLeft,yTop))));
            }
        }

        /// <summary>
        /// Builds ViewportInfo from the ten raw coordinates and flags. This uses a different
        /// constructor overload than DoGetViewport, which passes CMP_DISPLAY_RECT structs.
        /// </summary>
        private void CmpCom_ViewportChanged(int rc, short flags, short zoomFactor, int x0Server, int y0Server, int x1Server,
            int y1Server, int x0Client, int y0Client, int x1Client, int y1Client)
        {
            if (CmpStatus.Succeeded(rc))
            {
                ViewportInfo info = new ViewportInfo(flags, zoomFactor, x0Server, y0Server, x1Server, y1Server,
                    x0Client, y0Client, x1Client, y1Client);
                
                Notify(() => ViewportInfoChanged.Raise(this, new ViewportInfoChangedArgs(info)));
            }
        }

        #endregion

        #region Misc Utility Methods

        /// <summary>
        /// Maps by numeric value. An Orientation whose integer value is a defined
        /// CMP_ORIENTATION_POSITION is cast directly; any other value becomes
        /// CMP_ORIENTATION_UNKNOWN and is sent as such rather than rejected.
        /// </summary>
        private static CMP_ORIENTATION_POSITION ToCmpOrientation(Orientation source)
        {
            if (Enum.IsDefined(typeof(CMP_ORIENTATION_POSITION), (int)source))
            {
                return (CMP_ORIENTATION_POSITION)source;
            }

            return CMP_ORIENTATION_POSITION.CMP_ORIENTATION_UNKNOWN;
        }

        /// <summary>
        /// Every event in this class is raised through here. The raise is handed to sdkParent's
        /// external dispatch instead of running handlers inside the COM callback or the loader.
        /// </summary>
        private void Notify(Action action)
        {
             sdkParent.BeginExternalDispatch(action);
        }

        #endregion
    }

    #endregion

    #region Internal ICMPDisplayInfo API

    /// <summary>
    /// Contains internal methods/properties and definitions for
    /// connecting/disconnecting between the ICMPDisplayInfo COM interface
    /// and the Display class in the public API.
    /// </summary>
    public partial class Display
    {
        /// <summary>
        /// Flag values for the first argument of IDisplay.SetViewport. The Flags attribute allows 1
        /// and 2 to be combined into 3; this class only sends SetZoomLevel.
        /// </summary>
        [Flags()]
        private enum SetServerViewportFlags : short
        {
            None = 0,
            SetZoomLevel = 1,
            SetServerViewportRect = 2
        }

        /// <summary>
        /// Flag values for IDisplay.SetViewportOrigin. The worker starts from 0 and adds ResetZoom
        /// only when asked.
        /// </summary>
        [Flags()]
        private enum SetViewportOriginFlags : short
        {
            None = 0,
            ResetZoom = 1
        }

        #region Private Methods

        /// <summary>
        /// Shared worker for both display-state forms. It checks availability, then
        /// DisplayStateSupported, then calls GetDisplaySettings and filters the result through
        /// BuildDisplayState using the current caps. Failures are returned through 'error' with a
        /// null state; only COMException is caught, so other exceptions propagate to the
        /// dispatcher.
        /// </summary>
        private DisplayState DoGetDisplayState(out Exception error)
        {
            DisplayState asyncState = null;
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else if (!DisplayStateSupported)
            {
                // Refused before any COM call, based on the cached enable flag from the last load.
                error = new NotSupportedException(Properties.Resources.DisplayStateQueryNotSupported);
            }
            else
            {
                try
                {
                    IDisplay disp = this.sessionMgr.SafeCom as IDisplay;

                    if (disp != null)
                    {
                        CMP_DISPLAY_SETTINGS tempSettings;

                        // A failing status code leaves tempSettings unused and produces
                        // CmpCallFailedException.
                        int result = disp.GetDisplaySettings(out tempSettings);

                        if (CmpStatus.Succeeded(result))
                        {
                            // Zero stands for a source that is not available; BuildDisplayState
                            // turns it into null using the same flags.
                            int tempDpiX = 0;
                            int tempDpiY = 0;
                            int tempNormalised = 0;
                            // The flags are read in this lock, and BuildDisplayState takes the
                            // lock again afterwards. A reload in between could change a flag, but
                            // BuildDisplayState only uses its own reading.
                            lock (stateLock)
                            {
                                if (capsNativeDpiAvailable)
                                {
                                    tempDpiX = tempSettings.HorizontalPixelsPerInch;
                                    tempDpiY = tempSettings.VerticalPixelsPerInch;
                                }

                                if (capsNormalisedDpiAvailable)
                                {
                                    tempNormalised = tempSettings.PixelsPerInch;
                                }
                            }

                            // WidthMilliInches and HeightMilliInches convert to
                            // BuildDisplayState's int? parameters.
                            asyncState = BuildDisplayState(tempSettings.PixelWidth, tempSettings.PixelHeight, tempSettings.ColorDepth, tempDpiX, tempDpiY, tempNormalised, tempSettings.WidthMilliInches, tempSettings.HeightMilliInches);
                        }
                        else
                        {
                            error = new CmpCallFailedException(result);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "IDisplay.GetDisplaySettings", result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }

            return (asyncState);
        }

        /// <summary>
        /// Gets device and application orientation from IDisplay.GetOrientation. Only
        /// IsCmpAvailable is checked, no capability flag. It returns null with an error on any
        /// failure.
        /// </summary>
        private OrientationState DoGetOrientationState(out Exception error)
        {
            OrientationState tempState = null;
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                    if (null != pAPI)
                    {
                        CMP_ORIENTATION_DATA data;
                        int result = pAPI.GetOrientation(out data);

                        if (CmpStatus.Succeeded(result))
                        {
                            // The device orientation, app orientation and flags are copied from
                            // the COM struct as they are.
                            tempState = new OrientationState(data.DeviceOrientation, data.AppOrientation, data.OrientationFlags);
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "IDisplay.GetOrientation", result);
                            error = new CmpCallFailedException(result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }

            return (tempState);
        }

        /// <summary>
        /// V1 lock worker. It requires IsCmpAvailable and OrientationLockingSupported, converts the
        /// Orientation with ToCmpOrientation, and calls IDisplay.SetOrientation with
        /// OrientationLockV1Flag. Errors come back through 'error'.
        /// </summary>
        private void DoLockOrientation(Orientation orientation, out Exception error)
        {
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else if (!OrientationLockingSupported)
            {
                error = new NotSupportedException(Properties.Resources.LockOrientationNotSupported);
            }
            else
            {
                try
                {
                    IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                    if (null != pAPI)
                    {
                        const short OrientationLockV1Flag = 1; // Must use V1 Orientation, can't use V2.
                        // An Orientation with no matching CMP_ORIENTATION_POSITION is sent as
                        // CMP_ORIENTATION_UNKNOWN by ToCmpOrientation, not rejected.
                        int result = pAPI.SetOrientation(ToCmpOrientation(orientation), OrientationLockV1Flag);

                        if (!CmpStatus.Succeeded(result))
                        {
                            error = new CmpCallFailedException(result);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "SetOrientation", result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// V1 unlock worker, gated by the same flag as locking. It calls SetOrientation with
        /// CMP_ORIENTATION_UNKNOWN as the position and OrientationUnlockV1Flag as the flag.
        /// </summary>
        private void DoUnlockOrientation(out Exception error)
        {
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else if (!OrientationLockingSupported)
            {
                error = new NotSupportedException(Properties.Resources.LockOrientationNotSupported);
            }
            else
            {
                try
                {
                    IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                    if (null != pAPI)
                    {
                        const short OrientationUnlockV1Flag = 2;
                        int result = pAPI.SetOrientation(CMP_ORIENTATION_POSITION.CMP_ORIENTATION_UNKNOWN, OrientationUnlockV1Flag);

                        if (!CmpStatus.Succeeded(result))
                        {
                            error = new CmpCallFailedException(result);
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(),
                                "SetOrientation", result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// Reads the viewport origin through IDisplay. Only availability is checked; CanSetViewport
        /// does not apply to reading. On failure it returns (0,0) together with the error.
        /// </summary>
        private Point DoGetViewportOrigin(out Exception error)
        {
            Point origin = new Point();
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                // Zeroed before being passed by reference, so the COM call starts from a defined
                // value.
                CMP_DISPLAY_POINT displayPoint = new CMP_DISPLAY_POINT { Top = 0, Left = 0 };

                try
                {
                    IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                    if (null != pAPI)
                    {
                        int result = pAPI.GetViewportOrigin(ref displayPoint);
                        if (CmpStatus.Succeeded(result))
                        {
                            // Left becomes X and Top becomes Y; the Point only changes when the
                            // call succeeds.
                            origin.X = displayPoint.Left;
                            origin.Y = displayPoint.Top;
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "IDisplay.GetViewportOrigin", result);
                            error = new CmpCallFailedException(result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }

            return origin;
        }

        /// <summary>
        /// Reads zoom, flags and the server and client rectangles through IDisplay.GetViewport.
        /// Only availability is checked. It returns null with an error on failure.
        /// </summary>
        private ViewportInfo DoGetViewport(out Exception error)
        {
            ViewportInfo asyncState = null;
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;
                    if (null != pAPI)
                    {
                        short flags;
                        short zoom;
                        CMP_DISPLAY_RECT serverRect, clientRect;
                        var result = pAPI.GetViewport(out flags, out zoom, out serverRect, out clientRect);
                        if (CmpStatus.Succeeded(result))
                        {
                            // The rectangles go to ViewportInfo as structs; the notification path
                            // instead passes their ten values one by one.
                            asyncState = new ViewportInfo(flags, zoom, serverRect, clientRect);
                        }
                        else
                        {
                            Diagnostics.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "IDisplay.GetViewport", result);
                            error = new CmpCallFailedException(result);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exc)
                {
                    error = new CmpException(exc.Message, exc);
                }
            }

            return (asyncState);
        }

        /// <summary>
        /// Shared worker for both origin setters. It uses early returns, unlike the other workers'
        /// if/else chains. It requires availability and CanSetViewport before the COM call. 'error'
        /// is assigned on every path, because it is an out parameter.
        /// </summary>
        private void DoSetViewportOrigin(int top, int left, bool resetZoom, out Exception error)
        {
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                return;
            }

            // The viewport-set capability gates origin changes as well as zoom changes.
            if (!CanSetViewport)
            {
                error = new NotSupportedException(Properties.Resources.SetViewportNotSupported);
                return;
            }

            try
            {
                IDisplay pAPI = this.sessionMgr.SafeCom as IDisplay;

                if (null != pAPI)
                {
                    // Starts from no flags; ResetZoom is added only when resetZoom is true.
                    var flags = (SetViewportOriginFlags)0;
                    if (resetZoom)
                    {
                        flags |= SetViewportOriginFlags.ResetZoom;
                    }

                    // The top and left values are passed through without range checks; only the
                    // COM status code decides whether the call failed.
                    var origin = new CMP_DISPLAY_POINT { Top = top, Left = left };
                    var result = pAPI.SetViewportOrigin(ref origin, (short)flags);
                    if (!CmpStatus.Succeeded(result))
                    {
                        Diagnostics.TraceCmpComError(
                            MethodBase.GetCurrentMethod(),
                            "IDisplay.SetViewportOrigin", result);
                        error = new CmpCallFailedException(result);
                    }
                }
                else
                {
                    error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                }
            }
            catch (COMException exc)
            {
                error = new CmpException(exc.Message, exc);
            }
        }
        #endregion
    }

        #endregion
}
