// Stand-in for the CMP runtime's COM object (the ObrotroMobile coclass): one connection of an SDK instance to the
// session's runtime (see CmpRuntime.cs). It serves the runtime interfaces that Obrotro.Cmp calls over the state of the
// connected MobileClient, answering with the runtime's result codes (CMP_ERROR_ID), and it is the connection point
// that ICMPEvents_EventProvider advises the SDK's event sinks to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.Cmp;
using Obrotro.Cmp.Interop;

namespace Obrotro.Stubs.CmpRuntime
{
    internal sealed class CmpRuntimeServer : ISession, ICapabilities, IDisplay, IOrientation, IKeyboard, IButton, IControl,
        IMessage, INotification, IPhone, ICamera, ICMPCapture, ICMPDevice, ICMPDispatch, IVirtualDevice,
        IConnectionPointContainer, IConnectionPoint
    {
        private const int S_OK = 0;
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        private const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        // The options that a connection's session takes (CMP_SESSION_OPTION).
        private readonly Dictionary<CMP_SESSION_OPTION, bool> sessionOptions = new Dictionary<CMP_SESSION_OPTION, bool>();
        private readonly Dictionary<int, Sink> sinks = new Dictionary<int, Sink>();
        private readonly object sinkLock = new object();
        private readonly CmpRuntime runtime;
        private int nextCookie = 1;
        private Task eventQueue = Task.CompletedTask;
        private bool sessionOpen;

        public CmpRuntimeServer()
        {
            this.runtime = CmpRuntime.Current;
            this.runtime.AddConnection(this);
        }

        private static string MediaFolder
        {
            // The client drive that the device writes its pictures and recordings to.
            get { return Path.Combine(Path.GetTempPath(), "obrotro-cmp"); }
        }

        #region Events

        internal void Raise(Action<ICMPEvents> raise)
        {
            List<Sink> targets;
            lock (this.sinkLock)
            {
                targets = new List<Sink>(this.sinks.Values);
            }

            foreach (Sink sink in targets)
            {
                Sink target = sink;
                if (target.Context != null)
                {
                    target.Context.Post(state => raise(target.Events), null);
                }
                else
                {
                    lock (this.sinkLock)
                    {
                        this.eventQueue = this.eventQueue.ContinueWith(task => raise(target.Events), TaskScheduler.Default);
                    }
                }
            }
        }

        /// <summary>
        /// This stub cannot enumerate its connection points: the call throws
        /// NotImplementedException, which reaches a COM caller as E_NOTIMPL. A full COM connection
        /// point container instead returns an enumerator over its connection points. Here a
        /// connection point is got only through FindConnectionPoint with the ICMPEvents IID.
        /// </summary>
        void IConnectionPointContainer.EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        void IConnectionPointContainer.FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(ICMPEvents).GUID)
            {
                // CONNECT_E_NOCONNECTION: the runtime has no other source interface.
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            }

