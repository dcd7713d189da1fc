using System;
using System.Runtime.InteropServices;
using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>Identifies Server Keyboard capabilities</summary>
    public class Input
    {
        #region Private Members for Async Tagging

        /// <summary>Tag for asynchronous GetKeyboardState call</summary>
        private const string GetKeyboardAsyncType = "getkb";

        /// <summary>Tag for asynchronous ShowKeyboard call</summary>
        private const string ShowKeyboardAsyncType = "showkb";

        /// <summary>Tag for asynchronous HideKeyboard call</summary>
        private const string HideKeyboardAsyncType = "hidekb";

        /// <summary>Tag for asynchronous SetButtonTarget call</summary>
        private const string ChangeButtonRedirectionAsyncTag = "setbuttonredirect";

        /// <summary>Tag for asynchronous GetButtonTarget call</summary>
        private const string GetButtonRedirectAsyncTag = "getbuttonredirect";

        /// <summary>Tag for asynchronous GetTouchInputMode call</summary>
        private const string GetTouchInputModeAsyncTag = "gettouchinputmode";

        /// <summary>Tag for asynchronous SetTouchInputMode call</summary>
        private const string SetTouchInputModeAsyncTag = "settouchinputmode";

        #endregion

        #region Input Capabilities

        /// <summary>
        /// Defines the specific capabilities of a Obrotro Receiver server.
        /// Note if more than one client advertises capabilities on the same capability ID
        /// this flag and cap set returned are unreliable.
        /// </summary>
        private enum InputCaps
        {
            /// <summary>Input capability flag, indicates at least one true capability on the client device</summary>
            CAP_INPUT_ENABLE = 0,

            /// <summary>Keyboard support</summary>
            CAP_INPUT_KYBD = 1,

            /// <summary>Physical keyboard</summary>
            CAP_INPUT_PHYSICAL_KYBD = 2,

            /// <summary>Trackball support</summary>
            CAP_INPUT_TRACKBALL = 3,

            /// <summary>Mouse support</summary>
            CAP_INPUT_MOUSE = 4,

            /// <summary>Standard keyboard</summary>
            CAP_INPUT_STD_KYBD = 5,

            /// <summary>Number pad support</summary>
            CAP_INPUT_NUMPAD_KYBD = 6,

            /// <summary>Telephone keypad support</summary>
            CAP_INPUT_PHONEPAD_KYBD = 7,

            /// <summary>Url keyboard support</summary>
            CAP_INPUT_URL_KYBD = 8,

            /// <summary>Email keyboard support</summary>
            CAP_INPUT_EMAIL_KYBD = 9,

            /// <summary>Telephone number keyboard support</summary>
            CAP_INPUT_PHONE_NAME_KYBD = 10,

            /// <summary>Numeric and Punctuation keyboard support</summary>
            CAP_INPUT_NUMBERS_PUNC_KYBD = 11,

            /// <summary>Decimal point keypad support</summary>
            CAP_INPUT_DECIMAL_POINT_KYBD = 12,

            /// <summary>Client device can show and hide the onscreen keyboard</summary>
            CAP_INPUT_HIDE = 13,

            /// <summary>Client device supports automatic word correction</summary>
            CAP_INPUT_AUTO_CORRECT = 14,

            /// <summary>Client device supports automatic capitalization given a mode</summary>
            CAP_INPUT_AUTO_CAPITALIZATION = 15,

            /// <summary>Client device supports automatic capitalization of each word</summary>
            CAP_INPUT_AUTO_CAPITAL_WORD = 16,

            /// <summary>Client device supports automatic capitalization of the starting sentence and proper nouns.</summary>
            CAP_INPUT_AUTO_CAPITAL_SENTENCE = 17,

            /// <summary>Client device supports automatic capitalization of all letters</summary>
            CAP_INPUT_AUTO_CAPITAL_LETTERS = 18,

            /// <summary>Client device supports the standard return key to start a new line</summary>
            CAP_INPUT_RETURN_KEY_DEFAULT = 19,

            /// <summary>Client device supports a "Go" key to change the return key to a send command</summary>
            CAP_INPUT_RETURN_KEY_GO = 20,

            /// <summary>Client device supports a "Google" key to change the return key to a search command</summary>
            CAP_INPUT_RETURN_KEY_GOOGLE = 21,

            /// <summary>Client device supports a "Join" key to change the return key to create a new conversation</summary>
            CAP_INPUT_RETURN_KEY_JOIN = 22,

            /// <summary>Client device supports a "Next" key to change the return key to navigate to the next available input field</summary>
            CAP_INPUT_RETURN_KEY_NEXT = 23,

            /// <summary>Client device supports a "Route" key to change the return key to calculate a route</summary>
            CAP_INPUT_RETURN_KEY_ROUTE = 24,

            /// <summary>Client device supports a "Search" key to change the return key to search for something</summary>
            CAP_INPUT_RETURN_KEY_SEARCH = 25,

            /// <summary>Client device supports a "Send" key to change the return key to send a command</summary>
            CAP_INPUT_RETURN_KEY_SEND = 26,

            /// <summary>Client device supports a "Done" key to change the return key to dismiss the keyboard after entering text</summary>
            CAP_INPUT_RETURN_KEY_DONE = 27,

            /// <summary>Marker to indicate the last valid input capabilities</summary>
            CAP_INPUT_RETURN_KEY = 28,
        }

        #endregion

        /// <summary>
        /// If true then the client input capabilities were successfully
        /// determined and cached (If false then all the other capability
        /// members of Input are also false).
        /// </summary>
        private bool capsAllInputCapsAvailable = false;

        /// <summary>On-screen keyboard can be launched by the client</summary>
        private bool capsOnscreenKeyboardSupported = false;
        /// <summary>Physical keyboard at the client device</summary>
        private bool capsPhysicalKeyboardSupported = false;
        /// <summary>Client device can emulate a mouse</summary>
        private bool capsTrackballSupported = false;
        /// <summary>Mouse device at the client</summary>
        private bool capsMouseSupported = false;
        /// <summary>Standard keyboard type is supported</summary>
        private bool capsStandardKeyboardSupported = false;
        /// <summary>Numeric pad keyboard type is supported</summary>
        private bool capsNumberKeypadSupported = false;
        /// <summary>Phone keypad keyboard type is supported</summary>
        private bool capsPhoneKeypadSupported = false;
        /// <summary>URL keyboard type is supported</summary>
        private bool capsUrlKeyboardSupported = false;
        /// <summary>Email keyboard type is supported</summary>
        private bool capsEmailKeyboardSupported = false;
        /// <summary>Telephone number pad keyboard type is supported</summary>
        private bool capsPhoneNameKeyboardSupported = false;
        /// <summary>Numbers and Punctuation keyboard type is supported</summary>
        private bool capsNumbersPunctuationKeyboardSupported = false;
        /// <summary>Numbers and Decimal keypad keyboard type is supported</summary>
        private bool capsNumbersAndDecimalPointKeypadSupported = false;
        /// <summary>Server side control of the keyboard is supported</summary>
        private bool capsOnscreenKeyboardControlSupported = false;
        /// <summary>Keyboard autocorrection is supported</summary>
        private bool capsAutoCorrectionSupported = false;
        /// <summary>Keyboard autocapitalization is supported</summary>
        private bool capsAutoCapitalizationSupported = false;
        /// <summary>Keyboard autocapitalization of words is supported</summary>
        private bool capsAutoCapitalizationWordsSupported = false;
        /// <summary>Keyboard autocapitalization of sentences is supported</summary>
        private bool capsAutoCapitalizationSentencesSupported = false;
        /// <summary>Keyboard autocapitalization of all letters is supported</summary>
        private bool capsAutoCapitalizationLettersSupported = false;
        /// <summary>Default return key text for keyboard is supported</summary>
        private bool capsDefaultReturnKeySupported = false;
        /// <summary>"Go" return key text for keyboard is supported</summary>
        private bool capsGoReturnKeySupported = false;
        /// <summary>"Google" return key text for keyboard is supported</summary>
        private bool capsGoogleReturnKeySupported = false;
        /// <summary>"Join" return key text for keyboard is supported</summary>
        private bool capsJoinReturnKeySupported = false;
        /// <summary>"Next" return key text for keyboard is supported</summary>
        private bool capsNextReturnKeySupported = false;
        /// <summary>"Route" return key text for keyboard is supported</summary>
        private bool capsRouteReturnKeySupported = false;
        /// <summary>"Search" return key text for keyboard is supported</summary>
        private bool capsSearchReturnKeySupported = false;
        /// <summary>"Send" return key text for keyboard is supported</summary>
        private bool capsSendReturnKeySupported = false;
        /// <summary>"Done" return key text for keyboard is supported</summary>
        private bool capsDoneReturnKeySupported = false;
        /// <summary>Client device can change the return key given a button</summary>
        private bool capsCanChangeReturnKey = false;

        /// <summary>Parent CMP for this sub-object</summary>
        private readonly CmpApi sdkParent = null;

        /// <summary>Session data for parent CMP</summary>
        private readonly SessionManager sessionMgr = null;

        /// <summary>
        /// Triggered when the server side keyboard state changes.
        /// </summary>
        public event EventHandler<KeyboardStateChangedArgs> KeyboardStateChanged = null;

        #region Button Redirection Capabilities

        /// <summary>This enumeration identifies supported redirection capabilities.</summary>
        private enum ButtonRedirectCaps
        {
            /// <summary>Client device can redirect button press events</summary>
            CAP_BUTTON_ENABLE = 0,

            /// <summary>Client device can redirect back-button press events</summary>
            CAP_BUTTON_BACK = 1,

            /// <summary>Client device can redirect search-button press events</summary>
            CAP_BUTTON_SEARCH = 2,

            /// <summary>Client device can redirect home-button press events</summary>
            CAP_BUTTON_HOME = 3,

            /// <summary>Client device can redirect menu-button press events</summary>
            CAP_BUTTON_MENU = 4,

            /// <summary>A mask for all capabilities</summary>
            CAP_BUTTON_MASK = 5
        }

        #endregion

        /// <summary>
        /// If true then client capabilities related to hardware button redirection has
        /// been loaded.
        /// </summary>
        private bool capsButtonRedirectionAvailable = false;

        /// <summary>Back button redirection to the server is available</summary>
        private bool capsCanRedirectBack = false;

        /// <summary>Home button redirection to the server is available</summary>
        private bool capsCanRedirectHome = false;

        /// <summary>Menu button redirection to the server is available</summary>
        private bool capsCanRedirectMenu = false;

        /// <summary>Search button redirection to the server is available</summary>
        private bool capsCanRedirectSearch = false;

        /// <summary>Triggered when a button is pressed and the button is targetted at the server</summary>
        public event EventHandler<ButtonPressedArgs> ButtonPressed = null;

        /// <summary>Triggered when the client device changes the target of a redirectable button</summary>
        public event EventHandler<ButtonRedirectionArgs> ButtonRedirectionChanged = null;

        /// <summary>Internal lock object</summary>
        private object stateLock = new object();

        #region Touch input mode capabilities

        /// <summary>Defines the various scrolling modes effecting a single touch gesture</summary>
        private enum ScrollModeCaps
        {
            /// <summary>capability flag for presence of valid client data</summary>
            CAP_SCROLLMODES_ENABLE = 0,

            /// <summary>capability flag for support of mouse-wheel behaviour by a single touch gesture</summary>
            CAP_SCROLLMODES_MOUSEWHEEL_FLAG,

            /// <summary>capability flag for support of drag behaviour by a single touch gesture</summary>
            CAP_SCROLLMODES_DRAG_FLAG,

            /// <summary>capability flag for support of pan behaviour by a single touch gesture</summary>
            CAP_SCROLLMODES_PAN_FLAG,

            /// <summary>capability flag holding the current state of touch mode</summary>
            CAP_SCROLLMODES_DEFAULT_MODE,
        }

        #endregion

        /// <summary>Support for panning by a single touch gesture</summary>
        private bool capPanModeSupported = false;

        /// <summary>Support for mouse wheel scrolling by a single touch gesture</summary>
        private bool capMouseWheelSupported = false;

        /// <summary>Support for touch input as though it were the raw data from an imouse</summary>
        private bool capDragModeSupported = false;

        /// <summary>
        /// Core setup work for Input class, to be called from CmpApi's constructor
        /// </summary>
        /// <param name="parent">Parent CmpApi object</param>
        internal Input(CmpApi parent)
        {
            // The parent must exist before anything is subscribed, because SessionManager is read
            // from it on the next lines.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            sdkParent = parent;
            sessionMgr = sdkParent.SessionManager;

            // Capability loading and reset are driven only by these session events. They are
            // hooked up in the constructor so that no load is missed. The COM callbacks are
            // attached later, in Initialise, on the CMP thread.
            sessionMgr.LoadCapabilities += OnLoadCapabilities;
            // Disconnect resets all cached capabilities, so stale client abilities do not outlive
            // the session.
            sessionMgr.SessionDisconnectedInternal += OnSessionDisconnectedInternal;
        }

        /// <summary>
        /// Subscribes to the relevant CMP callbacks. Must be called while
        /// in the CMP thread.
        /// </summary>
        internal void Initialise()
        {
            // subscribe to events
            sessionMgr.RawCom.KeyboardStateChanged += CmpCom_KeyboardStateChanged;
            // These handlers run on the CMP thread. Each one forwards to subscribers through
            // BeginExternalDispatch, so user handlers never run on that thread.
            sessionMgr.RawCom.ButtonTargetChanged += CmpCom_ButtonTargetChanged;
            sessionMgr.RawCom.ButtonPressed += CmpCom_ButtonPressed;
            sessionMgr.RawCom.ScrollModeChanged += CmpCom_ScrollModeChanged;
        }

        /// <summary>
        /// Returns true if the client device has the capability to
        /// launch the keyboard on behalf of the server session
        /// </summary>
        public bool CanControlOnscreenKeyboard
        {
            get
            {
                lock (stateLock)
                {
                    // This is the cached CAP_INPUT_HIDE value, and it is false until capabilities
                    // load.
                    return capsOnscreenKeyboardControlSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client has a mouse device
        /// </summary>
        public bool MouseSupported
        {
            get
            {
                lock (stateLock)
                {
                    // This is false until capabilities load and again after a disconnect.
                    return capsMouseSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client supports onscreen keyboards
        /// </summary>
        public bool OnScreenKeyboardSupported
        {
            get
            {
                lock (stateLock)
                {
                    // This is the cached CAP_INPUT_KYBD value.
                    return capsOnscreenKeyboardSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client has a hardware keyboard device
        /// </summary>
        public bool PhysicalKeyboardSupported
        {
            get
            {
                lock (stateLock)
                {
                    // This is the cached CAP_INPUT_PHYSICAL_KYBD value.
                    return capsPhysicalKeyboardSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client has a mouse emulation hardware
        /// TrackballSupported == Does the client support mouse functionality
        /// MouseSupported     == Does the client have a hardware mouse device
        /// </summary>
        public bool TrackballSupported
        {
            get
            {
                lock (stateLock)
                {
                    // This is the cached CAP_INPUT_TRACKBALL value.
                    return capsTrackballSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client supports the specified keyboard autocapitalization mode
        /// </summary>
        /// <param name="mode">Mode to query</param>
        /// <returns>True if the mode is supported</returns>
        public bool IsKeyboardAutoCapitalizeModeSupported(KeyboardAutoCapitalization mode)
        {
            // All capability reads take stateLock, so they never run in the middle of a load or
            // reset.
            lock (stateLock)
            {
                switch (mode)
                {
                    case KeyboardAutoCapitalization.AutoCapitalizeLetters:
                        return (capsAutoCapitalizationSupported && capsAutoCapitalizationLettersSupported);

                    case KeyboardAutoCapitalization.AutoCapitalizeSentences:
                        return (capsAutoCapitalizationSupported && capsAutoCapitalizationSentencesSupported);

                    case KeyboardAutoCapitalization.AutoCapitalizeWords:
                        return (capsAutoCapitalizationSupported && capsAutoCapitalizationWordsSupported);

                    // Any mode other than the three listed always counts as supported, because it
                    // needs no client capability. This holds even before capabilities are loaded.
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Returns true if the client supports keyboard autocorrection mode
        /// </summary>
        public bool IsKeyboardAutoCorrectSupported
        {
            get
            {
                lock (stateLock)
                {
                    // This is false until capabilities load, and then stays false when
                    // CAP_INPUT_ENABLE is absent.
                    return capsAutoCorrectionSupported;
                }
            }
        }

        /// <summary>
        /// Returns true if the client supports the specified return key
        /// </summary>
        /// <param name="returnKey">Return key type to query</param>
        /// <returns>True if the return key type is supported</returns>
        public bool IsKeyboardReturnTextSupported(KeyboardReturnKey returnKey)
        {
            // Return-key kinds not listed in the switch count as unsupported.
            switch (returnKey)
            {
                case KeyboardReturnKey.Default:
                    return capsDefaultReturnKeySupported;

                case KeyboardReturnKey.Done:
                    return capsDoneReturnKeySupported;

                case KeyboardReturnKey.Go:
                    return capsGoReturnKeySupported;

                case KeyboardReturnKey.Google:
                    return capsGoogleReturnKeySupported;

                case KeyboardReturnKey.Join:
                    return capsJoinReturnKeySupported;

                case KeyboardReturnKey.Next:
                    return capsNextReturnKeySupported;

                case KeyboardReturnKey.Route:
                    return capsRouteReturnKeySupported;

                case KeyboardReturnKey.Search:
                    return capsSearchReturnKeySupported;

                case KeyboardReturnKey.Send:
                    return capsSendReturnKeySupported;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true if the client device supports the specified keyboard type
        /// </summary>
        /// <param name="type">Keyboard type to query</param> 
        /// <returns>True if the keyboard type is supported</returns>
        public bool IsKeyboardTypeSupported(KeyboardType type)
        {
            // Keyboard types not listed in the switch count as unsupported.
            lock (stateLock)
            {
                switch (type)
                {
                    case KeyboardType.DecimalPoint:
                        return capsNumbersAndDecimalPointKeypadSupported;

                    case KeyboardType.Email:
                        return capsEmailKeyboardSupported;

                    case KeyboardType.NumberPad:
                        return capsNumberKeypadSupported;

                    case KeyboardType.NumbersPunctuation:
                        return capsNumbersPunctuationKeyboardSupported;

                    case KeyboardType.PhoneName:
                        return capsPhoneNameKeyboardSupported;

                    case KeyboardType.PhonePad:
                        return capsPhoneKeypadSupported;

                    case KeyboardType.Standard:
                        return capsStandardKeyboardSupported;

                    case KeyboardType.Url:
                        return capsUrlKeyboardSupported;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns true if the client supports the information specified by the keyboard state
        /// </summary>
        /// <param name="state">Keyboard state to query</param>
        public bool IsKeyboardConfigSupported(KeyboardState state)
        {
            // Null is rejected at the start. Each of the four checks that follow reads the
            // capabilities that were cached at load time.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            return IsKeyboardTypeSupported(state.KeyboardType) &&
                   IsKeyboardAutoCapitalizeModeSupported(state.AutoCapitalizationMode) &&
                   IsKeyboardReturnTextSupported(state.ReturnKeyText) &&
                  (state.AutoCorrectEnabled == IsKeyboardAutoCorrectSupported ||
                   IsKeyboardAutoCorrectSupported);
        }

        /// <summary>
        /// Internal helper to combine validation and do the work of retrieving the state of the
        /// onscreen keyboard of the support client application.  Must be called on the CMP thread.
        /// </summary>
        /// <param name="error">Variable to hold the resulting error, if any, of this call</param>
        /// <returns>On success the current state of the client keyboard, otherwise null</returns>
        private KeyboardState DoGetKeyboardstate(out Exception error)
        {
            // Stays null unless the COM call succeeds.
            KeyboardState state = null;
            error = null;
            // When CMP is unavailable, the method reports an error and returns a null state
            // without touching COM.
            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    // The COM object is cast to IKeyboard on each call. A client without that
                    // interface gives an error instead of an InvalidCastException.
                    IKeyboard isupportsKeyboard = sessionMgr.SafeCom as IKeyboard;
                    if (isupportsKeyboard != null)
                    {
                        int rc;
                        CMP_KEYBOARD_STATE cmpState;
                        // The out struct is valid only when rc succeeds.
                        rc = isupportsKeyboard.GetKeyboardState(out cmpState);
                        if (CmpStatus.Succeeded(rc))
                        {
                            // A KeyboardState is built only when rc succeeds. On any failure the
                            // state stays null and the error is set.
                            state = new KeyboardState(
                                cmpState.KybdType,
                                cmpState.KybdFlags,
                                cmpState.KybdAutoCaps,
                                cmpState.KybdReturnKey);
                        }
                        else
                        {
                            // The return code is traced here and kept in the error, while the
                            // state stays null.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IKeyboard.GetKeyboardState", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IKeyboard"));
                    }
                }
                catch (COMException exception)
                {
                    // COM failures are wrapped in CmpException so that callers see one exception
                    // type. The original is kept as the inner exception.
                    error = new CmpException(exception.Message, exception);
                }
            }

            // The state is null exactly when the error is set.
            return state;
        }

        /// <summary>
        /// Async start function version of GetKeyboardState
        /// </summary>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface used to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginGetKeyboardState(Action<IAsyncResult> endCallback)
        {
            // The tag ties this IAsyncResult to EndGetKeyboardState. EndAsyncOperation is given
            // the same tag to check the pairing.
            CmpAsync ar = new CmpAsync(GetKeyboardAsyncType);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                KeyboardState state;
                // Runs on the CMP thread as DoGetKeyboardstate requires.
                state = DoGetKeyboardstate(out error);
                // The operation is marked complete before the callback is queued, so
                // EndGetKeyboardState called from the callback sees the finished result.
                ar.SetCompleted(error, state);
                if (endCallback != null)
                {
                    // The user callback runs on the external dispatcher, not on the CMP thread.
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Retrieve the status of the onscreen (soft) keyboard of the receiver client
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginGetKeyboardState</param>
        /// <returns>KeyboardState object on success, otherwise null</returns>
        public KeyboardState EndGetKeyboardState(IAsyncResult asyncResult)
        {
            // This throws if the tag does not match or the operation failed, before AsyncState is
            // read.
            CmpAsync.EndAsyncOperation(asyncResult, GetKeyboardAsyncType);
            // On failure AsyncState holds no KeyboardState, so this returns null after
            // EndAsyncOperation has dealt with the error.
            return asyncResult.AsyncState as KeyboardState;
        }

        /// <summary>
        /// Retrieve the status of the onscreen (soft) keyboard of the receiver client
        /// </summary>
        public KeyboardState GetKeyboardState()
        {
            // Returned as null only when no error is thrown, which does not normally happen.
            KeyboardState state = null;
            Exception error = null;

            // The work is run on the CMP thread. The error is carried back through the captured
            // variable and rethrown on the caller's thread.
            sdkParent.InternalDispatch(() =>
            {
                state = DoGetKeyboardstate(out error);
            });

            if (error != null)
            {
                throw error;
            }

            return state;
        }

        /// <summary>
        /// Helper for validating pre-conditions for calling HideKeyboard or BeginHideKeyboard
        /// </summary>
        /// <returns>The error status determined after validation of the operation</returns>
        private Exception CheckHideKeyboardPreconditions()
        {
            // The checks run in order and the first failure wins. Availability comes before
            // capability, so a disconnected session reports CMP unavailable rather than not
            // supported.
            Exception error = null;
            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else if (!CanControlOnscreenKeyboard)
            {
                // This is the same condition as in the show preconditions, and it relies on the
                // CAP_INPUT_HIDE capability.
                error = new NotSupportedException(Properties.Resources.KeyboardControlNotSupported);
            }

            return error;
        }

        /// <summary>
        /// Helper for validating pre-conditions for calling ShowKeyboard or BeginShowKeyboard
        /// </summary>
        /// <param name="keyboardState">The keyboard state to validate against the receiver session</param>
        /// <returns>The error status determined after validation of the operation</returns>
        private Exception CheckShowKeyboardPreconditions(KeyboardState keyboardState)
        {
            Exception error = null;
            // A null state is rejected before the session checks, so the asynchronous form also
            // reports it through SetCompleted instead of throwing.
            if (keyboardState == null)
            {
                error = new ArgumentNullException("keyboardState");
            }
            else if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else if (!CanControlOnscreenKeyboard)
            {
                // Showing needs the same CAP_INPUT_HIDE capability as hiding.
                error = new NotSupportedException(Properties.Resources.KeyboardControlNotSupported);
            }

            return error;
        }

        /// <summary>
        /// Internal helper to combine validation and when satisfied to
        /// hide the onscreen keyboard.  On failure the exception data
        /// will be provided whine the error parameter.
        /// </summary>
        /// <param name="error">The error data resulting from this call</param>
        private void DoHideKeyboard(out Exception error)
        {
            // No COM call is made unless every precondition passes.
            error = CheckHideKeyboardPreconditions();

            if (error == null)
            {
                try
                {
                    IKeyboard isupportsKeyboard = sessionMgr.SafeCom as IKeyboard;
                    if (isupportsKeyboard != null)
                    {
                        // The hide is sent only after every precondition has passed.
                        int rc = isupportsKeyboard.HideKeyboard();
                        if (!CmpStatus.Succeeded(rc))
                        {
                            // The return code is traced here and kept in the error.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IKeyboard.HideKeyboard", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IKeyboard"));
                    }
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Async function for the soft keyboard. Starts an attempt to hide a soft keyboard on the client
        /// </summary>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface used to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginHideKeyboard(Action<IAsyncResult> endCallback)
        {
            // The tag pairs this IAsyncResult with EndHideKeyboard.
            CmpAsync ar = new CmpAsync(HideKeyboardAsyncType);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                // Runs on the CMP thread. Precondition failures go to the error as well.
                DoHideKeyboard(out error);
                // Hide returns no data, so only the error is recorded.
                ar.SetCompleted(error);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Method called to indicate the HideKeyboard call has completed
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginHideKeyboard</param>
        public void EndHideKeyboard(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error.
            CmpAsync.EndAsyncOperation(asyncResult, HideKeyboardAsyncType);
        }

        /// <summary>
        /// Attempts to hide the soft keyboard on the client
        /// </summary>
        public void HideKeyboard()
        {
            Exception error = null;
            // The hide runs on the CMP thread. Errors are thrown back to the caller after
            // dispatch.
            sdkParent.InternalDispatch(() =>
            {
                DoHideKeyboard(out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Internal helper to combine validation and when satisfied to
        /// display the onscreen keyboard.  On failure the exception data
        /// will be provided whine the error parameter.
        /// </summary>
        /// <param name="keyboardState">The keyboard state to validate against the receiver session</param>
        /// <param name="error">The error data resulting from this call</param>
        private void DoShowKeyboard(KeyboardState keyboardState, out Exception error)
        {
            // keyboardState is known to be non-null past this check, which the ToCmpStruct call
            // relies on.
            error = CheckShowKeyboardPreconditions(keyboardState);
            if (error == null)
            {
                try
                {
                    IKeyboard isupportsKeyboard = sessionMgr.SafeCom as IKeyboard;
                    if (isupportsKeyboard != null)
                    {
                        // The struct is built from the validated, non-null state.
                        CMP_KEYBOARD_STATE state = keyboardState.ToCmpStruct();

                        // The struct is passed by reference as the COM signature requires. Its
                        // contents are not read back afterwards.
                        int rc = isupportsKeyboard.ShowKeyboard(ref state);
                        if (!CmpStatus.Succeeded(rc))
                        {
                            // The return code is traced here and kept in the error.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IKeyboard.ShowKeyboard", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IKeyboard"));
                    }
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Starts an asynchronous call to show the soft keyboard on the client 
        /// </summary>
        /// <param name="keyboardState">The state of the keyboard that should be displayed</param>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface used to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginShowKeyboard(KeyboardState keyboardState, Action<IAsyncResult> endCallback)
        {
            // The tag pairs this IAsyncResult with EndShowKeyboard.
            CmpAsync ar = new CmpAsync(ShowKeyboardAsyncType);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                // A null state is reported through the error here rather than thrown.
                DoShowKeyboard(keyboardState, out error);
                // Show returns no data, so only the error is recorded.
                ar.SetCompleted(error);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });
            return ar;
        }

        /// <summary>
        /// Method to indicate that a asynchronous keyboard operation has completed
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginShowKeyboard</param>
        public void EndShowKeyboard(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error.
            CmpAsync.EndAsyncOperation(asyncResult, ShowKeyboardAsyncType);
        }

        /// <summary>
        /// Attempt to show the keyboard on the client and block until the
        /// operation has either completed or failed. 
        /// </summary>
        /// <param name="keyboardState">The state of the keyboard that should be displayed</param>
        public void ShowKeyboard(KeyboardState keyboardState)
        {
            Exception error = null;
            // The show runs on the CMP thread, and its precondition errors are also rethrown here.
            sdkParent.InternalDispatch(() =>
            {
                DoShowKeyboard(keyboardState, out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Core function for resetting the state of the internal capabilities of the Input class.  Must be called from within the CMP thread.
        /// <para />
        /// Errors encountered during the call are traced and the affected capabilities are left unsupported
        /// </summary>
        private void LoadInputCaps()
        {
            // Temporary variables to contain data fetched from CMP
            bool allInputCapsAvailable = false;
            bool onscreenKeyboardSupported = false;
            bool physicalKeyboardSupported = false;
            bool trackballSupported = false;
            bool mouseSupported = false;
            bool standardKeyboardSupported = false;
            bool numberKeypadSupported = false;
            bool phoneKeypadSupported = false;
            bool urlKeyboardSupported = false;
            bool emailKeyboardSupported = false;
            bool phoneNameKeyboardSupported = false;
            bool numbersPunctuationKeyboardSupported = false;
            bool numbersAndDecimalPointKeypadSupported = false;
            bool onscreenKeyboardControlSupported = false;
            bool autoCorrectionSupported = false;
            bool autoCapitalizationSupported = false;
            bool autoCapitalizationWordsSupported = false;
            bool autoCapitalizationSentencesSupported = false;
            bool autoCapitalizationLettersSupported = false;
            bool defaultReturnKeySupported = false;
            bool goReturnKeySupported = false;
            bool googleReturnKeySupported = false;
            bool joinReturnKeySupported = false;
            bool nextReturnKeySupported = false;
            bool routeReturnKeySupported = false;
            bool searchReturnKeySupported = false;
            bool sendReturnKeySupported = false;
            bool doneReturnKeySupported = false;
            bool canChangeReturnKey = false;

            int rc;
            bool value;
            // Without ICapabilities, every input capability is published as false, and the failure
            // is traced once.
            ICapabilities icaps = sessionMgr.SafeCom as ICapabilities;
            if (icaps != null)
            {
                // CAP_INPUT_ENABLE gates every other input query. If it fails or is false, all
                // input capabilities stay false, and only this one failure is traced.
                rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_ENABLE, out value);
                // A failed query counts as false. The out value is not trusted when rc reports
                // failure.
                allInputCapsAvailable = CmpStatus.Succeeded(rc) ? value : false;
                if (allInputCapsAvailable)
                {
                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_KYBD, out value);
                    onscreenKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_PHYSICAL_KYBD, out value);
                    physicalKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_PHYSICAL_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_TRACKBALL, out value);
                    trackballSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_TRACKBALL", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_MOUSE, out value);
                    mouseSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_MOUSE", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_STD_KYBD, out value);
                    standardKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_STD_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_NUMPAD_KYBD, out value);
                    numberKeypadSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_NUMPAD_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_PHONEPAD_KYBD, out value);
                    phoneKeypadSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_PHONEPAD_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_URL_KYBD, out value);
                    urlKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_URL_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_EMAIL_KYBD, out value);
                    emailKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_EMAIL_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_PHONE_NAME_KYBD, out value);
                    phoneNameKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_PHONE_NAME_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_NUMBERS_PUNC_KYBD, out value);
                    numbersPunctuationKeyboardSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_NUMBERS_PUNC_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_DECIMAL_POINT_KYBD, out value);
                    numbersAndDecimalPointKeypadSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_DECIMAL_POINT_KYBD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_HIDE, out value);
                    onscreenKeyboardControlSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_HIDE", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_AUTO_CORRECT, out value);
                    autoCorrectionSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_AUTO_CORRECT", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_AUTO_CAPITALIZATION, out value);
                    autoCapitalizationSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_AUTO_CAPITALIZATION", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_AUTO_CAPITAL_WORD, out value);
                    autoCapitalizationWordsSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_AUTO_CAPITAL_WORD", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_AUTO_CAPITAL_SENTENCE, out value);
                    autoCapitalizationSentencesSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_AUTO_CAPITAL_SENTENCE", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_AUTO_CAPITAL_LETTERS, out value);
                    autoCapitalizationLettersSupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_AUTO_CAPITAL_LETTERS", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_DEFAULT, out value);
                    defaultReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_DEFAULT", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_GO, out value);
                    goReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_GO", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_GOOGLE, out value);
                    googleReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_GOOGLE", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_JOIN, out value);
                    joinReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_JOIN", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_NEXT, out value);
                    nextReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_NEXT", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_ROUTE, out value);
                    routeReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_ROUTE", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_SEARCH, out value);
                    searchReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_SEARCH", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_SEND, out value);
                    sendReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_SEND", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY_DONE, out value);
                    doneReturnKeySupported = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY_DONE", rc);
                    }

                    // CAP_INPUT_RETURN_KEY is the marker at the end of the enum. It is still
                    // queried and cached as canChangeReturnKey.
                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_INPUT, (int)InputCaps.CAP_INPUT_RETURN_KEY, out value);
                    canChangeReturnKey = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_RETURN_KEY", rc);
                    }
                }
                else
                {
                    // This also runs when CAP_INPUT_ENABLE was read successfully but is false. In
                    // that case rc holds a success code.
                    Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_INPUT_ENABLE", rc);
                }
            }
            else
            {
                // Every input capability stays false in this case.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // All results are gathered into locals first and then published under the lock in one
            // step. Readers never see a half-loaded set of capabilities, and the COM calls stay
            // outside the lock.
            lock (stateLock)
            {
                this.capsAllInputCapsAvailable = allInputCapsAvailable;
                this.capsOnscreenKeyboardSupported = onscreenKeyboardSupported;
                this.capsPhysicalKeyboardSupported = physicalKeyboardSupported;
                this.capsTrackballSupported = trackballSupported;
                this.capsMouseSupported = mouseSupported;
                this.capsStandardKeyboardSupported = standardKeyboardSupported;
                this.capsNumberKeypadSupported = numberKeypadSupported;
                this.capsPhoneKeypadSupported = phoneKeypadSupported;
                this.capsUrlKeyboardSupported = urlKeyboardSupported;
                this.capsEmailKeyboardSupported = emailKeyboardSupported;
                this.capsPhoneNameKeyboardSupported = phoneNameKeyboardSupported;
                this.capsNumbersPunctuationKeyboardSupported = numbersPunctuationKeyboardSupported;
                this.capsNumbersAndDecimalPointKeypadSupported = numbersAndDecimalPointKeypadSupported;
                this.capsOnscreenKeyboardControlSupported = onscreenKeyboardControlSupported;
                this.capsAutoCorrectionSupported = autoCorrectionSupported;
                this.capsAutoCapitalizationSupported = autoCapitalizationSupported;
                this.capsAutoCapitalizationWordsSupported = autoCapitalizationWordsSupported;
                this.capsAutoCapitalizationSentencesSupported = autoCapitalizationSentencesSupported;
                this.capsAutoCapitalizationLettersSupported = autoCapitalizationLettersSupported;
                this.capsDefaultReturnKeySupported = defaultReturnKeySupported;
                this.capsGoReturnKeySupported = goReturnKeySupported;
                this.capsGoogleReturnKeySupported = googleReturnKeySupported;
                this.capsJoinReturnKeySupported = joinReturnKeySupported;
                this.capsNextReturnKeySupported = nextReturnKeySupported;
                this.capsRouteReturnKeySupported = routeReturnKeySupported;
                this.capsSearchReturnKeySupported = searchReturnKeySupported;
                this.capsSendReturnKeySupported = sendReturnKeySupported;
                this.capsDoneReturnKeySupported = doneReturnKeySupported;
                this.capsCanChangeReturnKey = canChangeReturnKey;
            }
        }

        /// <summary>
        /// Internal function to reset the input capabilities
        /// </summary>
        private void ResetInputCaps()
        {
            // This restores the same all-false state the fields have at construction.
            lock (stateLock)
            {
                this.capsAllInputCapsAvailable = false;
                this.capsOnscreenKeyboardSupported = false;
                this.capsPhysicalKeyboardSupported = false;
                this.capsTrackballSupported = false;
                this.capsMouseSupported = false;
                this.capsStandardKeyboardSupported = false;
                this.capsNumberKeypadSupported = false;
                this.capsPhoneKeypadSupported = false;
                this.capsUrlKeyboardSupported = false;
                this.capsEmailKeyboardSupported = false;
                this.capsPhoneNameKeyboardSupported = false;
                this.capsNumbersPunctuationKeyboardSupported = false;
                this.capsNumbersAndDecimalPointKeypadSupported = false;
                this.capsOnscreenKeyboardControlSupported = false;
                this.capsAutoCorrectionSupported = false;
                this.capsAutoCapitalizationSupported = false;
                this.capsAutoCapitalizationWordsSupported = false;
                this.capsAutoCapitalizationSentencesSupported = false;
                this.capsAutoCapitalizationLettersSupported = false;
                this.capsDefaultReturnKeySupported = false;
                this.capsGoReturnKeySupported = false;
                this.capsGoogleReturnKeySupported = false;
                this.capsJoinReturnKeySupported = false;
                this.capsNextReturnKeySupported = false;
                this.capsRouteReturnKeySupported = false;
                this.capsSearchReturnKeySupported = false;
                this.capsSendReturnKeySupported = false;
                this.capsDoneReturnKeySupported = false;
                this.capsCanChangeReturnKey = false;
            }
        }

        /// <summary>
        /// Entry point for all capability loading operations related to input
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="e">Event arguments</param>
        private void OnLoadCapabilities(object sender, EventArgs e)
        {
            // load capabilities
            LoadInputCaps();
            // Touch modes are loaded after input capabilities. The two groups are independent, so
            // the order does not matter for correctness.
            LoadInputModeCaps();
            LoadButtonRedirectionCaps();
        }

        /// <summary>
        /// Internal only handler for cleanup after a session disconnect.
        /// Main purpose is to reset and flush internal state caches.
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="e">Empty event arguments</param>
        private void OnSessionDisconnectedInternal(object sender, EventArgs e)
        {
            // After a disconnect every capability reads false again. All Is...Supported queries,
            // and the checks that rely on them, fail until capabilities are reloaded.
            ResetInputCaps();
            ResetInputModeCaps();
            ResetButtonRedirectionCaps();
        }

        /// <summary>
        /// Event handler for CMP's KeyboardStateChanged event
        /// </summary>
        /// <param name="rc">The CMP return code value of the notification callback</param>
        /// <param name="kybdType">Indicates the new keyboard type by parameter</param>
        /// <param name="kybdFlags">Indicates the new keyboard flags by bitwise parameter</param>
        /// <param name="kybdAutoCaps">Indicates the new auto capitalization mode</param>
        /// <param name="kybdReturnKey">Indicates the new return key display text</param>
        private void CmpCom_KeyboardStateChanged(int rc, CMP_KEYBOARD_TYPE kybdType, short kybdFlags, CMP_KEYBOARD_AUTOCAPS kybdAutoCaps, CMP_KEYBOARD_RETURNKEY kybdReturnKey)
        {
            // Failed notifications are dropped, and no event is raised for them.
            if (CmpStatus.Succeeded(rc))
            {
                // A new KeyboardState is built from the callback arguments for each notification.
                sdkParent.BeginExternalDispatch(() =>
                    EventExtensions.Raise(KeyboardStateChanged,
                                          this,
                                          new KeyboardStateChangedArgs(
                                              new KeyboardState(kybdType, kybdFlags, kybdAutoCaps, kybdReturnKey))));
            }
        }

        /// <summary>
        /// Returns true if the client can redirect the specified button.
        /// </summary>
        /// <param name="buttonId">The button id to check</param>
        /// <returns>True if redirection of the button is supported</returns>
        public bool IsButtonRedirectionSupported(ButtonId buttonId)
        {
            // A button id not listed in the switch falls through and stays false.
            bool ret = false;
            lock (stateLock)
            {
                switch (buttonId)
                {
                    case ButtonId.Back:
                        ret = capsCanRedirectBack;
                        break;

                    case ButtonId.Home:
                        ret = capsCanRedirectHome;
                        break;

                    case ButtonId.Menu:
                        ret = capsCanRedirectMenu;
                        break;

                    case ButtonId.Search:
                        ret = capsCanRedirectSearch;
                        break;
                }
            }
            // This is false for any button the switch does not list.
            return ret;
        }

        /// <summary>
        /// Start an asynchronous call to get the current button target of the specified button id
        /// </summary>
        /// <param name="button">Button to fetch the current redirection target of</param>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface used to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginGetButtonTarget(ButtonId button, Action<IAsyncResult> endCallback)
        {
            // The tag pairs this IAsyncResult with EndGetButtonTarget.
            CmpAsync ar = new CmpAsync(GetButtonRedirectAsyncTag);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                ButtonTarget state;
                // Any error is carried to EndGetButtonTarget through SetCompleted.
                state = DoGetButtonTarget(button, out error);
                // AsyncState holds a ButtonTarget on every path, including failures, where it is
                // Unsupported.
                ar.SetCompleted(error, state);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Method to indicate the status of the target of a specified button
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginGetButtonTarget</param>
        /// <returns>The current target of the button being observed</returns>
        public ButtonTarget EndGetButtonTarget(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error, before the target is read.
            CmpAsync.EndAsyncOperation(asyncResult, GetButtonRedirectAsyncTag);
            // The type test guards the unboxing. If AsyncState is not a ButtonTarget, the result
            // is Unsupported.
            if (asyncResult.AsyncState is ButtonTarget)
            {
                return (ButtonTarget)asyncResult.AsyncState;
            }
            else
            {
                // This also covers a null AsyncState.
                return ButtonTarget.Unsupported;
            }
        }

        /// <summary>
        /// Gets the current button target of the specified button id
        /// </summary>
        /// <param name="button">Button to fetch the current redirection target of</param>
        /// <returns>The current redirection target</returns>
        public ButtonTarget GetButtonTarget(ButtonId button)
        {
            // The work is run on the CMP thread through InternalDispatch, and any error is
            // rethrown on the caller's thread.
            Exception error = null;
            ButtonTarget target = ButtonTarget.Unsupported;
            sdkParent.InternalDispatch(() =>
            {
                target = DoGetButtonTarget(button, out error);
            });
            if (error != null)
            {
                throw error;
            }

            // The target is Unsupported only on the quiet unknown-button path.
            return target;
        }

        /// <summary>
        /// Start an asynchronous call to change the target of a redirectable button
        /// </summary>
        /// <param name="button">Button id to redirect</param>
        /// <param name="target">New target for redirection</param>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface used to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginSetButtonTarget(ButtonId button, ButtonTarget target, Action<IAsyncResult> endCallback)
        {
            // The tag pairs this IAsyncResult with EndSetButtonTarget.
            CmpAsync ar = new CmpAsync(ChangeButtonRedirectionAsyncTag);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                // Runs on the CMP thread, and any success also raises the faked change event.
                DoSetButtonTarget(button, target, out error);
                // Set returns no data, so only the error is recorded.
                ar.SetCompleted(error);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });
            return ar;
        }

        /// <summary>
        /// Method to indicate the asynchronous operation to change a buttons target has completed
        /// </summary>
        /// <param name="asyncResult">The user object returned by the BeginSetButtonTarget method</param>
        public void EndSetButtonTarget(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error.
            CmpAsync.EndAsyncOperation(asyncResult, ChangeButtonRedirectionAsyncTag);
        }

        /// <summary>
        /// Change the target of a redirectable button
        /// </summary>
        /// <param name="button">Button id to redirect</param>
        /// <param name="target">New target for redirection</param>
        public void SetButtonTarget(ButtonId button, ButtonTarget target)
        {
            Exception error = null;
            // The set runs on the CMP thread, as GetButtonTarget above does.
            sdkParent.InternalDispatch(() =>
            {
                DoSetButtonTarget(button, target, out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Helper function for calling the CMP layer to retrieve the current redirection state of a button
        /// </summary>
        /// <param name="button">Button to fetch the current redirection target of</param>
        /// <param name="error">Variable to receive the result of the call</param>
        /// <returns>The button target's current state</returns>
        private ButtonTarget DoGetButtonTarget(ButtonId button, out Exception error)
        {
            // Set to non-null only on the failure paths below.
            error = null;
            ButtonTarget target;

            // Every failure path sets both error and target, so target is always assigned before
            // the return.
            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                target = ButtonTarget.Unsupported;
            }
            else
            {
                try
                {
                    IButton isupportsButton = sessionMgr.SafeCom as IButton;
                    if (isupportsButton != null)
                    {
                        // An unknown id throws here, and the catch below turns it into
                        // Unsupported.
                        CMP_BUTTON_ID cmpButtonId = LocalToCmpButtonId(button);

                        CMP_BUTTON_TARGET cmpButtonTarget;
                        // The out target is read only when rc succeeds.
                        int rc = isupportsButton.GetButtonTarget(cmpButtonId, out cmpButtonTarget);
                        if (CmpStatus.Succeeded(rc))
                        {
                            // A target value that cannot be mapped becomes Unsupported rather than
                            // failing.
                            target = CmpToLocalButtonTarget(cmpButtonTarget);
                        }
                        else
                        {
                            // The failure is traced, and Unsupported is returned together with the
                            // error.
                            error = new CmpCallFailedException(rc);
                            target = ButtonTarget.Unsupported;
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IButton.GetButtonTarget", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IButton"));
                        target = ButtonTarget.Unsupported;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Don't throw, just return unsupported
                    target = ButtonTarget.Unsupported;
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                    target = ButtonTarget.Unsupported;
                }
            }

            // The target is Unsupported whenever the error is set.
            return target;
        }

        /// <summary>
        /// Helper function for calling the CMP layer to change the redirection target of a button
        /// </summary>
        /// <param name="button">Button to advise the client of the target change</param>
        /// <param name="target">The new target to set for the button</param>
        /// <param name="error">Variable to receive the result of the call</param>
        private void DoSetButtonTarget(ButtonId button, ButtonTarget target, out Exception error)
        {
            // Null means success, including the no-op request for Unsupported.
            error = null;
            if (!sessionMgr.IsCmpAvailable)
            {
                // The early return skips the target check, so an unavailable session is reported
                // even for a request for Unsupported.
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                return;
            }

            // A request for ButtonTarget.Unsupported sends nothing to the client and completes
            // with no error. It is treated as a no-op, not as a failure.
            if (target != ButtonTarget.Unsupported)
            {
                try
                {
                    IButton isupportsButton = sessionMgr.SafeCom as IButton;
                    if (isupportsButton != null)
                    {
                        // An unknown id throws here and is swallowed below.
                        CMP_BUTTON_ID cmpButtonId = LocalToCmpButtonId(button);
                        // An unknown target throws here and is swallowed below.
                        CMP_BUTTON_TARGET cmpButtonTarget = LocalToCmpButtonTarget(target);

                        // A call is made only for a known id and a known target.
                        int rc = isupportsButton.SetButtonTarget(cmpButtonId, cmpButtonTarget);
                        if (CmpStatus.Succeeded(rc))
                        {
                            // we should get a callback, but we'll fake the callback incase the client does not
                            CmpCom_ButtonTargetChanged(rc, cmpButtonId, cmpButtonTarget);
                        }
                        else
                        {
                            // A failed set raises no change event.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IButton.SetButtonTarget", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IButton"));
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Event handler to catch button presses which are configured to redirect to
        /// the application instead of the client device's default behaviour.
        /// </summary>
        /// <param name="Button">The button which has been pressed</param>
        void CmpCom_ButtonPressed(CMP_BUTTON_ID Button)
        {
            // The current target is looked up for every press, and the event is raised only when
            // the button is aimed at the server. Presses of buttons that stay with the client are
            // dropped here.
            try
            {
                // This throws ArgumentOutOfRangeException for an unknown button, which is caught
                // below.
                ButtonId buttonId = CmpToLocalButtonId(Button);
                Exception error;
                ButtonTarget target = DoGetButtonTarget(buttonId, out error);
                if (error != null)
                {
                    throw error;
                }

                if (target == ButtonTarget.Server)
                {
                    // Subscribers are invoked on the external dispatcher, with the converted
                    // button id.
                    sdkParent.BeginExternalDispatch(() =>
                        EventExtensions.Raise(ButtonPressed,
                                              this,
                                              new ButtonPressedArgs()
                                              {
                                                  Button = buttonId
                                              }));
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Event handler for CMP's ButtonTargetChanged event
        /// </summary>
        /// <param name="rc">The CMP return code value of the notification callback</param>
        /// <param name="button">Button which has changed target</param>
        /// <param name="buttonTarget">New target</param>
        void CmpCom_ButtonTargetChanged(int rc, CMP_BUTTON_ID button, CMP_BUTTON_TARGET buttonTarget)
        {
            // Failed notifications raise no ButtonRedirectionChanged event.
            if (CmpStatus.Succeeded(rc))
            {
                try
                {
                    // This throws for an unknown button. The target conversion on the next line
                    // never throws.
                    ButtonId buttonId = CmpToLocalButtonId(button);
                    ButtonTarget target = CmpToLocalButtonTarget(buttonTarget);
                    // Subscribers are invoked on the external dispatcher.
                    sdkParent.BeginExternalDispatch(() =>
                        EventExtensions.Raise(ButtonRedirectionChanged,
                                              this,
                                              new ButtonRedirectionArgs()
                                              {
                                                  ButtonId = buttonId,
                                                  NewButtonTarget = target
                                              }));
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// Fetches from the client the capabilities related to hardware button redirection
        /// </summary>
        private void LoadButtonRedirectionCaps()
        {
            // The locals default to false, so a failure leaves that button unsupported.
            bool avail = false;
            bool canRedirectBack = false;
            bool canRedirectSearch = false;
            bool canRedirectHome = false;
            bool canRedirectMenu = false;

            // The cast is done again on every load. Without ICapabilities, all button capabilities
            // stay false and an internal error is traced.
            ICapabilities icaps = sessionMgr.SafeCom as ICapabilities;
            if (icaps != null)
            {
                int rc;
                bool value;

                // CAP_BUTTON_ENABLE gates the four per-button queries. When it is absent or false,
                // every button reports no redirection support.
                rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_BUTTON_SET_TARGET, (int)ButtonRedirectCaps.CAP_BUTTON_ENABLE, out value);
                avail = CmpStatus.Succeeded(rc) ? value : false;
                if (avail)
                {
                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_BUTTON_SET_TARGET, (int)ButtonRedirectCaps.CAP_BUTTON_BACK, out value);
                    canRedirectBack = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_BUTTON_BACK", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_BUTTON_SET_TARGET, (int)ButtonRedirectCaps.CAP_BUTTON_HOME, out value);
                    canRedirectHome = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_BUTTON_HOME", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_BUTTON_SET_TARGET, (int)ButtonRedirectCaps.CAP_BUTTON_MENU, out value);
                    canRedirectMenu = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_BUTTON_MENU", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_BUTTON_SET_TARGET, (int)ButtonRedirectCaps.CAP_BUTTON_SEARCH, out value);
                    canRedirectSearch = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_BUTTON_SEARCH", rc);
                    }
                }
                else
                {
                    // This also runs when CAP_BUTTON_ENABLE is simply false, so rc may be a
                    // success code.
                    Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_BUTTON_ENABLE", rc);
                }
            }
            else
            {
                // Every button redirection capability stays false in this case.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // Published together under the lock, so IsButtonRedirectionSupported sees either the
            // old set of values or the new one, never a mix.
            lock (stateLock)
            {
                this.capsButtonRedirectionAvailable = avail;
                this.capsCanRedirectBack = canRedirectBack;
                this.capsCanRedirectHome = canRedirectHome;
                this.capsCanRedirectMenu = canRedirectMenu;
                this.capsCanRedirectSearch = canRedirectSearch;
            }
        }

        /// <summary>
        /// Resets the status of internal button-redirection related capabilities
        /// </summary>
        private void ResetButtonRedirectionCaps()
        {
            // This leaves every button reporting no redirection support until
            // LoadButtonRedirectionCaps runs again.
            lock (stateLock)
            {
                this.capsButtonRedirectionAvailable = false;
                this.capsCanRedirectBack = false;
                this.capsCanRedirectHome = false;
                this.capsCanRedirectMenu = false;
                this.capsCanRedirectSearch = false;
            }
        }

        /// <summary>
        /// Converts a CMP button id to a CMP.NET button id
        /// </summary>
        private ButtonId CmpToLocalButtonId(CMP_BUTTON_ID buttonId)
        {
            // This is a numeric cast between the CMPCOM enum and the CMP.NET enum, so the two must
            // share values. An id with no match is traced and then thrown as
            // ArgumentOutOfRangeException. Every caller in this class catches that.
            if (Enum.IsDefined(typeof(ButtonId), (int)buttonId))
            {
                // The numbers match, so the cast preserves meaning.
                return (ButtonId)buttonId;
            }

            // The id is traced before the throw, so the cause is logged even when callers swallow
            // the exception.
            Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMP.NET equivalent.", buttonId);
            throw new ArgumentOutOfRangeException("buttonId");
        }

        /// <summary>
        /// Converts a CMP button target to a CMP.NET button target
        /// </summary>
        private ButtonTarget CmpToLocalButtonTarget(CMP_BUTTON_TARGET buttonTarget)
        {
            // Unlike the id conversion, an unknown target does not throw. It degrades to
            // Unsupported, so GetButtonTarget and the change notification still return a value.
            if (Enum.IsDefined(typeof(ButtonTarget), (int)buttonTarget))
            {
                // The numbers match, so the cast preserves meaning.
                return (ButtonTarget)buttonTarget;
            }

            // The value is traced before falling back to Unsupported.
            Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMP.NET equivalent.", buttonTarget);
            return ButtonTarget.Unsupported;
        }

        /// <summary>
        /// Converts a CMP.NET button id to a CMP button id
        /// </summary>
        /// <param name="id">CMP.NET button id</param>
        /// <returns>The buttonId</returns>
        private CMP_BUTTON_ID LocalToCmpButtonId(ButtonId id)
        {
            // Checked against the CMPCOM enum so that an undefined ButtonId never reaches COM. The
            // throw is caught by DoGetButtonTarget and DoSetButtonTarget.
            if (Enum.IsDefined(typeof(CMP_BUTTON_ID), (int)id))
            {
                // The numbers match, so the cast preserves meaning.
                return (CMP_BUTTON_ID)id;
            }
            else
            {
                // The value is traced before the throw, which callers catch and may discard.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", id);
                throw new ArgumentOutOfRangeException("id");
            }
        }

        /// <summary>
        /// Converts a CMP.NET button target to a CMP button target
        /// </summary>
        /// <param name="target">CMP.NET button target</param>
        /// <returns>The Button Target</returns>
        private CMP_BUTTON_TARGET LocalToCmpButtonTarget(ButtonTarget target)
        {
            // Same rule as the id conversion. An undefined target throws, and DoSetButtonTarget
            // swallows the exception.
            if (Enum.IsDefined(typeof(CMP_BUTTON_TARGET), (int)target))
            {
                // The numbers match, so the cast preserves meaning.
                return (CMP_BUTTON_TARGET)target;
            }
            else
            {
                // The value is traced before the throw.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", target);
                throw new ArgumentOutOfRangeException("target");
            }
        }

        /// <summary>
        /// Invoked when details of the client's ability to receive a mouse-wheel
        /// or drag events changes
        /// </summary>
        public event EventHandler<TouchInputModeChangedArgs> TouchInputModeChanged = null;

        /// <summary>
        /// Async function to retrieve the client's current state for touch input
        /// </summary>
        /// <param name="endCallback">Callback which represents a delegate to be executed
        /// when the operation has completed.</param>
        /// <returns>IAsyncResult interface to track the state of the asynchronous operation</returns>
        public IAsyncResult BeginGetTouchInputMode(Action<IAsyncResult> endCallback)
        {
            // The tag pairs this IAsyncResult with EndGetTouchInputMode.
            CmpAsync ar = new CmpAsync(GetTouchInputModeAsyncTag);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                TouchInputMode inputMode;
                // Runs on the CMP thread as DoGetTouchInputMode requires.
                inputMode = DoGetTouchInputMode(out error);
                // On failure inputMode is still Unknown, so EndGetTouchInputMode returns Unknown.
                ar.SetCompleted(error, inputMode);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Method to indicate the asynchronous operation has completed and to return
        /// status information from the operation.
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginGetTouchInputMode</param> 
        /// <returns>
        /// <para>On success - retrieve the client mode for touch events.</para>
        /// <para>On error - returns an invalid state (Unknown)</para>
        /// </returns>
        public TouchInputMode EndGetTouchInputMode(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error, before the mode is read.
            CmpAsync.EndAsyncOperation(asyncResult, GetTouchInputModeAsyncTag);
            // Unboxing is guarded in the same way as for button targets. The fallback is Unknown.
            if (asyncResult.AsyncState is TouchInputMode)
            {
                return (TouchInputMode)asyncResult.AsyncState;
            }
            else
            {
                // This also covers a null AsyncState.
                return TouchInputMode.Unknown;
            }
        }

        /// <summary>
        /// Retrieve from the client the current method for responding to gestures
        /// </summary>
        /// <returns>The current setting of touch input mode at the client</returns>
        public TouchInputMode GetTouchInputMode()
        {
            // Starts as Unknown, so the value is defined even if the dispatched work never assigns
            // it.
            TouchInputMode inputMode = TouchInputMode.Unknown;
            Exception error = null;

            // The getter dispatches to the CMP thread. Any error is rethrown here, after the
            // dispatch returns.
            sdkParent.InternalDispatch(() =>
            {
                inputMode = DoGetTouchInputMode(out error);
            });

            if (error != null)
            {
                throw error;
            }

            // The mode is Unknown only when the client reported an unmapped value.
            return inputMode;
        }

        /// <summary>
        /// Helper function to retrieve the input mode from the client which determines
        /// how to interpret single-touch gestures.  Must be called from the CMP
        /// thread.
        /// </summary>
        /// <param name="error">After the call returns this parameter will contain
        /// any error marshalled during the call</param>
        /// <returns>On success will be the input mode of the client</returns>
        private TouchInputMode DoGetTouchInputMode(out Exception error)
        {
            // Stays Unknown on every error path, and also when the client reports a mode that has
            // no local equivalent.
            TouchInputMode ret = TouchInputMode.Unknown;
            error = null;

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    // IDisplay carries the scroll-mode calls. Its absence is reported as a cast
                    // error.
                    IDisplay idisplayClient = sessionMgr.SafeCom as IDisplay;
                    if (idisplayClient != null)
                    {
                        CMP_SCROLL_MODE mode;
                        // The mode is converted only when rc succeeds, and otherwise stays
                        // Unknown.
                        int rc = idisplayClient.GetScrollMode(out mode);
                        if (CmpStatus.Succeeded(rc))
                        {
                            // A value with no local equivalent becomes Unknown and is traced.
                            ret = CmpToLocalInputMode(mode);
                        }
                        else
                        {
                            // The return code is kept inside the exception for callers, and it is
                            // also traced.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IDisplay.GetScrollMode", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }

            // The mode is Unknown whenever the error is set.
            return ret;
        }

        /// <summary>
        /// Start an asynchronous call to set the input mode of a single-touch gesture at the client
        /// </summary>
        /// <param name="mode">The mode of single-touch gesture processing to set at the client</param>
        /// <param name="endCallback">Callback which represents a delegate to be executed when the operation has completed.</param>
        /// <returns>IAsyncResult interface to track the state of the asynchronous operation</returns>
        /// <exception cref="NotSupportedException">Thrown if the given <paramref name="mode"/> value is not supported by the client</exception>
        public IAsyncResult BeginSetTouchInputMode(TouchInputMode mode, Action<IAsyncResult> endCallback)
        {
            // Validation runs on the caller's thread, before dispatch. An unsupported mode throws
            // NotSupportedException straight away, and no IAsyncResult is returned.
            ValidateTouchInputMode(mode);

            // The tag pairs this IAsyncResult with EndSetTouchInputMode.
            CmpAsync ar = new CmpAsync(SetTouchInputModeAsyncTag);
            sdkParent.BeginInternalDispatch(delegate()
            {
                Exception error;
                // Runs on the CMP thread. Validation has already passed on the caller's thread.
                DoSetTouchInputMode(mode, out error);
                ar.SetCompleted(error);
                if (endCallback != null)
                {
                    // The callback is queued only after SetCompleted, so EndSetTouchInputMode sees
                    // the final error.
                    sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Helper to indicate the status of an asynchronous operation to set the
        /// touch input mode of the client device.
        /// </summary>
        /// <param name="asyncResult">The user object returned by BeginSetTouchInputMode</param>
        public void EndSetTouchInputMode(IAsyncResult asyncResult)
        {
            // This throws on a tag mismatch or on a stored error.
            CmpAsync.EndAsyncOperation(asyncResult, SetTouchInputModeAsyncTag);
        }

        /// <summary>
        /// Query function to determine if the client supports a given TouchInputMode
        /// </summary>
        /// <param name="mode">the TouchInputMode to query</param>
        /// <returns>true if the specified mode is supported, otherwise false</returns>
        public bool IsTouchInputModeSupported(TouchInputMode mode)
        {
            lock (stateLock)
            {
                switch (mode)
                {
                    case TouchInputMode.MouseWheelScroll:
                        return capMouseWheelSupported;

                    case TouchInputMode.Pan:
                        return capPanModeSupported;

                    // Only the drag capability is consulted for raw mouse input. Mouse hardware
                    // capabilities are not part of this check.
                    case TouchInputMode.RawMouseInput:
                        // we dont test for non-virtual devices because we dont know if it has a mouse device
                        return capDragModeSupported;

                    // Unknown and any unlisted mode always count as unsupported.
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Set the client device's mode of handling touch gestures
        /// </summary>
        /// <param name="mode">the new mode of acting on touch input events</param>
        /// <exception cref="NotSupportedException">Thrown if the given <paramref name="mode"/> value is not supported by the client</exception>
        public void SetTouchInputMode(TouchInputMode mode)
        {
            // This check uses the cached capabilities. Until they are loaded, or after a
            // disconnect, every mode is rejected with NotSupportedException.
            ValidateTouchInputMode(mode);

            Exception error = null;
            // The set runs on the CMP thread. The error comes back through the captured variable
            // and is thrown to the caller.
            sdkParent.InternalDispatch(() =>
            {
                DoSetTouchInputMode(mode, out error);
            });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Validates the requested action touch input mode against the client's capabilities.
        /// </summary>
        /// <param name="mode">The touch input mode to validate</param>
        /// <exception cref="NotSupportedException">Thrown if the mode validation tests rejects the user's request</exception>
        private void ValidateTouchInputMode(TouchInputMode mode)
        {
            // This is the only gate on the touch-mode setters, and it runs outside the CMP thread,
            // reading the cached capabilities under the lock.
            if (!IsTouchInputModeSupported(mode))
            {
                // The message names the mode that was rejected.
                throw new NotSupportedException(Properties.Resources.TouchInputModeNotSupported(mode.ToString()));
            }
        }

        /// <summary>
        /// Called when the session manager informs the Input object it is time
        /// to check client capabilities for touch input handling modes
        /// </summary>
        private void LoadInputModeCaps()
        {
            bool inputModeAvail = false;
            bool iMousemodeFlag = false;
            bool iDragmodeFlag = false;
            bool iPanmodeFlag = false;

            // Without ICapabilities, all touch modes stay unsupported.
            ICapabilities icaps = sessionMgr.SafeCom as ICapabilities;
            if (icaps != null)
            {
                int rc;
                bool value;
                // CAP_SCROLLMODES_ENABLE gates the three mode flags. Without it, every
                // TouchInputMode is reported unsupported.
                rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_SCROLL_MODES, (int)ScrollModeCaps.CAP_SCROLLMODES_ENABLE, out value);
                inputModeAvail = CmpStatus.Succeeded(rc) ? value : false;
                if (inputModeAvail)
                {
                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_SCROLL_MODES, (int)ScrollModeCaps.CAP_SCROLLMODES_DRAG_FLAG, out value);
                    iDragmodeFlag = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_SCROLLMODES_DRAG_FLAG", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_SCROLL_MODES, (int)ScrollModeCaps.CAP_SCROLLMODES_MOUSEWHEEL_FLAG, out value);
                    iMousemodeFlag = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_SCROLLMODES_MOUSEWHEEL_FLAG", rc);
                    }

                    rc = icaps.GetCapabilityBool(CMP_CAP_ID.CAPID_SCROLL_MODES, (int)ScrollModeCaps.CAP_SCROLLMODES_PAN_FLAG, out value);
                    iPanmodeFlag = CmpStatus.Succeeded(rc) ? value : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_SCROLLMODES_PAN_FLAG", rc);
                    }
                }
                else
                {
                    // This also runs when CAP_SCROLLMODES_ENABLE is simply false.
                    Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_SCROLLMODES_ENABLE", rc);
                }
            }

            // Only the three mode flags are published here. The enable flag decides whether they
            // are queried, but it is not cached.
            lock (stateLock)
            {
                this.capDragModeSupported = iDragmodeFlag;
                this.capPanModeSupported = iPanmodeFlag;
                this.capMouseWheelSupported = iMousemodeFlag;
            }
        }

        /// <summary>
        /// Called when the session manager informs the Input object that capabiltiies for
        /// touch input handling modes should be discarded
        /// </summary>
        private void ResetInputModeCaps()
        {
            // After this, ValidateTouchInputMode rejects every mode.
            lock (stateLock)
            {
                this.capDragModeSupported = false;
                this.capPanModeSupported = false;
                this.capMouseWheelSupported = false;
            }
        }

        /// <summary>
        /// Helper function to convert CMP's native CMP_SCROLL_MODE type to
        /// CMP.NET's type TouchInputMode
        /// </summary>
        /// <param name="scrollMode">The scroll mode to convert</param>
        /// <returns>If the input mode is valid this will be the equivalent value as
        /// a member of the TouchInputMode enumeration, else TouchInputMode.Unknown</returns>
        private static TouchInputMode CmpToLocalInputMode(CMP_SCROLL_MODE scrollMode)
        {
            // Defaults to Unknown for values without a local equivalent.
            TouchInputMode inputMode = TouchInputMode.Unknown;

            // Both enums must keep identical numeric values. The cast relies on the numbers, not
            // on the names.
            if (Enum.IsDefined(typeof(TouchInputMode), (int)scrollMode))
            {
                // The numbers match, so the cast preserves meaning.
                inputMode = (TouchInputMode)scrollMode;
            }
            else
            {
                // Unlike LocalToCmpInputMode, this does not throw. The notification and get paths
                // therefore always have a value to deliver.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMP.NET equivalent.", scrollMode);
            }

            return inputMode;
        }

        /// <summary>
        /// Helper function to convert CMP.NET's native TouchInputMode type to
        /// CMP's type CMP_SCROLL_MODE
        /// </summary>
        /// <param name="inputMode">input mode to convert</param>
        /// <returns>If the input mode is valid this will be the equivalent value as
        /// a member of the CMP_SCROLL_MODE enumeration</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the input mode has no CMP equivalent</exception>
        private static CMP_SCROLL_MODE LocalToCmpInputMode(TouchInputMode inputMode)
        {
            // Assigned only on the defined path. The other path throws.
            CMP_SCROLL_MODE mode;

            // This is the reverse of the numeric cast in CmpToLocalInputMode. It throws instead of
            // falling back, so DoSetTouchInputMode must catch ArgumentOutOfRangeException.
            if (Enum.IsDefined(typeof(CMP_SCROLL_MODE), (int)inputMode))
            {
                // The numbers match, so the cast preserves meaning.
                mode = (CMP_SCROLL_MODE)inputMode;
            }
            else
            {
                // The value is traced before the throw, which DoSetTouchInputMode discards.
                Diagnostics.TraceInternalError(System.Reflection.MethodInfo.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", inputMode);
                throw new ArgumentOutOfRangeException("inputMode");
            }

            return mode;
        }

        /// <summary>
        /// Helper function to set the application controlled input mode
        /// of the client's touch input events.  Must be called from CMP thread.
        /// </summary>
        /// <param name="mode">The new touch input mode</param>
        /// <param name="error">Marshalers the exceptions occuring whilst trying to contact
        /// the client device</param>
        private void DoSetTouchInputMode(TouchInputMode mode, out Exception error)
        {
            // Null means success, including the no-op for Unknown.
            error = null;
            // Unknown is never sent to the client, and it completes as a success with no error.
            // The public entry points already reject it through ValidateTouchInputMode, because
            // IsTouchInputModeSupported returns false for it.
            if (mode == TouchInputMode.Unknown)
            {
                return;
            }

            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    // This throws for a mode without a CMPCOM value, and the exception is caught
                    // below.
                    CMP_SCROLL_MODE cmpMode = LocalToCmpInputMode(mode);

                    // The mode is converted before the interface cast. An unmappable mode never
                    // reaches COM, whether or not IDisplay is available.
                    IDisplay idisplayClient = sessionMgr.SafeCom as IDisplay;
                    if (idisplayClient != null)
                    {
                        // The mode is sent only once conversion and the interface cast have both
                        // succeeded.
                        int rc = idisplayClient.SetScrollMode(cmpMode);
                        if (!CmpStatus.Succeeded(rc))
                        {
                            // The failure is traced here and then rethrown by SetTouchInputMode,
                            // or delivered through EndSetTouchInputMode.
                            error = new CmpCallFailedException(rc);
                            Diagnostics.TraceCmpComError(System.Reflection.MethodInfo.GetCurrentMethod(), "IDisplay.SetScrollMode", rc);
                        }
                    }
                    else
                    {
                        error = new CmpException(Properties.Resources.ComInterfaceCastError("IDisplay"));
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Invoked to notify subscribers of change of native touch mode state at
        /// the client.
        /// </summary>
        /// <param name="rc">CMP return code for the notification</param>
        /// <param name="scrollMode">CMP input mode to notify of</param>
        private void CmpCom_ScrollModeChanged(int rc, CMP_SCROLL_MODE scrollMode)
        {
            // Failed notifications raise no TouchInputModeChanged event.
            if (CmpStatus.Succeeded(rc))
            {
                // A mode with no local equivalent is still forwarded, as Unknown.
                TouchInputMode inputMode = CmpToLocalInputMode(scrollMode);

                // Subscribers are invoked on the external dispatcher.
                sdkParent.BeginExternalDispatch(() =>
                    EventExtensions.Raise(TouchInputModeChanged,
                                          this,
                                          new TouchInputModeChangedArgs(inputMode)));
            }
        }
    }
}
