/*
 * Declares COM interfaces, imported by GUID rather than implemented here, through which managed
 * code drives a native session service. Through them it opens sessions and channels, reads
 * capabilities, and adjusts display, orientation and keyboard. It also asks the client device to
 * take pictures, place calls, send texts, and show pickers and notifications. Each member is a
 * runtime-dispatched COM call whose slot is fixed by its position in the declaration, and the
 * arguments use the enums and packed structs declared in CMP.cs. None of the methods carries
 * PreserveSig, so the runtime treats each native return as an HRESULT, throws an exception when it
 * signals failure, and hands back the managed return value from a trailing out parameter.
 */
[assembly: System.Reflection.AssemblyVersion("2.0.0.0")]
#pragma warning disable 1591

namespace Obrotro.Cmp.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// All four methods share the PictureID argument. The caller chooses it when calling
    /// TakePicture and passes it back to query the picture's state and size, to fetch its file
    /// name, and to remove it.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("42A53747-970D-435E-9878-4734297E36B8")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICamera
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int TakePicture(
            [In()] CMP_IMAGE_FORMAT pictureType, 
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int PictureID);
        
        /// <summary>
        /// size and pictState are both filled by the native call; pictState is read as a 4-byte
        /// CMP_PICTURE_STATE.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetPictureState(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int PictureID, 
            out int size, 
            out CMP_PICTURE_STATE pictState);
        
        /// <summary>
        /// The file name arrives as a BSTR, which the marshaler converts to a managed string and
        /// then frees.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetPictureFilename(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int PictureID, 
            [MarshalAs(UnmanagedType.BStr)] out string Filename);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int RemovePicture(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int PictureID);
    }
    
    /// <summary>
    /// The five getters differ only in the width and signedness of the value they return for a
    /// capId and keyId pair. The out value is read at the size of the chosen method's type, for
    /// example 2 bytes for GetCapabilityUInt16 and 4 for GetCapabilityUInt32, so the method has to
    /// match the capability.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(128)))]
    [GuidAttribute("396FD0F9-0504-4BA4-BA2B-C7DB61ECA451")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ICapabilities
    {
        
        /// <summary>
        /// With no MarshalAs on it, the bool out value uses the COM default, a VARIANT_BOOL.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCapabilityBool(
            [In()] CMP_CAP_ID capId, 
            [In()] [ComAliasName("ObrotroMobility.CMP_KEY_ID")] short keyId, 
            out bool keyValue);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCapabilityInt16(
            [In()] CMP_CAP_ID capId, 
            [In()] [ComAliasName("ObrotroMobility.CMP_KEY_ID")] short keyId, 
            out short keyValue);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCapabilityUInt16(
            [In()] CMP_CAP_ID capId, 
            [In()] [ComAliasName("ObrotroMobility.CMP_KEY_ID")] short keyId, 
            out ushort keyValue);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCapabilityInt32(
            [In()] CMP_CAP_ID capId, 
            [In()] [ComAliasName("ObrotroMobility.CMP_KEY_ID")] short keyId, 
            out int keyValue);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetCapabilityUInt32(
            [In()] CMP_CAP_ID capId, 
            [In()] [ComAliasName("ObrotroMobility.CMP_KEY_ID")] short keyId, 
            out uint keyValue);
    }
    
    /// <summary>
    /// IsChannelOpen and GetChannelState hand back their value directly as the managed return,
    /// which the runtime takes from a trailing out parameter of the native HRESULT method;
    /// OpenChannel takes its flags as a plain int.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("0D79B6D4-B1E7-437D-81C4-8BCD4E7E2083")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IChannel
    {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        bool IsChannelOpen();
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int OpenChannel(
            [In()] [ComAliasName("ObrotroMobility.CMP_CHANNEL_FLAGS")] int channelFlags);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int CloseChannel();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        CMP_CHANNEL_STATE GetChannelState();
    }
    
    /// <summary>
    /// EnableControls and DisableControls take no arguments; GetControlsFlags reports the current
    /// flags as a 16-bit value.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("F2C1A57B-2C5A-40D7-9CB0-4969448D5089")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IControl
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int EnableControls();
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int DisableControls();
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetControlsFlags(out short controlFlags);
    }
    
    /// <summary>
    /// Viewport calls pass the packed display structs by reference, so the native side works on the
    /// same 8-byte CMP_DISPLAY_RECT or 4-byte CMP_DISPLAY_POINT layout declared in CMP.cs.
    /// GetOrientation and SetOrientation have the same signatures as those on IOrientation, but
    /// each interface has its own GUID and slot order.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("3E5A4BF5-CF8B-4EBB-B38F-1498B200BBAB")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IDisplay
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetOrientation(out CMP_ORIENTATION_DATA orientationData);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetOrientation(
            [In()] CMP_ORIENTATION_POSITION orientation, 
            [In()] short OrientationFlags);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetScrollMode(out CMP_SCROLL_MODE ScrollMode);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetScrollMode(
            [In()] CMP_SCROLL_MODE ScrollMode);
        
        /// <summary>
        /// ref passes the point by address, so the native call receives a pointer to the 4-byte
        /// struct rather than its two fields.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetViewportOrigin(
            [In()] ref CMP_DISPLAY_POINT pt, 
            [In()] short viewportFlags);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetViewportOrigin(
            [In()] ref CMP_DISPLAY_POINT pt);
        
        /// <summary>
        /// Fills the 16-byte CMP_DISPLAY_SETTINGS with client and server sizes in one call.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetDisplaySettings(out CMP_DISPLAY_SETTINGS dispSettings);
        
        /// <summary>
        /// SetViewport takes only the server rectangle, while GetViewport returns the server and
        /// client rectangles together with the flags and zoom factor.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetViewport(
            [In()] short flags, 
            [In()] short zoomFactor, 
            [In()] ref CMP_DISPLAY_RECT serverViewport);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetViewport(
            out short flags, 
            out short zoomFactor, 
            out CMP_DISPLAY_RECT serverViewport, 
            out CMP_DISPLAY_RECT clientViewport);
    }
    
    [GuidAttribute("B18C4A5E-0017-4E66-B9E4-067D01E62856")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IEventFilter
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int FilterEvent(
            [In()] CMP_EVENT_ID EventId, 
            [In()] short FilterFlags);
    }

    /// <summary>
    /// ShowKeyboard passes its CMP_KEYBOARD_STATE by reference and GetKeyboardState returns one
    /// through an out parameter, both as 4-byte enum values.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("2D00CBE3-A663-4FCA-8392-DE7D62DD1762")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IKeyboard
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int HideKeyboard();

        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int ShowKeyboard([In()] ref CMP_KEYBOARD_STATE kybdState);

        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetKeyboardState(out CMP_KEYBOARD_STATE kybdState);
    }
    
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("DAA42285-1EEF-4E27-8787-DE2E07C85525")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IMessage
    {
        /// <summary>
        /// Both strings are marshaled as BSTRs for the duration of the call, and MsgId is an
        /// integer id passed in alongside them.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SendSMS(
            [In()] [MarshalAs(UnmanagedType.BStr)] string phoneNumber, 
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int MsgId, 
            [In()] [MarshalAs(UnmanagedType.BStr)] string SMSText);
    }
    
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("106FEDC3-192E-4999-A4BC-030F5E25B0BE")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface INotification
    {
        
        /// <summary>
        /// The flags go as a 16-bit value and the text as a BSTR, next to an integer id.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int NotifyUser(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int NotificationId, 
            [In()] short notificationFlags, 
            [In()] [MarshalAs(UnmanagedType.BStr)] string notifyText);
    }
    
    /// <summary>
    /// Adds reading and writing the supported set of orientations to the get/set pair that IDisplay
    /// also declares.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("72F41A80-57FE-4825-8B4C-B149440A4A82")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IOrientation
    {
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetOrientation(out CMP_ORIENTATION_DATA orientationData);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetOrientation(
            [In()] CMP_ORIENTATION_POSITION orientation, 
            [In()] short OrientationFlags);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetSupportedOrientations(
            [In()] SupportedOrientations supportedOrientations);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetSupportedOrientations(out SupportedOrientations supportedOrientations);
    }
    
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("490DC742-E022-4FCA-9BDD-AB8D82FCB3A9")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IPhone
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int StartPhoneCall(
            [In()] [MarshalAs(UnmanagedType.BStr)] string phoneNumber, 
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int phoneCallId);
    }
    
    /// <summary>
    /// Each picker is addressed by a ControlId. ShowPicker receives it together with the screen
    /// rectangle, the selected index, and the list and title as BSTRs. HidePicker and
    /// GetPickerState take the same id, and GetPickerState returns a 16-bit state.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("5899C781-7813-4641-8CAA-80FF5BCDCD1B")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IPicker
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int HidePicker(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int ControlId);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int ShowPicker(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int ControlId, 
            [In()] ref CMP_DISPLAY_RECT rect, 
            [In()] int selectedIndex, 
            [In()] [MarshalAs(UnmanagedType.BStr)] string bstrList, 
            [In()] [MarshalAs(UnmanagedType.BStr)] string bstrTitle);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetPickerState(
            [In()] [ComAliasName("ObrotroMobility.CMP_UNIQUE_ID")] int ControlId, 
            out short pickerState);
    }
    
    /// <summary>
    /// IsSessionActive and GetSessionState return their values directly, while the other methods
    /// return the int result. The three process methods take an unsigned 32-bit process id, and
    /// DetectCMPProcess reports through a VARIANT_BOOL out flag.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("78014CEF-5775-4B77-8E03-0352BA8D2F35")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface ISession
    {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        bool IsSessionActive();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        CMP_SESSION_STATE GetSessionState();

        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int OpenSession();

        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int CloseSession();

        /// <summary>
        /// The option is a 4-byte CMP_SESSION_OPTION and the value is marshaled as a VARIANT_BOOL.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SetSessionOptionBool(
            [In()] CMP_SESSION_OPTION option, 
            [In()] bool value);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetSessionOptionBool(
            [In()] CMP_SESSION_OPTION option, 
            out bool value);
        
        /// <summary>
        /// Takes a CMP_ERROR_ID and returns text as a BSTR, which the marshaler converts to a
        /// string and frees.
        /// </summary>
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GetErrorText(
            [In()] CMP_ERROR_ID ErrorId, 
            [MarshalAs(UnmanagedType.BStr)] out string ErrorText);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int RegisterCMPProcess(
            [In()] uint processId);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int UnregisterCMPProcess(
            [In()] uint processId);
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int DetectCMPProcess(
            [In()] uint processId, 
            out bool detectFlag);
    }
    
    /// <summary>
    /// OpenSessionForProcess takes a process id of the same unsigned 32-bit type used by ISession's
    /// process methods.
    /// </summary>
    [TypeLibTypeAttribute(((System.Int16)(384)))]
    [GuidAttribute("97D73E5F-6F33-4328-B380-36AC5A9FF716")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(((System.Int16)(1)))]
    internal interface IVirtualDevice
    {
        
        [return: ComAliasName("ObrotroMobility.CMPRESULT")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int OpenSessionForProcess(
            [In()] uint processId);
    }
}