            ppCP = this;
        }

        void IConnectionPoint.GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(ICMPEvents).GUID;
        }

        void IConnectionPoint.GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        void IConnectionPoint.Advise(object pUnkSink, out int pdwCookie)
        {
            ICMPEvents events = pUnkSink as ICMPEvents;
            if (events == null)
            {
                throw new COMException("The sink does not implement ICMPEvents.", CONNECT_E_CANNOTCONNECT);
            }

            lock (this.sinkLock)
            {
                pdwCookie = this.nextCookie++;
                this.sinks[pdwCookie] = new Sink(events, SynchronizationContext.Current);
            }
        }

        void IConnectionPoint.Unadvise(int dwCookie)
        {
            lock (this.sinkLock)
            {
                if (!this.sinks.Remove(dwCookie))
                {
                    throw new COMException("No connection for cookie " + dwCookie, CONNECT_E_NOCONNECTION);
                }
            }
        }

        void IConnectionPoint.EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ISession

        bool ISession.IsSessionActive()
        {
            return this.sessionOpen && this.runtime.State == CMP_SESSION_STATE.CMP_SESSION_STATE_CONNECTED;
        }

        CMP_SESSION_STATE ISession.GetSessionState()
        {
            return this.runtime.State;
        }

        int ISession.OpenSession()
        {
            // The session of the runtime exists with or without a client; what needs the client fails until one connects.
            this.sessionOpen = true;
            return S_OK;
        }

        int ISession.CloseSession()
        {
            if (!this.sessionOpen)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_NO_SESSION;
            }

            this.sessionOpen = false;
            return S_OK;
        }

        int ISession.SetSessionOptionBool(CMP_SESSION_OPTION option, bool value)
        {
            int rc = this.CheckOption(option);
            if (rc == S_OK)
            {
                lock (this.sessionOptions)
                {
                    this.sessionOptions[option] = value;
                }
            }

            return rc;
        }

        int ISession.GetSessionOptionBool(CMP_SESSION_OPTION option, out bool value)
        {
            value = false;
            int rc = this.CheckOption(option);
            if (rc == S_OK)
            {
                lock (this.sessionOptions)
                {
                    this.sessionOptions.TryGetValue(option, out value);
                }
            }

            return rc;
        }

        int ISession.GetErrorText(CMP_ERROR_ID ErrorId, out string ErrorText)
        {
            ErrorText = Enum.IsDefined(typeof(CMP_ERROR_ID), ErrorId) ? ErrorId.ToString() : null;
            return ErrorText != null ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_NOT_FOUND;
        }

        int ISession.RegisterCMPProcess(uint processId)
        {
            if (processId == 0)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PROCESS_ID;
            }

            this.runtime.RegisterProcess(processId);
            return S_OK;
        }

        int ISession.UnregisterCMPProcess(uint processId)
        {
            return this.runtime.UnregisterProcess(processId) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_UNREGISTER_CMP_PROCESS;
        }

        int ISession.DetectCMPProcess(uint processId, out bool detectFlag)
        {
            detectFlag = this.runtime.IsProcessRegistered(processId);
            return S_OK;
        }

        int IVirtualDevice.OpenSessionForProcess(uint processId)
        {
            // A session is opened on behalf of a process that registered with the runtime.
            if (!this.runtime.IsProcessRegistered(processId))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PROCESS_ID;
            }

            this.sessionOpen = true;
            return S_OK;
        }

        private int CheckOption(CMP_SESSION_OPTION option)
        {
            if (!Enum.IsDefined(typeof(CMP_SESSION_OPTION), option))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SESSION_OPTION_INVALID;
            }

            return this.sessionOpen ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_NO_SESSION;
        }

        /// <summary>
        /// Gets the client of an open session, or the result code that says why there is none.
        /// </summary>
        private int GetClient(out MobileClient client)
        {
            client = null;
            if (!this.sessionOpen)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_NO_SESSION;
            }

            client = this.runtime.Client;
            return client != null ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_NOT_CONNECTED;
        }

        #endregion

        #region ICapabilities

        int ICapabilities.GetCapabilityBool(CMP_CAP_ID capId, short keyId, out bool keyValue)
        {
            keyValue = false;
            object value;
            int rc = this.GetCapability(capId, keyId, out value);
            if (rc == S_OK)
            {
                if (!(value is bool))
                {
                    return (int)CMP_ERROR_ID.CMP_ERROR_CAPABILITY_TYPE_MISMATCH;
                }

                keyValue = (bool)value;
            }

            return rc;
        }

        int ICapabilities.GetCapabilityInt16(CMP_CAP_ID capId, short keyId, out short keyValue)
        {
            long number;
            int rc = this.GetNumericCapability(capId, keyId, short.MinValue, short.MaxValue, out number);
            keyValue = (short)number;
            return rc;
        }

        int ICapabilities.GetCapabilityUInt16(CMP_CAP_ID capId, short keyId, out ushort keyValue)
        {
            long number;
            int rc = this.GetNumericCapability(capId, keyId, ushort.MinValue, ushort.MaxValue, out number);
            keyValue = (ushort)number;
            return rc;
        }

        int ICapabilities.GetCapabilityInt32(CMP_CAP_ID capId, short keyId, out int keyValue)
        {
            long number;
            int rc = this.GetNumericCapability(capId, keyId, int.MinValue, int.MaxValue, out number);
            keyValue = (int)number;
            return rc;
        }

        int ICapabilities.GetCapabilityUInt32(CMP_CAP_ID capId, short keyId, out uint keyValue)
        {
            long number;
            int rc = this.GetNumericCapability(capId, keyId, uint.MinValue, uint.MaxValue, out number);
            keyValue = (uint)number;
            return rc;
        }

        private int GetCapability(CMP_CAP_ID capId, short keyId, out object value)
        {
            value = null;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            lock (this.runtime.Sync)
            {
                return client.TryGetCapability((int)capId, keyId, out value) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_CAPABILITY_NOT_FOUND;
            }
        }

        private int GetNumericCapability(CMP_CAP_ID capId, short keyId, long min, long max, out long number)
        {
            number = 0;
            object value;
            int rc = this.GetCapability(capId, keyId, out value);
            if (rc != S_OK)
            {
                return rc;
            }

            if (value is bool || !(value is IConvertible))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_CAPABILITY_TYPE_MISMATCH;
            }

            long converted = Convert.ToInt64(value);
            if (converted < min || converted > max)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_CAPABILITY_VALUE_OVERFLOW;
            }

            number = converted;
            return S_OK;
        }

        #endregion

        #region IDisplay and IOrientation

        int IDisplay.GetOrientation(out CMP_ORIENTATION_DATA orientationData)
        {
            return this.GetOrientation(out orientationData);
        }

        int IDisplay.SetOrientation(CMP_ORIENTATION_POSITION orientation, short OrientationFlags)
        {
            return this.SetOrientation(orientation, OrientationFlags);
        }

        int IOrientation.GetOrientation(out CMP_ORIENTATION_DATA orientationData)
        {
            return this.GetOrientation(out orientationData);
        }

        int IOrientation.SetOrientation(CMP_ORIENTATION_POSITION orientation, short OrientationFlags)
        {
            return this.SetOrientation(orientation, OrientationFlags);
        }

        int IOrientation.SetSupportedOrientations(SupportedOrientations supportedOrientations)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if ((supportedOrientations & ~SupportedOrientations.All) != 0 || supportedOrientations == SupportedOrientations.None)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SET_ORIENTATION_SUPPORTED;
            }

            lock (this.runtime.Sync)
            {
                client.SupportedOrientations = supportedOrientations;
            }

            client.Raise(sink => sink.SupportedOrientationsChanged(S_OK, supportedOrientations));
            return S_OK;
        }

        int IOrientation.GetSupportedOrientations(out SupportedOrientations supportedOrientations)
        {
            supportedOrientations = SupportedOrientations.None;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    supportedOrientations = client.SupportedOrientations;
                }
            }

            return rc;
        }

        private int GetOrientation(out CMP_ORIENTATION_DATA orientationData)
        {
            orientationData = default(CMP_ORIENTATION_DATA);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    orientationData.DeviceOrientation = (short)client.DeviceOrientation;
                    orientationData.AppOrientation = (short)client.AppOrientation;
                    orientationData.OrientationFlags = client.OrientationFlags;
                }
            }

            return rc;
        }

        private int SetOrientation(CMP_ORIENTATION_POSITION orientation, short orientationFlags)
        {
            // Flag 1 locks the application to the orientation given, flag 2 unlocks it (the position is then unused).
            const short Lock = 1;
            const short Unlock = 2;

            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            CMP_ORIENTATION_POSITION device;
            CMP_ORIENTATION_POSITION app;
            short flags;
            lock (this.runtime.Sync)
            {
                if (orientationFlags == Lock)
                {
                    if (!MobileClient.IsSupported(SupportedOrientations.All, orientation))
                    {
                        return (int)CMP_ERROR_ID.CMP_ERROR_SET_ORIENTATION;
                    }

                    client.LockOrientation(orientation);
                }
                else if (orientationFlags == Unlock)
                {
                    client.UnlockOrientation();
                }
                else
                {
                    return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_FLAGS;
                }

                device = (CMP_ORIENTATION_POSITION)client.DeviceOrientation;
                app = (CMP_ORIENTATION_POSITION)client.AppOrientation;
                flags = client.OrientationFlags;
            }

            client.Raise(sink => sink.OrientationChanged(S_OK, device, app, flags));
            return S_OK;
        }

        int IDisplay.GetScrollMode(out CMP_SCROLL_MODE ScrollMode)
        {
            ScrollMode = default(CMP_SCROLL_MODE);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    ScrollMode = (CMP_SCROLL_MODE)client.ScrollMode;
                }
            }

            return rc;
        }

        int IDisplay.SetScrollMode(CMP_SCROLL_MODE ScrollMode)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (!Enum.IsDefined(typeof(CMP_SCROLL_MODE), ScrollMode))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SET_SCROLL_MODE;
            }

            lock (this.runtime.Sync)
            {
                client.ScrollMode = (int)ScrollMode;
            }

            client.Raise(sink => sink.ScrollModeChanged(S_OK, ScrollMode));
            return S_OK;
        }

        int IDisplay.SetViewportOrigin(ref CMP_DISPLAY_POINT pt, short viewportFlags)
        {
            // Flag 1 resets the zoom to 100 percent.
            const short ResetZoom = 1;

            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if ((viewportFlags & ~ResetZoom) != 0)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_FLAGS;
            }

            int left = pt.Left;
            int top = pt.Top;
            lock (this.runtime.Sync)
            {
                client.MoveViewportOrigin(left, top);
            }

            client.Raise(sink => sink.ViewportOriginChanged(S_OK, left, top));
            if ((viewportFlags & ResetZoom) != 0)
            {
                client.Zoom(100);
            }

            return S_OK;
        }

        int IDisplay.GetViewportOrigin(ref CMP_DISPLAY_POINT pt)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    pt.Left = client.ServerViewport.Left;
                    pt.Top = client.ServerViewport.Top;
                }
            }

            return rc;
        }

        int IDisplay.GetDisplaySettings(out CMP_DISPLAY_SETTINGS dispSettings)
        {
            dispSettings = default(CMP_DISPLAY_SETTINGS);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    dispSettings.Length = (short)Marshal.SizeOf(typeof(CMP_DISPLAY_SETTINGS));
                    dispSettings.DeviceOrientation = (short)client.DeviceOrientation;
                    dispSettings.PixelWidth = client.PixelWidth;
                    dispSettings.PixelHeight = client.PixelHeight;
                    dispSettings.ColorDepth = client.ColorDepth;
                    dispSettings.WidthMilliInches = client.WidthMilliInches;
                    dispSettings.HeightMilliInches = client.HeightMilliInches;
                    dispSettings.PixelsPerInch = client.PixelsPerInch;
                    dispSettings.HorizontalPixelsPerInch = client.HorizontalPixelsPerInch;
                    dispSettings.VerticalPixelsPerInch = client.VerticalPixelsPerInch;
                }
            }

            return rc;
        }

        int IDisplay.SetViewport(short flags, short zoomFactor, ref CMP_DISPLAY_RECT serverViewport)
        {
            // Flag 1 sets the zoom factor, flag 2 the server viewport.
            const short SetZoomLevel = 1;
            const short SetServerViewportRect = 2;

            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if ((flags & ~(SetZoomLevel | SetServerViewportRect)) != 0
                || ((flags & SetZoomLevel) != 0 && zoomFactor <= 0)
                || ((flags & SetServerViewportRect) != 0
                    && (serverViewport.Right < serverViewport.Left || serverViewport.Bottom < serverViewport.Top)))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SET_VIEWPORT;
            }

            CMP_DISPLAY_RECT server = serverViewport;
            lock (this.runtime.Sync)
            {
                if ((flags & SetServerViewportRect) != 0)
                {
                    client.ServerViewport = server;
                }
            }

            if ((flags & SetZoomLevel) != 0)
            {
                client.Zoom(zoomFactor);
            }
            else
            {
                client.RaiseViewportChanged();
            }

            return S_OK;
        }

        int IDisplay.GetViewport(out short flags, out short zoomFactor, out CMP_DISPLAY_RECT serverViewport, out CMP_DISPLAY_RECT clientViewport)
        {
            flags = 0;
            zoomFactor = 0;
            serverViewport = default(CMP_DISPLAY_RECT);
            clientViewport = default(CMP_DISPLAY_RECT);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    // Zoom factor, server viewport and client viewport are all carried (ViewportInfo's flags 1, 2 and 4).
                    flags = 7;
                    zoomFactor = client.ZoomFactor;
                    serverViewport = client.ServerViewport;
                    clientViewport = client.ClientViewport;
                }
            }

            return rc;
        }

        #endregion

        #region IKeyboard, IButton and IControl

        int IKeyboard.ShowKeyboard(ref CMP_KEYBOARD_STATE kybdState)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (!Enum.IsDefined(typeof(CMP_KEYBOARD_TYPE), kybdState.KybdType))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SHOWING_KEYBOARD;
            }

            CMP_KEYBOARD_STATE shown = kybdState;
            shown.KybdFlags = (short)(shown.KybdFlags | (short)KeyboardStates.OnScreenKeyboardVisible);
            lock (this.runtime.Sync)
            {
                client.Keyboard = shown;
            }

            RaiseKeyboardStateChanged(client, shown);
            return S_OK;
        }

        int IKeyboard.HideKeyboard()
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            CMP_KEYBOARD_STATE hidden;
            lock (this.runtime.Sync)
            {
                hidden = client.Keyboard;
                hidden.KybdFlags = (short)(hidden.KybdFlags & ~(short)KeyboardStates.OnScreenKeyboardVisible);
                client.Keyboard = hidden;
            }

            RaiseKeyboardStateChanged(client, hidden);
            return S_OK;
        }

        int IKeyboard.GetKeyboardState(out CMP_KEYBOARD_STATE kybdState)
        {
            kybdState = default(CMP_KEYBOARD_STATE);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    kybdState = client.Keyboard;
                }
            }

            return rc;
        }

        private static void RaiseKeyboardStateChanged(MobileClient client, CMP_KEYBOARD_STATE state)
        {
            client.Raise(sink => sink.KeyboardStateChanged(S_OK, state.KybdType, state.KybdFlags, state.KybdAutoCaps, state.KybdReturnKey));
        }

        int IButton.GetButtonTarget(CMP_BUTTON_ID buttonId, out CMP_BUTTON_TARGET buttonTarget)
        {
            buttonTarget = default(CMP_BUTTON_TARGET);
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            lock (this.runtime.Sync)
            {
                return client.TryGetButtonTarget(buttonId, out buttonTarget) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_BUTTON_ID;
            }
        }

        int IButton.SetButtonTarget(CMP_BUTTON_ID buttonId, CMP_BUTTON_TARGET buttonTarget)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (!Enum.IsDefined(typeof(CMP_BUTTON_TARGET), buttonTarget))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SET_BUTTON_TARGET;
            }

            lock (this.runtime.Sync)
            {
                CMP_BUTTON_TARGET current;
                if (!client.TryGetButtonTarget(buttonId, out current))
                {
                    return (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_BUTTON_ID;
                }

                client.SetButtonTarget(buttonId, buttonTarget);
            }

            client.Raise(sink => sink.ButtonTargetChanged(S_OK, buttonId, buttonTarget));
            return S_OK;
        }

        int IControl.EnableControls()
        {
            return this.SetControls(true);
        }

        int IControl.DisableControls()
        {
            return this.SetControls(false);
        }

        int IControl.GetControlsFlags(out short controlFlags)
        {
            controlFlags = 0;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc == S_OK)
            {
                lock (this.runtime.Sync)
                {
                    controlFlags = ControlFlags(client);
                }
            }

            return rc;
        }

        private int SetControls(bool enabled)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            short flags;
            lock (this.runtime.Sync)
            {
                client.ControlsEnabled = enabled;
                flags = ControlFlags(client);
            }

            client.Raise(sink => sink.ControlStateChanged(S_OK, flags));
            return S_OK;
        }

        private static short ControlFlags(MobileClient client)
        {
            // Flag 1: the on-screen controls are enabled.
            return (short)(client.ControlsEnabled ? 1 : 0);
        }

        #endregion

        #region IMessage, INotification and IPhone

        int IMessage.SendSMS(string phoneNumber, int MsgId, string SMSText)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PHONE_NUMBER;
            }

            lock (this.runtime.Sync)
            {
                client.RecordMessage(phoneNumber, SMSText);
            }

            client.Raise(sink => sink.SMSStarted(S_OK, MsgId));
            return S_OK;
        }

        int INotification.NotifyUser(int NotificationId, short notificationFlags, string notifyText)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if ((notificationFlags & ~(short)CMP_NOTIFICATION_FLAGS.CMP_NOTIFICATION_ALL_FLAGS) != 0)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_FLAGS;
            }

            lock (this.runtime.Sync)
            {
                client.RecordNotification(notifyText);
            }

            client.Raise(sink => sink.UserNotified(S_OK, NotificationId));
            return S_OK;
        }

        int IPhone.StartPhoneCall(string phoneNumber, int phoneCallId)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PHONE_NUMBER;
            }

            lock (this.runtime.Sync)
            {
                client.RecordCall(phoneNumber);
            }

            client.Raise(sink => sink.PhoneCallStarted(S_OK, phoneCallId));
            return S_OK;
        }

        #endregion

        #region ICamera and ICMPCapture

        int ICamera.TakePicture(CMP_IMAGE_FORMAT pictureType, int PictureID)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (!Enum.IsDefined(typeof(CMP_IMAGE_FORMAT), pictureType))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_IMAGE_FORMAT;
            }

            byte[] image = client.CameraImage;
            if (image == null)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_NO_CAMERA;
            }

            string fileName = this.StoreMedia(client.Pictures, PictureID, "picture", ImageExtension(pictureType), image);
            client.Raise(sink => sink.PictureTaken(S_OK, PictureID, pictureType, image.Length, fileName));
            return S_OK;
        }

        int ICamera.GetPictureState(int PictureID, out int size, out CMP_PICTURE_STATE pictState)
        {
            size = 0;
            pictState = CMP_PICTURE_STATE.CMP_PICTURE_STATE_UNAVAILABLE;
            string fileName;
            int rc = this.GetMedia(PictureID, false, out fileName);
            if (rc == S_OK && File.Exists(fileName))
            {
                size = (int)new FileInfo(fileName).Length;
                pictState = CMP_PICTURE_STATE.CMP_PICTURE_STATE_READY;
            }

            return rc;
        }

        int ICamera.GetPictureFilename(int PictureID, out string Filename)
        {
            return this.GetMedia(PictureID, false, out Filename);
        }

        int ICamera.RemovePicture(int PictureID)
        {
            int rc = this.RemoveMedia(PictureID, false);
            if (rc == S_OK)
            {
                this.runtime.Raise(sink => sink.CameraPictureRemoved(S_OK, PictureID));
            }

            return rc;
        }

        int ICMPCapture.CapturePicture(ref CMP_CAPTURE_PICTURE_OPTIONS options, out long captureId)
        {
            captureId = 0;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            byte[] image = client.CameraImage;
            if (image == null)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_NO_CAMERA;
            }

            CMP_IMAGE_FORMAT format = options.Encoding == 0 ? CMP_IMAGE_FORMAT.CMP_IMAGE_FORMAT_JPEG : options.Encoding;
            if (!Enum.IsDefined(typeof(CMP_IMAGE_FORMAT), format))
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_IMAGE_FORMAT;
            }

            long id = this.runtime.NextCaptureId();
            CMP_CAPTURE_PICTURE_OPTIONS o = options;
            string fileName = this.StoreMedia(client.Captures, id, "capture", ImageExtension(format), image);
            string metadata = StoreMetadata(id, image.Length, (int)o.Quality, format.ToString(), o.DesiredWidth, o.DesiredHeight, 0);
            captureId = id;
            client.Raise(sink => sink.PictureCaptured(S_OK, id, metadata, fileName, null, image.Length, o.Quality, o.CameraSelection,
                format, o.DesiredWidth, o.DesiredHeight, CMP_THUMBNAIL_TYPE.CMP_THUMBNAIL_NONE, 0, 0));
            return S_OK;
        }

        int ICMPCapture.CaptureAudio(ref CMP_CAPTURE_AUDIO_OPTIONS options, out long captureId)
        {
            captureId = 0;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            byte[] recording = client.MicrophoneRecording;
            if (recording == null)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_CAPTURE_AUDIO;
            }

            long id = this.runtime.NextCaptureId();
            CMP_CAPTURE_AUDIO_OPTIONS o = options;
            string fileName = this.StoreMedia(client.Captures, id, "audio", ".audio", recording);
            string metadata = StoreMetadata(id, recording.Length, (int)o.Quality, o.Encoding.ToString(), 0, 0, o.DurationLimit);
            captureId = id;
            client.Raise(sink => sink.AudioCaptured(S_OK, id, metadata, fileName, recording.Length, o.Quality, o.Encoding, o.DurationLimit));
            return S_OK;
        }

        int ICMPCapture.CaptureVideo(ref CMP_CAPTURE_VIDEO_OPTIONS options, out long captureId)
        {
            captureId = 0;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            byte[] recording = client.VideoRecording;
            if (recording == null)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_CAPTURE_VIDEO;
            }

            long id = this.runtime.NextCaptureId();
            CMP_CAPTURE_VIDEO_OPTIONS o = options;
            string fileName = this.StoreMedia(client.Captures, id, "video", ".video", recording);
            string metadata = StoreMetadata(id, recording.Length, (int)o.Quality, o.Encoding.ToString(), o.DesiredWidth, o.DesiredHeight, o.DurationLimit);
            captureId = id;
            client.Raise(sink => sink.VideoCaptured(S_OK, id, metadata, fileName, recording.Length, o.Quality, o.CameraSelection, o.Encoding,
                o.DesiredWidth, o.DesiredHeight, o.DurationLimit));
            return S_OK;
        }

        int ICMPCapture.RemoveCapturedData(long captureId)
        {
            int rc = this.RemoveMedia(captureId, true);
            if (rc == S_OK)
            {
                this.runtime.Raise(sink => sink.CaptureMediaRemoved(S_OK, captureId));
            }

            return rc;
        }

        private static string ImageExtension(CMP_IMAGE_FORMAT format)
        {
            return format == CMP_IMAGE_FORMAT.CMP_IMAGE_FORMAT_PNG ? ".png" : ".jpg";
        }

        private string StoreMedia(Dictionary<long, string> store, long id, string kind, string extension, byte[] content)
        {
            Directory.CreateDirectory(MediaFolder);
            string fileName = Path.Combine(MediaFolder, kind + "-" + Environment.ProcessId + "-" + id + extension);
            File.WriteAllBytes(fileName, content);
            lock (this.runtime.Sync)
            {
                store[id] = fileName;
            }

            return fileName;
        }

        /// <summary>
        /// Writes the metadata file of a capture: "key: value" lines of what the device recorded.
        /// </summary>
        private static string StoreMetadata(long id, int size, int quality, string encoding, int width, int height, int durationLimit)
        {
            string fileName = Path.Combine(MediaFolder, "capture-" + Environment.ProcessId + "-" + id + ".txt");
            File.WriteAllLines(fileName, new[]
            {
                "Size: " + size,
                "Quality: " + quality,
                "Encoding: " + encoding,
                "Width: " + width,
                "Height: " + height,
                "DurationLimit: " + durationLimit,
            });
            return fileName;
        }

        private int GetMedia(long id, bool capture, out string fileName)
        {
            fileName = null;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            lock (this.runtime.Sync)
            {
                return (capture ? client.Captures : client.Pictures).TryGetValue(id, out fileName) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_NOT_FOUND;
            }
        }

        private int RemoveMedia(long id, bool capture)
        {
            string fileName;
            int rc = this.GetMedia(id, capture, out fileName);
            if (rc != S_OK)
            {
                return rc;
            }

            lock (this.runtime.Sync)
            {
                MobileClient client = this.runtime.Client;
                if (client != null)
                {
                    (capture ? client.Captures : client.Pictures).Remove(id);
                }
            }

            File.Delete(fileName);
            return S_OK;
        }

        #endregion

        #region ICMPDevice and ICMPDispatch

        int ICMPDevice.GetDevicePropertyBool(CMP_DEV_BOOL_PROP_ID propertyId, out bool value)
        {
            value = false;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (propertyId < CMP_DEV_BOOL_PROP_ID.CMP_DEVICE_BOOL_PROP_ID_FIRST || propertyId > CMP_DEV_BOOL_PROP_ID.CMP_DEVICE_BOOL_PROP_ID_LAST)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PROP_ID;
            }

            lock (this.runtime.Sync)
            {
                return client.TryGetProperty((int)propertyId, out value) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_PROP_ID;
            }
        }

        int ICMPDevice.GetDevicePropertyString(CMP_DEV_STRING_PROP_ID propertyId, out string value)
        {
            value = null;
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (propertyId < CMP_DEV_STRING_PROP_ID.CMP_DEVICE_STRING_PROP_ID_FIRST || propertyId > CMP_DEV_STRING_PROP_ID.CMP_DEVICE_STRING_PROP_ID_LAST)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_INVALID_PROP_ID;
            }

            lock (this.runtime.Sync)
            {
                return client.TryGetProperty((int)propertyId, out value) ? S_OK : (int)CMP_ERROR_ID.CMP_ERROR_UNSUPPORTED_PROP_ID;
            }
        }

        int ICMPDispatch.ShowPicker(int controlId, ref CMP_DISPLAY_RECT rect, int selectedIndex, ref string[] items, string title)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            if (items == null || items.Length == 0 || selectedIndex < -1 || selectedIndex >= items.Length)
            {
                return (int)CMP_ERROR_ID.CMP_ERROR_SHOW_PICKER_CONTROL;
            }

            lock (this.runtime.Sync)
            {
                if (client.Pickers.ContainsKey(controlId))
                {
                    return (int)CMP_ERROR_ID.CMP_ERROR_SHOW_PICKER_CONTROL;
                }

                client.Pickers[controlId] = new MobileClient.Picker((string[])items.Clone(), selectedIndex, title);
            }

            short selected = (short)selectedIndex;
            client.Raise(sink => sink.PickerControlStateChanged(controlId, MobileClient.Picker.Visible, S_OK, selected));
            return S_OK;
        }

        int ICMPDispatch.HidePicker(int controlId)
        {
            MobileClient client;
            int rc = this.GetClient(out client);
            if (rc != S_OK)
            {
                return rc;
            }

            MobileClient.Picker picker;
            lock (this.runtime.Sync)
            {
                if (!client.Pickers.TryGetValue(controlId, out picker))
                {
                    return (int)CMP_ERROR_ID.CMP_ERROR_HIDE_PICKER_CONTROL;
                }

                client.Pickers.Remove(controlId);
            }

            client.Raise(sink => sink.PickerControlStateChanged(controlId, MobileClient.Picker.Closed, S_OK, (short)picker.SelectedIndex));
            return S_OK;
        }

        #endregion

        /// <summary>
        /// An advised event sink and the synchronisation context its events are delivered in.
        /// </summary>
        private sealed class Sink
        {
            public Sink(ICMPEvents events, SynchronizationContext context)
            {
                this.Events = events;
                this.Context = context;
            }

            public ICMPEvents Events { get; private set; }

            public SynchronizationContext Context { get; private set; }
        }
    }
}
