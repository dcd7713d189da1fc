namespace Obrotro.Cmp
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;
    using Obrotro.Cmp.Interop;

    /// <summary>
    /// Exposes functionality related to showing and hiding the client
    /// user interface (onscreen controls).
    /// </summary>
    /// <remarks>
    /// This type is normally accessed via
    /// <see cref="P:Obrotro.Cmp.CmpApi.ClientControls"/>.
    /// </remarks>
    public class ClientControls
    {
        /// <summary>
        /// The tag identifier for asynchronous show client
        /// controls operations.
        /// </summary>
        private const string ShowControlsAsyncTag = "showcontrols";

        /// <summary>
        /// The tag identifier for asynchronous hide client controls
        /// operations.
        /// </summary>
        private const string HideControlsAsyncTag = "hidecontrols";

        /// <summary>
        /// The tag identifier for asynchronous
        /// <see cref="M:GetClientControlsStatus"/> operations.
        /// </summary>
        private const string GetControlsStatusAsyncTag = "getcontrolstatus";

        /// <summary>
        /// Whether the client supports hiding onscreen controls.
        /// </summary>
        /// <remarks>
        /// Access to this member must be controlled by the state lock.
        /// </remarks>
        private bool capClientControlSupported;

        /// <summary>
        /// Whether the client allows users to hide and show onscreen controls.
        /// </summary>
        /// <remarks>
        /// Access to this member must be controlled by the state lock.
        /// </remarks>
        private bool capCanControlOnscreenControls;

        /// <summary>
        /// The SDK instance that owns this instance.
        /// </summary>
        private readonly CmpApi sdkParent;

        /// <summary>
        /// The session manager responsible for managing the underlying CMP
        /// COM object.
        /// </summary>
        private readonly SessionManager sessionMgr;

        /// <summary>
        /// Occurs when the onscreen controls are shown or hidden by either the user
        /// the SDK, or when this state is changed from another source.
        /// </summary>
        public event EventHandler<ClientControlStateChangedArgs> VisibilityChanged;

        /// <summary>
        /// ALl access to shared members must be synchronised.
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// Creates a new instance of the <see cref="ClientControls"/> class.
        /// </summary>
        /// <param name="parent">
        /// The containing <see cref="CmpApi"/> instance for access to
        /// infrastructure services.
        /// </param>
        internal ClientControls(CmpApi parent)
        {
            // The parent is checked first because every later step reads its session manager.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;
            this.sessionMgr = this.sdkParent.SessionManager;
            // Capability flags are refreshed on every session start and cleared on disconnect, so
            // CanControl reflects only the current session.
            this.sessionMgr.LoadCapabilities += new EventHandler(this.OnLoadCapabilities);
            // Without this handler, capabilities from a previous session would survive a
            // disconnect and CanControl could report true with no client attached.
            this.sessionMgr.SessionDisconnectedInternal += new EventHandler(this.OnSessionDisconnectedInternal);
        }

        /// <summary>
        /// This method is called by the outer API instance.
        /// </summary>
        internal void Initialise()
        {
            // Register for events in the client controls area
            this.sessionMgr.RawCom.ControlStateChanged += new ICMPEvents_ControlStateChangedEventHandler(this.CmpCom_ControlStateChanged);
        }

        /// <summary>
        /// The different client control capabilities.
        /// </summary>
        private enum ClientControlCaps
        {
            /// <summary>
            /// Whether the client supports on-screen controls.
            /// </summary>
            CAP_RECEIVER_CONTROLS_ENABLE = 0,

            /// <summary>
            /// Whether the client allows users to hide/show the on-screen
            /// controls.
            /// </summary>
            CAP_RECEIVER_CONTROLS_CONTROLLABLE = 1
        }

        /// <summary>
        /// Flags for tracking receiver state.
        /// </summary>
        [Flags]
        private enum ReceiverFlags : short
        {
            /// <summary>
            /// No state flags set.
            /// </summary>
            None = 0x0000,

            /// <summary>
            /// Client controls are enabled.
            /// </summary>
            OnscreenControlsEnabled = 0x0001
        }

        /// <summary>
        /// Gets a value indicating whether or not the client supports
        /// user controlled hiding of on-screen user interface elements.
        /// </summary>
        /// <value>
        /// <c>true</c> if the client supports hiding client controls,
        /// <c>false</c> otherwise.
        /// </value>
        public bool CanControl
        {
            get
            {
                // The capability fields are written from session events, so reads take the same
                // lock to see both values as one consistent pair.
                lock (this.stateLock)
                {
                    return this.capCanControlOnscreenControls;
                }
            }
        }

        /// <summary>
        /// Requests that the client hide its on-screen controls, asynchronously.
        /// </summary>
        /// <param name="endCallback">
        /// The method handling the completion of the operation.
        /// </param>
        /// <returns>
        /// An <see cref="T:IAsyncResult"/> indicating the asynchronous operation.
        /// </returns>
        public IAsyncResult BeginDisable(Action<IAsyncResult> endCallback)
        {
            // The tag ties this result to EndDisable; passing it to EndEnable or
            // EndGetClientControlsStatus throws ArgumentException.
            CmpAsync ar = new CmpAsync(HideControlsAsyncTag);

            // The COM call runs on the worker dispatcher; if the caller is already on that thread,
            // it runs inline before this method returns.
            this.sdkParent.BeginInternalDispatch(delegate
            {
                Exception error;
                this.DoDisableClientControls(out error);
                // Completion is recorded before the callback is queued, so a callback that calls
                // EndDisable never blocks.
                ar.SetCompleted(error);

                if (endCallback != null)
                {
                    // The callback runs on the thread that created the CmpApi instance, not on the
                    // worker thread.
                    this.sdkParent.BeginExternalDispatch(delegate
                    {
                        endCallback(ar);
                    });
                }
            });

            return ar;
        }

        /// <summary>
        /// Synchronises the completion of an asynchronous request to disable
        /// the client controls.
        /// </summary>
        /// <param name="asyncResult">
        /// The asynchronous request.
        /// </param>
        public void EndDisable(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, HideControlsAsyncTag);
        }

        /// <summary>
        /// Hides the client's on-screen controls.
        /// </summary>
        /// <exception cref="CmpException">
        /// If a CMP error occurred.
        /// </exception>
        public void Disable()
        {
            // The worker delegate can only report failure through this captured variable, so it is
            // rethrown here on the caller's thread.
            Exception error = null;

            // This blocks until the worker thread has run the delegate, so error is final when it
            // is checked below.
            this.sdkParent.InternalDispatch(delegate
            {
                this.DoDisableClientControls(out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Sends the command to disable the client controls.
        /// </summary>
        /// <param name="error">
        /// The exception that occurred, if any.
        /// </param>
        private void DoDisableClientControls(out Exception error)
        {
            error = null;

            // Without an available CMP object the command is not sent and the caller gets a
            // CmpException instead.
            if (!this.sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                return;
            }

            try
            {
                // A failed cast is reported as an error rather than thrown, so the async path
                // still completes its result.
                if (this.sessionMgr.SafeCom is IControl iface)
                {
                    int ret = iface.DisableControls();
                    if (CmpStatus.Succeeded(ret))
                    {
                        // On success the event is raised locally with state 0, meaning the
                        // onscreen-controls flag is cleared, without waiting for the client to
                        // report the change.
                        this.CmpCom_ControlStateChanged(ret, 0);
                    }
                    else
                    {
                        error = new CmpCallFailedException(ret);
                        // The trace is written in addition to returning the error, so failures
                        // stay visible in logs even if the caller ignores the result.
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "IControl.DisableControls", ret);
                    }
                }
                else
                {
                    error = new CmpException(Properties.Resources.ComInterfaceCastError("IControl"));
                }
            }
            catch (COMException e)
            {
                // COM failures are wrapped so callers only ever see CmpException types from this
                // method.
                error = new CmpException(e.Message, e);
            }
        }

        /// <summary>
        /// Requests that the client display its on-screen controls, asynchronously.
        /// </summary>
        /// <param name="endCallback">
        /// The method handling the completion of the operation.
        /// </param>
        /// <returns>
        /// An <see cref="T:IAsyncResult"/> indicating the asynchronous operation.
        /// </returns>
        public IAsyncResult BeginEnable(Action<IAsyncResult> endCallback)
        {
            // The tag ties this result to EndEnable; any other End method rejects it.
            CmpAsync ar = new CmpAsync(ShowControlsAsyncTag);

            this.sdkParent.BeginInternalDispatch(delegate
            {
                Exception error;
                this.DoShowClientControls(out error);
                // Completion is set before the callback is queued, so EndEnable inside the
                // callback returns immediately.
                ar.SetCompleted(error);

                if (endCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(delegate
                    {
                        endCallback(ar);
                    });
                }
            });

            return ar;
        }

        /// <summary>
        /// Synchronises the completion of an asynchronous request to enable
        /// the client controls.
        /// </summary>
        /// <param name="asyncResult">
        /// The asynchronous request.
        /// </param>
        /// <exception cref="CmpException">
        /// If a CMP error occurred.
        /// </exception>
        public void EndEnable(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, ShowControlsAsyncTag);
        }

        /// <summary>
        /// Shows the client's on-screen controls.
        /// </summary>
        /// <exception cref="CmpException">
        /// If a CMP error occurred.
        /// </exception>
        public void Enable()
        {
            // The delegate's error is captured here and rethrown on the calling thread after the
            // synchronous dispatch returns.
            Exception error = null;

            this.sdkParent.InternalDispatch(delegate
            {
                this.DoShowClientControls(out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Sends the command to show the client controls.
        /// </summary>
        /// <param name="error">
        /// The exception that occurred, if any.
        /// </param>
        private void DoShowClientControls(out Exception error)
        {
            error = null;

            // Without an available CMP object the command is not sent and a CmpException is
            // returned.
            if (!this.sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                return;
            }

            try
            {
                if (this.sessionMgr.SafeCom is IControl iface)
                {
                    int ret = iface.EnableControls();
                    if (CmpStatus.Succeeded(ret))
                    {
                        // State 1 sets the OnscreenControlsEnabled flag, so listeners are told the
                        // controls are visible as soon as the call succeeds.
                        this.CmpCom_ControlStateChanged(ret, 1);
                    }
                    else
                    {
                        error = new CmpCallFailedException(ret);
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "IControl.EnableControls", ret);
                    }
                }
                else
                {
                    error = new CmpException(Properties.Resources.ComInterfaceCastError("IControl"));
                }
            }
            catch (COMException e)
            {
                error = new CmpException(e.Message, e);
            }
        }

        /// <summary>
        /// Retrieves an asynchronous object containing the "visible" status
        /// of the client's on-screen controls.
        /// </summary>
        /// <param name="endCallback">
        /// The method handling the completion of the operation.
        /// </param>
        /// <returns>
        /// An <see cref="T:IAsyncResult"/> indicating the asynchronous operation.
        /// </returns>
        public IAsyncResult BeginGetClientControlsStatus(Action<IAsyncResult> endCallback)
        {
            // The tag ties this result to EndGetClientControlsStatus.
            CmpAsync ar = new CmpAsync(GetControlsStatusAsyncTag);

            this.sdkParent.BeginInternalDispatch(delegate
            {
                Exception ex;
                bool isEnabled = this.DoGetClientControlsStatus(out ex);
                // The boolean is boxed into AsyncState; because it is never null, it always
                // replaces the original null state.
                ar.SetCompleted(ex, isEnabled);

                if (endCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(delegate
                    {
                        endCallback(ar);
                    });
                }
            });

            return ar;
        }

        /// <summary>
        /// Synchronises the completion of an asynchronous request to get the
        /// client controls status.
        /// </summary>
        /// <param name="asyncResult">
        /// The asynchronous request.
        /// </param>
        /// <returns>
        /// <c>true</c> if the controls are supposed to be visible, <c>false</c>
        /// if they are not (or the client doesn't support controls entirely).
        /// </returns>
        public bool EndGetClientControlsStatus(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetControlsStatusAsyncTag);
            // A missing or non-boolean state yields false rather than an exception; on an error
            // path EndAsyncOperation throws before this line.
            return asyncResult.AsyncState is bool && (bool)asyncResult.AsyncState;
        }

        /// <summary>
        /// Retrieves whether or not the client's on-screen controls are
        /// visible.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the controls are supposed to be visible, <c>false</c>
        /// if they are not (or the client doesn't support controls entirely).
        /// </returns>
        /// <exception cref="CmpException">
        /// If a CMP error occurred.
        /// </exception>
        public bool GetClientControlsStatus()
        {
            // The default of false is returned only when no error occurred, because any error is
            // thrown first.
            bool isEnabled = false;
            Exception error = null;

            this.sdkParent.InternalDispatch(delegate
            {
                isEnabled = this.DoGetClientControlsStatus(out error);
            });

            if (error != null)
            {
                throw error;
            }

            return isEnabled;
        }

        /// <summary>
        /// Sends the command to retrieve whether the client controls are enabled.
        /// </summary>
        /// <param name="error">
        /// The exception that occurred, if any.
        /// </param>
        /// <returns>
        /// <c>true</c> if the client controls are visible, <c>false</c> if they
        /// are not.
        /// </returns>
        private bool DoGetClientControlsStatus(out Exception error)
        {
            // This default of true is what is returned on every failure path; the synchronous
            // caller throws instead, but the async End method still reads it as the result.
            bool callResult = true;
            error = null;

            if (!this.sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                return callResult;
            }

            try
            {
                if (this.sessionMgr.SafeCom is IControl iface)
                {
                    short controlState;
                    int ret = iface.GetControlsFlags(out controlState);
                    if (CmpStatus.Succeeded(ret))
                    {
                       // Only bit 0x0001 is tested, so other flag bits from the client do not
                       // affect visibility; for example, 0x0003 gives true and 0x0002 gives false.
                       callResult = (controlState & (short)ReceiverFlags.OnscreenControlsEnabled) == (short)ReceiverFlags.OnscreenControlsEnabled;
                       // A successful query also raises VisibilityChanged, even when the state has
                       // not changed since the last event.
                       this.CmpCom_ControlStateChanged(ret, controlState);
                    }
                    else
                    {
                        error = new CmpCallFailedException(ret);
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "IControl.GetControlsFlags", ret);
                    }
                }
                else
                {
                    error = new CmpException(Properties.Resources.ComInterfaceCastError("IControl"));
                }
            }
            catch (COMException e)
            {
                error = new CmpException(e.Message, e);
            }

            return callResult;
        }

        /// <summary>
        /// Handles the start of a new session, querying capabilities from
        /// the CMP SDK.
        /// </summary>
        /// <param name="sender">
        /// The object raising the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void OnLoadCapabilities(object sender, EventArgs e)
        {
            // Both capabilities default to false, so a missing interface or a failed query leaves
            // CanControl false.
            bool isClientControlSupported = false;
            bool isClientControllable = false;

            if (this.sessionMgr.SafeCom is ICapabilities iface)
            {
                bool boolQueryResult;
                int ret;

                ret = iface.GetCapabilityBool(CMP_CAP_ID.CAPID_RECEIVER_CONTROLS, (int)ClientControlCaps.CAP_RECEIVER_CONTROLS_ENABLE, out boolQueryResult);
                // A failed query counts as unsupported instead of trusting the output value.
                isClientControlSupported = CmpStatus.Succeeded(ret) ? boolQueryResult : false;
                if (!CmpStatus.Succeeded(ret))
                {
                    Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_RECEIVER_CONTROLS_ENABLE", ret);
                }

                // Controllability is queried only when controls are supported, so an unsupported
                // client never reports itself as controllable.
                if (isClientControlSupported)
                {
                    ret = iface.GetCapabilityBool(CMP_CAP_ID.CAPID_RECEIVER_CONTROLS, (int)ClientControlCaps.CAP_RECEIVER_CONTROLS_CONTROLLABLE, out boolQueryResult);
                    isClientControllable = CmpStatus.Succeeded(ret) ? boolQueryResult : false;
                    if (!CmpStatus.Succeeded(ret))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_RECEIVER_CONTROLS_CONTROLLABLE", ret);
                    }
                }
            }
            else
            {
                Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // Both fields are written under one lock so readers never see a new value for one and
            // a stale value for the other.
            lock (this.stateLock)
            {
                this.capClientControlSupported = isClientControlSupported;
                this.capCanControlOnscreenControls = isClientControllable;
            }
        }

        /// <summary>
        /// Handles the internal session disconnect event, ensuring a consistent
        /// session state.
        /// </summary>
        /// <param name="sender">
        /// The object raising the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void OnSessionDisconnectedInternal(object sender, EventArgs e)
        {
            lock (this.stateLock)
            {
                // Both capabilities are cleared so nothing from the ended session can be reported.
                this.capClientControlSupported = false;
                this.capCanControlOnscreenControls = false;
            }
        }

        /// <summary>
        /// Handles state changes both from COM events and from local calls after successful
        /// commands; a failed status raises nothing.
        /// </summary>
        private void CmpCom_ControlStateChanged(int rc, short controlState)
        {
            if (CmpStatus.Succeeded(rc))
            {
                // The event is raised on the owner's dispatcher, so subscribers never run on the
                // worker thread.
                this.sdkParent.BeginExternalDispatch(delegate
                {
                    bool onScreenControlsVisible = (controlState & (short)ReceiverFlags.OnscreenControlsEnabled) == (short)ReceiverFlags.OnscreenControlsEnabled;
                    ClientControlStateChangedArgs args = new ClientControlStateChangedArgs
                    {
                        OnScreenControlsVisible = onScreenControlsVisible
                    };

                    // The visibility flag is decoded here, inside the dispatched delegate, from
                    // the captured raw state.
                    this.VisibilityChanged.Raise(this, args);
                });
            }
        }
    }
}
