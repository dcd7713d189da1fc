/*
 * Declares the COM interop surface of the ObrotroMobility runtime: each interface carries its IID,
 * its typelib flags and an interface kind of 1 (InterfaceIsIUnknown), so members are bound by
 * vtable position. Managed code calls into the runtime through the call interfaces, which take
 * enum ids, structs by reference and BSTR strings, and return values typed with the CMPRESULT
 * alias. Answers come back as calls on ICMPEvents and reach managed code through the
 * ICMPEvents_Event events. Each event delegate repeats the parameter list of the ICMPEvents method
 * with the same name, so a change to one must be made to the other.
 */
namespace Obrotro.Cmp.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // The rest of the ObrotroMobility type library that the feature classes are written against, next to the interfaces
    // in Obrotro.CMP.cs: the event source interface, its delegates and event interface, the capture, device, picker and
    // button interfaces, and the runtime's coclass interface. The event interface's IID is the one that
    // ICMPEvents_EventProvider looks up; the other IIDs are this build's own.

    /// <summary>
    /// The runtime's event source. ICMPEvents_SinkHelper implements it and is advised to the runtime's connection point;
    /// each method is one event.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(4096)))]
    [GuidAttribute("E46798A9-0613-4197-A011-B5624EE681FE")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICMPEvents
    {
        /// <summary>
        /// The runtime calls these methods by vtable slot, and the slots follow declaration order
        /// after IUnknown's three, so inserting, removing or reordering a member shifts every later
        /// event onto the wrong handler. Parameter types and counts must also stay exactly as
        /// declared, since the native caller pushes them in this layout.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AppBackground();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AppForeground();

        /// <summary>
        /// The long num2 has the same type as the captureId that CaptureAudio returns. The strings
        /// use the default COM interface marshalling for string, which is BSTR.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AudioCaptured(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_AUDIO_ENCODING cmp_audio_encoding1, int num4);

        /// <summary>
        /// Takes only the button id, unlike ButtonTargetChanged, which also carries an int and the
        /// target.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ButtonPressed(CMP_BUTTON_ID cmp_button_id1);

        /// <summary>
        /// Its two enums are the same types that GetButtonTarget and SetButtonTarget exchange.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ButtonTargetChanged(int num1, CMP_BUTTON_ID cmp_button_id1, CMP_BUTTON_TARGET cmp_button_target1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void CameraPictureRemoved(int num1, int num2);

        /// <summary>
        /// num2 is the only long here, the same type as the captureId passed to RemoveCapturedData.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void CaptureMediaRemoved(int num1, long num2);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ChannelStateChanged(CMP_CHANNEL_STATE cmp_channel_state1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ControlStateChanged(int num1, short num2);

        /// <summary>
        /// Ten values in this order. The delegate at ICMPEvents_DisplaySettingsChangedEventHandler
        /// must keep the same count and types.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DisplaySettingsChanged(short num1, int num2, int num3, short num4, int num5, int num6, CMP_ORIENTATION_POSITION cmp_orientation_position1, int num7, int num8, int num9);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void EventFilterChanged(int num1, CMP_EVENT_ID cmp_event_id1, short num2);

        /// <summary>
        /// The only event with an unsigned parameter. The delegate keeps uint, so handlers must not
        /// change it to int.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ForegroundAppChanged(uint num1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void KeyboardStateChanged(int num1, CMP_KEYBOARD_TYPE cmp_keyboard_type1, short num2, CMP_KEYBOARD_AUTOCAPS cmp_keyboard_autocaps1, CMP_KEYBOARD_RETURNKEY cmp_keyboard_returnkey1);

        /// <summary>
        /// Two values of the same CMP_ORIENTATION_POSITION type arrive side by side, so their order
        /// here is the only thing that tells them apart.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OrientationChanged(int num1, CMP_ORIENTATION_POSITION cmp_orientation_position1, CMP_ORIENTATION_POSITION cmp_orientation_position2, short num2);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void PhoneCallStarted(int num1, int num2);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void PickerControlStateChanged(int num1, short num2, int num3, short num4);

        /// <summary>
        /// The long num2 matches the type of CapturePicture's captureId. With fourteen parameters,
        /// this is the longest signature in the interface.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void PictureCaptured(int num1, long num2, string text1, string text2, string text3, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_IMAGE_FORMAT cmp_image_format1, int num4, int num5, CMP_THUMBNAIL_TYPE cmp_thumbnail_type1, short num6, short num7);

        /// <summary>
        /// Carries no long value, so it cannot hold a captureId from ICMPCapture. It is a different
        /// event from PictureCaptured, which does.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void PictureTaken(int num1, int num2, CMP_IMAGE_FORMAT cmp_image_format1, int num3, string text1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ScrollModeChanged(int num1, CMP_SCROLL_MODE cmp_scroll_mode1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SessionStateChanged(CMP_SESSION_STATE cmp_session_state1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SMSStarted(int num1, int num2);

        /// <summary>
        /// SupportedOrientations is used under its own name, without the CMP_ prefix the other
        /// enums have.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SupportedOrientationsChanged(int num1, SupportedOrientations cmp_supported_orientations1);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void UserNotified(int num1, int num2);

        /// <summary>
        /// The long num2 matches the type of CaptureVideo's captureId. Eleven parameters in this
        /// order.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void VideoCaptured(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_VIDEO_ENCODING cmp_video_encoding1, int num4, int num5, int num6);

        /// <summary>
        /// Eleven values, two of them short. This layout must match the native caller exactly.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ViewportChanged(int num1, short num2, short num3, int num4, int num5, int num6, int num7, int num8, int num9, int num10, int num11);

        /// <summary>
        /// The last slot of the interface. A new event added here takes the next vtable position.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ViewportOriginChanged(int num1, int num2, int num3);
    }

    /// <summary>
    /// ComVisible(false) keeps these delegates out of anything exported to COM. They exist only so
    /// that the ICMPEvents_Event events have handler types whose parameters match the ICMPEvents
    /// methods one for one.
    /// </summary>
    [ComVisible(false)]
    internal delegate void ICMPEvents_AppBackgroundEventHandler();

    [ComVisible(false)]
    internal delegate void ICMPEvents_AppForegroundEventHandler();

    [ComVisible(false)]
    internal delegate void ICMPEvents_AudioCapturedEventHandler(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_AUDIO_ENCODING cmp_audio_encoding1, int num4);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ButtonPressedEventHandler(CMP_BUTTON_ID cmp_button_id1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ButtonTargetChangedEventHandler(int num1, CMP_BUTTON_ID cmp_button_id1, CMP_BUTTON_TARGET cmp_button_target1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_CameraPictureRemovedEventHandler(int num1, int num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_CaptureMediaRemovedEventHandler(int num1, long num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ChannelStateChangedEventHandler(CMP_CHANNEL_STATE cmp_channel_state1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ControlStateChangedEventHandler(int num1, short num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_DisplaySettingsChangedEventHandler(short num1, int num2, int num3, short num4, int num5, int num6, CMP_ORIENTATION_POSITION cmp_orientation_position1, int num7, int num8, int num9);

    [ComVisible(false)]
    internal delegate void ICMPEvents_EventFilterChangedEventHandler(int num1, CMP_EVENT_ID cmp_event_id1, short num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ForegroundAppChangedEventHandler(uint num1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_KeyboardStateChangedEventHandler(int num1, CMP_KEYBOARD_TYPE cmp_keyboard_type1, short num2, CMP_KEYBOARD_AUTOCAPS cmp_keyboard_autocaps1, CMP_KEYBOARD_RETURNKEY cmp_keyboard_returnkey1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_OrientationChangedEventHandler(int num1, CMP_ORIENTATION_POSITION cmp_orientation_position1, CMP_ORIENTATION_POSITION cmp_orientation_position2, short num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_PhoneCallStartedEventHandler(int num1, int num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_PickerControlStateChangedEventHandler(int num1, short num2, int num3, short num4);

    [ComVisible(false)]
    internal delegate void ICMPEvents_PictureCapturedEventHandler(int num1, long num2, string text1, string text2, string text3, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_IMAGE_FORMAT cmp_image_format1, int num4, int num5, CMP_THUMBNAIL_TYPE cmp_thumbnail_type1, short num6, short num7);

    [ComVisible(false)]
    internal delegate void ICMPEvents_PictureTakenEventHandler(int num1, int num2, CMP_IMAGE_FORMAT cmp_image_format1, int num3, string text1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ScrollModeChangedEventHandler(int num1, CMP_SCROLL_MODE cmp_scroll_mode1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_SessionStateChangedEventHandler(CMP_SESSION_STATE cmp_session_state1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_SMSStartedEventHandler(int num1, int num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_SupportedOrientationsChangedEventHandler(int num1, SupportedOrientations cmp_supported_orientations1);

    [ComVisible(false)]
    internal delegate void ICMPEvents_UserNotifiedEventHandler(int num1, int num2);

    [ComVisible(false)]
    internal delegate void ICMPEvents_VideoCapturedEventHandler(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_VIDEO_ENCODING cmp_video_encoding1, int num4, int num5, int num6);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ViewportChangedEventHandler(int num1, short num2, short num3, int num4, int num5, int num6, int num7, int num8, int num9, int num10, int num11);

    [ComVisible(false)]
    internal delegate void ICMPEvents_ViewportOriginChangedEventHandler(int num1, int num2, int num3);

    /// <summary>
    /// The events of the runtime object. The runtime's class routes them through ICMPEvents_EventProvider, which advises
    /// one ICMPEvents_SinkHelper per handler to the runtime's connection point.
    /// </summary>
    [ComEventInterface(typeof(ICMPEvents), typeof(ICMPEvents_EventProvider))]
    [TypeLibTypeAttribute(((System.Int16)(16)))]
    [ComVisible(false)]
    internal interface ICMPEvents_Event
    {
        /// <summary>
        /// Through ComEventInterface, adding or removing a handler on one of these events on the
        /// runtime object is routed to ICMPEvents_EventProvider. Each event name must match an
        /// ICMPEvents method for that routing to pair them. FHidden (16) hides the interface in
        /// type browsers.
        /// </summary>
        event ICMPEvents_AppBackgroundEventHandler AppBackground;

        event ICMPEvents_AppForegroundEventHandler AppForeground;

        event ICMPEvents_AudioCapturedEventHandler AudioCaptured;

        event ICMPEvents_ButtonPressedEventHandler ButtonPressed;

        event ICMPEvents_ButtonTargetChangedEventHandler ButtonTargetChanged;

        event ICMPEvents_CameraPictureRemovedEventHandler CameraPictureRemoved;

        event ICMPEvents_CaptureMediaRemovedEventHandler CaptureMediaRemoved;

        event ICMPEvents_ChannelStateChangedEventHandler ChannelStateChanged;

        event ICMPEvents_ControlStateChangedEventHandler ControlStateChanged;

        event ICMPEvents_DisplaySettingsChangedEventHandler DisplaySettingsChanged;

        event ICMPEvents_EventFilterChangedEventHandler EventFilterChanged;

        event ICMPEvents_ForegroundAppChangedEventHandler ForegroundAppChanged;

        event ICMPEvents_KeyboardStateChangedEventHandler KeyboardStateChanged;

        event ICMPEvents_OrientationChangedEventHandler OrientationChanged;

        event ICMPEvents_PhoneCallStartedEventHandler PhoneCallStarted;

        event ICMPEvents_PickerControlStateChangedEventHandler PickerControlStateChanged;

        event ICMPEvents_PictureCapturedEventHandler PictureCaptured;

        event ICMPEvents_PictureTakenEventHandler PictureTaken;

        event ICMPEvents_ScrollModeChangedEventHandler ScrollModeChanged;

        event ICMPEvents_SessionStateChangedEventHandler SessionStateChanged;

        event ICMPEvents_SMSStartedEventHandler SMSStarted;

        event ICMPEvents_SupportedOrientationsChangedEventHandler SupportedOrientationsChanged;

        event ICMPEvents_UserNotifiedEventHandler UserNotified;

        event ICMPEvents_VideoCapturedEventHandler VideoCaptured;

        event ICMPEvents_ViewportChangedEventHandler ViewportChanged;

        event ICMPEvents_ViewportOriginChangedEventHandler ViewportOriginChanged;
    }

    /// <summary>
    /// Picture, audio and video capture. Each capture is named by the id that the call returns, and completes with the
    /// PictureCaptured, AudioCaptured or VideoCaptured event carrying the same id.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("DAF87EE1-A3A5-4058-A517-1834D6EC08E5")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICMPCapture
    {
        /// <summary>
        /// The options struct is passed by reference, so the runtime receives a pointer to it. The
        /// id comes back through the out parameter, beside the returned result value.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int CapturePicture(
            [In()] ref CMP_CAPTURE_PICTURE_OPTIONS options, 
            out long captureId);

        /// <summary>
        /// Same shape as CapturePicture, with the audio options struct in place of the picture one.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int CaptureAudio(
            [In()] ref CMP_CAPTURE_AUDIO_OPTIONS options, 
            out long captureId);

        /// <summary>
        /// Same shape again, with the video options struct. All three capture calls hand out ids of
        /// type long.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int CaptureVideo(
            [In()] ref CMP_CAPTURE_VIDEO_OPTIONS options, 
            out long captureId);

        /// <summary>
        /// Completes with the CaptureMediaRemoved event for the same id.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int RemoveCapturedData(
            [In()] long captureId);
    }

    /// <summary>
    /// Reads device properties by enum id, one method per value type. Flags 384 are FOleAutomation
    /// and FNonExtensible.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("D8938453-495D-4EEB-9703-AFAF9EB69939")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICMPDevice
    {
        /// <summary>
        /// The bool out parameter has no MarshalAs, so it takes the COM default for bool, which is
        /// VARIANT_BOOL.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetDevicePropertyBool(
            [In()] CMP_DEV_BOOL_PROP_ID propertyId, 
            out bool value);

        /// <summary>
        /// The string comes back as a BSTR, which the marshaller converts to a managed string and
        /// frees.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetDevicePropertyString(
            [In()] CMP_DEV_STRING_PROP_ID propertyId, 
            [MarshalAs(UnmanagedType.BStr)] out string value);
    }

    /// <summary>
    /// The picker members of the runtime's dispatch interface. The items travel as a string array; the picker's state
    /// comes back with the PickerControlStateChanged event for the same control id.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(4160)))]
    [GuidAttribute("9046B533-14C6-4662-B390-63A1972B00A7")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICMPDispatch
    {
        /// <summary>
        /// Flags 4160 are FDual and FDispatchable, but with InterfaceIsIUnknown the calls still go
        /// through the vtable. items is passed by reference as a SAFEARRAY of BSTR, and title as a
        /// BSTR.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int ShowPicker(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int controlId, 
            [In()] ref CMP_DISPLAY_RECT rect, 
            [In()] int selectedIndex, 
            [In()] [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] ref string[] items, 
            [In()] [MarshalAs(UnmanagedType.BStr)] string title);

        /// <summary>
        /// The id carries the same CMP_UNIQUE_ID alias as ShowPicker's controlId, which is how a
        /// hide names the picker it applies to.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int HidePicker(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int controlId);
    }

    /// <summary>
    /// Hardware button redirection: a button aimed at the host raises ButtonPressed, one aimed at the client stays there.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("617BA8F0-C7E3-4058-9624-621AF815C975")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IButton
    {
        /// <summary>
        /// Reads the current target of one button into an out enum. SetButtonTarget changes it.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetButtonTarget(
            [In()] CMP_BUTTON_ID buttonId, 
            out CMP_BUTTON_TARGET buttonTarget);

        /// <summary>
        /// Takes the same two enum types that ButtonTargetChanged reports.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetButtonTarget(
            [In()] CMP_BUTTON_ID buttonId, 
            [In()] CMP_BUTTON_TARGET buttonTarget);
    }

    /// <summary>
    /// The runtime object: its default interface ISession and its events. "new ObrotroMobile()" creates an
    /// ObrotroMobileClass; the other interfaces are reached by casting the object.
    /// </summary>
    [GuidAttribute("78014CEF-5775-4B77-8E03-0352BA8D2F35")]
    [ComImportAttribute()]
    [CoClass(typeof(ObrotroMobileClass))]
    internal interface ObrotroMobile : ISession, ICMPEvents_Event
    {
    }
}
