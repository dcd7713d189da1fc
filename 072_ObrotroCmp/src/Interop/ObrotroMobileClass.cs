/*
 * Forwards every CMP interface call to one runtime object, and every event subscription to one
 * event provider built over it. The constructor resolves the runtime type by its
 * assembly-qualified name and throws a COMException carrying REGDB_E_CLASSNOTREG when the type
 * cannot be found. Each member is an explicit interface implementation: it casts the runtime
 * object to the same interface and returns that call's int result and its out or ref values
 * unchanged. Both fields are set once in the constructor, before any member can run, and this
 * class keeps no other state of its own.
 */
namespace Obrotro.Cmp.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The runtime's coclass. COM finds the CMP runtime behind a CLSID registered by its installer; here the runtime is
    /// the in-process stand-in of stubs/Obrotro.Stubs.CmpRuntime, found by its type name where it is deployed beside
    /// this assembly. Where it is not, creating the object fails with REGDB_E_CLASSNOTREG, as CoCreateInstance does on
    /// a machine without the runtime, and the SDK reports CMP as unavailable. Calls go to the runtime object, and events
    /// are routed as the interop layer routes them for any COM object: through ICMPEvents_EventProvider to the runtime's
    /// connection point.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal class ObrotroMobileClass : ObrotroMobile, ICapabilities, IDisplay, IOrientation, IKeyboard, IButton, IControl,
        IMessage, INotification, IPhone, ICamera, ICMPCapture, ICMPDevice, ICMPDispatch, IVirtualDevice
    {
        /// <summary>
        /// The name is assembly-qualified, so Type.GetType can load the named assembly rather than
        /// search only the calling assembly and the core library, as it would for a bare type name.
        /// </summary>
        private const string RuntimeTypeName = "Obrotro.Stubs.CmpRuntime.CmpRuntimeServer, Obrotro.Stubs.CmpRuntime";

        /// <summary>
        /// Without unchecked, this constant conversion would not compile, because the value exceeds
        /// int.MaxValue.
        /// </summary>
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        /// <summary>
        /// The runtime object is typed as object because it is used only through interface casts.
        /// Each cast throws InvalidCastException at call time when the runtime type does not
        /// implement the interface asked for.
        /// </summary>
        private readonly object server;

        /// <summary>
        /// Holds every event subscription made through this wrapper; all event accessors below add
        /// or remove through this one instance.
        /// </summary>
        private readonly ICMPEvents_EventProvider events;

        /// <summary>
        /// Any exception from the runtime type's own constructor leaves Activator.CreateInstance
        /// wrapped in a TargetInvocationException.
        /// </summary>
        public ObrotroMobileClass()
        {
            // Passing false makes Type.GetType return null, rather than throw, when the assembly
            // or the type is not found.
            Type runtimeType = Type.GetType(RuntimeTypeName, false);

            if (runtimeType == null)
            {
                // Throwing here stops construction, so no wrapper with null fields can ever be
                // handed out.
                throw new COMException("The CMP runtime class is not registered.", REGDB_E_CLASSNOTREG);
            }

            // Passing true allows a non-public parameterless constructor as well as a public one.
            this.server = Activator.CreateInstance(runtimeType, true);
            // The provider is created only after server is assigned, since it is built over that
            // object.
            this.events = new ICMPEvents_EventProvider(this.server);
        }

        #region ISession

        /// <summary>
        /// ISession is not in this class's own base list, so it must come in through ObrotroMobile
        /// or one of the listed interfaces. Callers reach this member only through an ISession
        /// reference.
        /// </summary>
        bool ISession.IsSessionActive()
        {
            return ((ISession)this.server).IsSessionActive();
        }

        CMP_SESSION_STATE ISession.GetSessionState()
        {
            return ((ISession)this.server).GetSessionState();
        }

        /// <summary>
        /// The int status from the runtime is returned as it is: nothing here checks it, translates
        /// it or throws on it, so handling is left to the caller.
        /// </summary>
        int ISession.OpenSession()
        {
            return ((ISession)this.server).OpenSession();
        }

        int ISession.CloseSession()
        {
            return ((ISession)this.server).CloseSession();
        }

        int ISession.SetSessionOptionBool(CMP_SESSION_OPTION option, bool value)
        {
            return ((ISession)this.server).SetSessionOptionBool(option, value);
        }

        /// <summary>
        /// Out values are written by the runtime and passed straight back. The wrapper caches
        /// nothing, so every call asks the runtime afresh.
        /// </summary>
        int ISession.GetSessionOptionBool(CMP_SESSION_OPTION option, out bool value)
        {
            return ((ISession)this.server).GetSessionOptionBool(option, out value);
        }

        /// <summary>
        /// The text comes from the runtime for the given id; nothing here maps ids to messages.
        /// </summary>
        int ISession.GetErrorText(CMP_ERROR_ID ErrorId, out string ErrorText)
        {
            return ((ISession)this.server).GetErrorText(ErrorId, out ErrorText);
        }

        /// <summary>
        /// Registration of process ids is kept by the runtime object; this wrapper stores no
        /// process ids of its own.
        /// </summary>
        int ISession.RegisterCMPProcess(uint processId)
        {
            return ((ISession)this.server).RegisterCMPProcess(processId);
        }

        int ISession.UnregisterCMPProcess(uint processId)
        {
            return ((ISession)this.server).UnregisterCMPProcess(processId);
        }

        int ISession.DetectCMPProcess(uint processId, out bool detectFlag)
        {
            return ((ISession)this.server).DetectCMPProcess(processId, out detectFlag);
        }

        #endregion

        #region ICapabilities

        /// <summary>
        /// The five capability getters differ only in the out type. capId and keyId pass through
        /// unchecked, so whether a key fits a given type is decided outside this class.
        /// </summary>
        int ICapabilities.GetCapabilityBool(CMP_CAP_ID capId, short keyId, out bool keyValue)
        {
            return ((ICapabilities)this.server).GetCapabilityBool(capId, keyId, out keyValue);
        }

        int ICapabilities.GetCapabilityInt16(CMP_CAP_ID capId, short keyId, out short keyValue)
        {
            return ((ICapabilities)this.server).GetCapabilityInt16(capId, keyId, out keyValue);
        }

        int ICapabilities.GetCapabilityUInt16(CMP_CAP_ID capId, short keyId, out ushort keyValue)
        {
            return ((ICapabilities)this.server).GetCapabilityUInt16(capId, keyId, out keyValue);
        }

        int ICapabilities.GetCapabilityInt32(CMP_CAP_ID capId, short keyId, out int keyValue)
        {
            return ((ICapabilities)this.server).GetCapabilityInt32(capId, keyId, out keyValue);
        }

        int ICapabilities.GetCapabilityUInt32(CMP_CAP_ID capId, short keyId, out uint keyValue)
        {
            return ((ICapabilities)this.server).GetCapabilityUInt32(capId, keyId, out keyValue);
        }

        #endregion

        #region IDisplay

        /// <summary>
        /// IDisplay and IOrientation declare GetOrientation and SetOrientation with identical
        /// signatures. Explicit implementation keeps them apart, and each forwards to the matching
        /// interface on the runtime, so the two can answer differently.
        /// </summary>
        int IDisplay.GetOrientation(out CMP_ORIENTATION_DATA orientationData)
        {
            return ((IDisplay)this.server).GetOrientation(out orientationData);
        }

        int IDisplay.SetOrientation(CMP_ORIENTATION_POSITION orientation, short OrientationFlags)
        {
            return ((IDisplay)this.server).SetOrientation(orientation, OrientationFlags);
        }

        int IDisplay.GetScrollMode(out CMP_SCROLL_MODE ScrollMode)
        {
            return ((IDisplay)this.server).GetScrollMode(out ScrollMode);
        }

        int IDisplay.SetScrollMode(CMP_SCROLL_MODE ScrollMode)
        {
            return ((IDisplay)this.server).SetScrollMode(ScrollMode);
        }

        /// <summary>
        /// pt is passed by ref, so any change the runtime makes to it reaches the caller's
        /// variable.
        /// </summary>
        int IDisplay.SetViewportOrigin(ref CMP_DISPLAY_POINT pt, short viewportFlags)
        {
            return ((IDisplay)this.server).SetViewportOrigin(ref pt, viewportFlags);
        }

        /// <summary>
        /// This getter takes pt by ref, not out, so C# requires the caller to initialise pt before
        /// the call even though the runtime fills it.
        /// </summary>
        int IDisplay.GetViewportOrigin(ref CMP_DISPLAY_POINT pt)
        {
            return ((IDisplay)this.server).GetViewportOrigin(ref pt);
        }

        int IDisplay.GetDisplaySettings(out CMP_DISPLAY_SETTINGS dispSettings)
        {
            return ((IDisplay)this.server).GetDisplaySettings(out dispSettings);
        }

        /// <summary>
        /// serverViewport is by ref too, so an adjusted rectangle written by the runtime comes back
        /// to the caller.
        /// </summary>
        int IDisplay.SetViewport(short flags, short zoomFactor, ref CMP_DISPLAY_RECT serverViewport)
        {
            return ((IDisplay)this.server).SetViewport(flags, zoomFactor, ref serverViewport);
        }

        /// <summary>
        /// All four values are out parameters, so the caller needs no initial values, and each is
        /// as the runtime wrote it.
        /// </summary>
        int IDisplay.GetViewport(out short flags, out short zoomFactor, out CMP_DISPLAY_RECT serverViewport, out CMP_DISPLAY_RECT clientViewport)
        {
            return ((IDisplay)this.server).GetViewport(out flags, out zoomFactor, out serverViewport, out clientViewport);
        }

        #endregion

        #region IOrientation

        int IOrientation.GetOrientation(out CMP_ORIENTATION_DATA orientationData)
        {
            return ((IOrientation)this.server).GetOrientation(out orientationData);
        }

        int IOrientation.SetOrientation(CMP_ORIENTATION_POSITION orientation, short OrientationFlags)
        {
            return ((IOrientation)this.server).SetOrientation(orientation, OrientationFlags);
        }

        /// <summary>
        /// The supported-orientation set is sent as given; no check against the current orientation
        /// happens here.
        /// </summary>
        int IOrientation.SetSupportedOrientations(SupportedOrientations supportedOrientations)
        {
            return ((IOrientation)this.server).SetSupportedOrientations(supportedOrientations);
        }

        int IOrientation.GetSupportedOrientations(out SupportedOrientations supportedOrientations)
        {
            return ((IOrientation)this.server).GetSupportedOrientations(out supportedOrientations);
        }

        #endregion

        #region IKeyboard

        /// <summary>
        /// No keyboard state is tracked here; GetKeyboardState always asks the runtime.
        /// </summary>
        int IKeyboard.HideKeyboard()
        {
            return ((IKeyboard)this.server).HideKeyboard();
        }

        /// <summary>
        /// kybdState is by ref, so changes the runtime makes to it reach the caller.
        /// </summary>
        int IKeyboard.ShowKeyboard(ref CMP_KEYBOARD_STATE kybdState)
        {
            return ((IKeyboard)this.server).ShowKeyboard(ref kybdState);
        }

        int IKeyboard.GetKeyboardState(out CMP_KEYBOARD_STATE kybdState)
        {
            return ((IKeyboard)this.server).GetKeyboardState(out kybdState);
        }

        #endregion

        #region IButton

        /// <summary>
        /// Button targets live only in the runtime object; a Set followed by a Get goes to the
        /// runtime both times.
        /// </summary>
        int IButton.GetButtonTarget(CMP_BUTTON_ID buttonId, out CMP_BUTTON_TARGET buttonTarget)
        {
            return ((IButton)this.server).GetButtonTarget(buttonId, out buttonTarget);
        }

        int IButton.SetButtonTarget(CMP_BUTTON_ID buttonId, CMP_BUTTON_TARGET buttonTarget)
        {
            return ((IButton)this.server).SetButtonTarget(buttonId, buttonTarget);
        }

        #endregion

        #region IControl

        /// <summary>
        /// Enabling and disabling set no flag here; GetControlsFlags below reads the flags from the
        /// runtime on each call.
        /// </summary>
        int IControl.EnableControls()
        {
            return ((IControl)this.server).EnableControls();
        }

        int IControl.DisableControls()
        {
            return ((IControl)this.server).DisableControls();
        }

        int IControl.GetControlsFlags(out short controlFlags)
        {
            return ((IControl)this.server).GetControlsFlags(out controlFlags);
        }

        #endregion

        #region IMessage

        /// <summary>
        /// MsgId and both strings are passed unchanged, null included, since nothing here validates
        /// them.
        /// </summary>
        int IMessage.SendSMS(string phoneNumber, int MsgId, string SMSText)
        {
            return ((IMessage)this.server).SendSMS(phoneNumber, MsgId, SMSText);
        }

        #endregion

        #region INotification

        /// <summary>
        /// The notification id and flags go straight to the runtime; this wrapper does not
        /// interpret them.
        /// </summary>
        int INotification.NotifyUser(int NotificationId, short notificationFlags, string notifyText)
        {
            return ((INotification)this.server).NotifyUser(NotificationId, notificationFlags, notifyText);
        }

        #endregion

        #region IPhone

        /// <summary>
        /// Neither the number nor phoneCallId is validated here.
        /// </summary>
        int IPhone.StartPhoneCall(string phoneNumber, int phoneCallId)
        {
            return ((IPhone)this.server).StartPhoneCall(phoneNumber, phoneCallId);
        }

        #endregion

        #region ICamera

        /// <summary>
        /// The caller chooses PictureID, and the later state, filename and remove calls refer to
        /// the same id. The wrapper keeps no table of ids.
        /// </summary>
        int ICamera.TakePicture(CMP_IMAGE_FORMAT pictureType, int PictureID)
        {
            return ((ICamera)this.server).TakePicture(pictureType, PictureID);
        }

        /// <summary>
        /// size and pictState both come from the runtime for that id.
        /// </summary>
        int ICamera.GetPictureState(int PictureID, out int size, out CMP_PICTURE_STATE pictState)
        {
            return ((ICamera)this.server).GetPictureState(PictureID, out size, out pictState);
        }

        int ICamera.GetPictureFilename(int PictureID, out string Filename)
        {
            return ((ICamera)this.server).GetPictureFilename(PictureID, out Filename);
        }

        int ICamera.RemovePicture(int PictureID)
        {
            return ((ICamera)this.server).RemovePicture(PictureID);
        }

        #endregion

        #region ICMPCapture

        /// <summary>
        /// Unlike ICamera, capture ids are produced by the runtime as long out values, and the
        /// caller passes them back to RemoveCapturedData.
        /// </summary>
        int ICMPCapture.CapturePicture(ref CMP_CAPTURE_PICTURE_OPTIONS options, out long captureId)
        {
            return ((ICMPCapture)this.server).CapturePicture(ref options, out captureId);
        }

        int ICMPCapture.CaptureAudio(ref CMP_CAPTURE_AUDIO_OPTIONS options, out long captureId)
        {
            return ((ICMPCapture)this.server).CaptureAudio(ref options, out captureId);
        }

        /// <summary>
        /// options is by ref in each capture call, so any fields the runtime writes back reach the
        /// caller's struct.
        /// </summary>
        int ICMPCapture.CaptureVideo(ref CMP_CAPTURE_VIDEO_OPTIONS options, out long captureId)
        {
            return ((ICMPCapture)this.server).CaptureVideo(ref options, out captureId);
        }

        int ICMPCapture.RemoveCapturedData(long captureId)
        {
            return ((ICMPCapture)this.server).RemoveCapturedData(captureId);
        }

        #endregion

        #region ICMPDevice

        /// <summary>
        /// Device properties are read from the runtime each call; nothing is cached.
        /// </summary>
        int ICMPDevice.GetDevicePropertyBool(CMP_DEV_BOOL_PROP_ID propertyId, out bool value)
        {
            return ((ICMPDevice)this.server).GetDevicePropertyBool(propertyId, out value);
        }

        int ICMPDevice.GetDevicePropertyString(CMP_DEV_STRING_PROP_ID propertyId, out string value)
        {
            return ((ICMPDevice)this.server).GetDevicePropertyString(propertyId, out value);
        }

        #endregion

        #region ICMPDispatch

        /// <summary>
        /// items is a ref array: if the runtime assigns a different array, the caller's variable
        /// then refers to it. rect is by ref as well.
        /// </summary>
        int ICMPDispatch.ShowPicker(int controlId, ref CMP_DISPLAY_RECT rect, int selectedIndex, ref string[] items, string title)
        {
            return ((ICMPDispatch)this.server).ShowPicker(controlId, ref rect, selectedIndex, ref items, title);
        }

        /// <summary>
        /// controlId ties this call to the earlier ShowPicker call; this wrapper does not check
        /// that a picker was shown.
        /// </summary>
        int ICMPDispatch.HidePicker(int controlId)
        {
            return ((ICMPDispatch)this.server).HidePicker(controlId);
        }

        #endregion

        #region IVirtualDevice

        /// <summary>
        /// The process id is forwarded unchanged, as for the ISession process calls above.
        /// </summary>
        int IVirtualDevice.OpenSessionForProcess(uint processId)
        {
            return ((IVirtualDevice)this.server).OpenSessionForProcess(processId);
        }

        #endregion
        #region ICMPEvents_Event

        /// <summary>
        /// ICMPEvents_Event is not in this class's own base list either, so it also comes in
        /// through ObrotroMobile or a listed interface. Each accessor adds or removes the delegate
        /// on the provider, not on a field here, and this class never raises an event itself.
        /// </summary>
        event ICMPEvents_AppBackgroundEventHandler ICMPEvents_Event.AppBackground
        {
            add { this.events.AppBackground += value; }
            remove { this.events.AppBackground -= value; }
        }

        event ICMPEvents_AppForegroundEventHandler ICMPEvents_Event.AppForeground
        {
            add { this.events.AppForeground += value; }
            remove { this.events.AppForeground -= value; }
        }

        event ICMPEvents_AudioCapturedEventHandler ICMPEvents_Event.AudioCaptured
        {
            add { this.events.AudioCaptured += value; }
            remove { this.events.AudioCaptured -= value; }
        }

        event ICMPEvents_ButtonPressedEventHandler ICMPEvents_Event.ButtonPressed
        {
            add { this.events.ButtonPressed += value; }
            remove { this.events.ButtonPressed -= value; }
        }

        event ICMPEvents_ButtonTargetChangedEventHandler ICMPEvents_Event.ButtonTargetChanged
        {
            add { this.events.ButtonTargetChanged += value; }
            remove { this.events.ButtonTargetChanged -= value; }
        }

        event ICMPEvents_CameraPictureRemovedEventHandler ICMPEvents_Event.CameraPictureRemoved
        {
            add { this.events.CameraPictureRemoved += value; }
            remove { this.events.CameraPictureRemoved -= value; }
        }

        event ICMPEvents_CaptureMediaRemovedEventHandler ICMPEvents_Event.CaptureMediaRemoved
        {
            add { this.events.CaptureMediaRemoved += value; }
            remove { this.events.CaptureMediaRemoved -= value; }
        }

        event ICMPEvents_ChannelStateChangedEventHandler ICMPEvents_Event.ChannelStateChanged
        {
            add { this.events.ChannelStateChanged += value; }
            remove { this.events.ChannelStateChanged -= value; }
        }

        event ICMPEvents_ControlStateChangedEventHandler ICMPEvents_Event.ControlStateChanged
        {
            add { this.events.ControlStateChanged += value; }
            remove { this.events.ControlStateChanged -= value; }
        }

        /// <summary>
        /// Display changes are subscribed separately from the orientation, viewport and scroll-mode
        /// events below, so a handler on one does not receive the others.
        /// </summary>
        event ICMPEvents_DisplaySettingsChangedEventHandler ICMPEvents_Event.DisplaySettingsChanged
        {
            add { this.events.DisplaySettingsChanged += value; }
            remove { this.events.DisplaySettingsChanged -= value; }
        }

        event ICMPEvents_EventFilterChangedEventHandler ICMPEvents_Event.EventFilterChanged
        {
            add { this.events.EventFilterChanged += value; }
            remove { this.events.EventFilterChanged -= value; }
        }

        event ICMPEvents_ForegroundAppChangedEventHandler ICMPEvents_Event.ForegroundAppChanged
        {
            add { this.events.ForegroundAppChanged += value; }
            remove { this.events.ForegroundAppChanged -= value; }
        }

        event ICMPEvents_KeyboardStateChangedEventHandler ICMPEvents_Event.KeyboardStateChanged
        {
            add { this.events.KeyboardStateChanged += value; }
            remove { this.events.KeyboardStateChanged -= value; }
        }

        event ICMPEvents_OrientationChangedEventHandler ICMPEvents_Event.OrientationChanged
        {
            add { this.events.OrientationChanged += value; }
            remove { this.events.OrientationChanged -= value; }
        }

        event ICMPEvents_PhoneCallStartedEventHandler ICMPEvents_Event.PhoneCallStarted
        {
            add { this.events.PhoneCallStarted += value; }
            remove { this.events.PhoneCallStarted -= value; }
        }

        event ICMPEvents_PickerControlStateChangedEventHandler ICMPEvents_Event.PickerControlStateChanged
        {
            add { this.events.PickerControlStateChanged += value; }
            remove { this.events.PickerControlStateChanged -= value; }
        }

        event ICMPEvents_PictureCapturedEventHandler ICMPEvents_Event.PictureCaptured
        {
            add { this.events.PictureCaptured += value; }
            remove { this.events.PictureCaptured -= value; }
        }

        event ICMPEvents_PictureTakenEventHandler ICMPEvents_Event.PictureTaken
        {
            add { this.events.PictureTaken += value; }
            remove { this.events.PictureTaken -= value; }
        }

        event ICMPEvents_ScrollModeChangedEventHandler ICMPEvents_Event.ScrollModeChanged
        {
            add { this.events.ScrollModeChanged += value; }
            remove { this.events.ScrollModeChanged -= value; }
        }

        /// <summary>
        /// Subscribing here goes through the same provider as every other event; the ISession calls
        /// above do not raise this event from this class.
        /// </summary>
        event ICMPEvents_SessionStateChangedEventHandler ICMPEvents_Event.SessionStateChanged
        {
            add { this.events.SessionStateChanged += value; }
            remove { this.events.SessionStateChanged -= value; }
        }

        event ICMPEvents_SMSStartedEventHandler ICMPEvents_Event.SMSStarted
        {
            add { this.events.SMSStarted += value; }
            remove { this.events.SMSStarted -= value; }
        }

        event ICMPEvents_SupportedOrientationsChangedEventHandler ICMPEvents_Event.SupportedOrientationsChanged
        {
            add { this.events.SupportedOrientationsChanged += value; }
            remove { this.events.SupportedOrientationsChanged -= value; }
        }

        event ICMPEvents_UserNotifiedEventHandler ICMPEvents_Event.UserNotified
        {
            add { this.events.UserNotified += value; }
            remove { this.events.UserNotified -= value; }
        }

        event ICMPEvents_VideoCapturedEventHandler ICMPEvents_Event.VideoCaptured
        {
            add { this.events.VideoCaptured += value; }
            remove { this.events.VideoCaptured -= value; }
        }

        /// <summary>
        /// ViewportChanged and ViewportOriginChanged are separate subscriptions on the provider, so
        /// a handler added to one is not called for the other.
        /// </summary>
        event ICMPEvents_ViewportChangedEventHandler ICMPEvents_Event.ViewportChanged
        {
            add { this.events.ViewportChanged += value; }
            remove { this.events.ViewportChanged -= value; }
        }

        event ICMPEvents_ViewportOriginChangedEventHandler ICMPEvents_Event.ViewportOriginChanged
        {
            add { this.events.ViewportOriginChanged += value; }
            remove { this.events.ViewportOriginChanged -= value; }
        }

        #endregion
    }
}
