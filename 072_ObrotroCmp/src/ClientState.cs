namespace Obrotro.Cmp {
    #region Using Directives
    using System;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>Contains information relating to the client connection state</summary>
    public class ClientState {
        #region Constants
        /// <summary>Identifies the current session</summary>
        private const int WTS_CURRENT_SESSION = -1;

        /// <summary>WTS protocol type of a console session</summary>
        private const ushort WTS_PROTOCOL_TYPE_CONSOLE = 0;
        /// <summary>WTS protocol type of an ICA session</summary>
        private const ushort WTS_PROTOCOL_TYPE_ICA = 1;
        /// <summary>WTS protocol type of an RDP session</summary>
        private const ushort WTS_PROTOCOL_TYPE_RDP = 2;

        /// <summary>WTS connection state of an active session</summary>
        private const uint WTSActive = 0;
        /// <summary>WTS connection state of a session being shadowed</summary>
        private const uint WTSShadow = 3;

        /// <summary>ICA client ID of the Windows client</summary>
        private const int ICA_CLIENT_ID_WIN32 = 1;
        /// <summary>ICA client ID of a Windows terminal</summary>
        private const int ICA_CLIENT_ID_WINTERM = 8;
        /// <summary>ICA client ID of the Unix client</summary>
        private const int ICA_CLIENT_ID_UNIX = 81;
        /// <summary>ICA client ID of the Mac client</summary>
        private const int ICA_CLIENT_ID_MAC = 82;
        /// <summary>ICA client ID of the iPhone client</summary>
        private const int ICA_CLIENT_ID_IPHONE = 83;
        /// <summary>ICA client ID of the Android client</summary>
        private const int ICA_CLIENT_ID_ANDROID = 84;
        /// <summary>ICA client ID of the iPad client</summary>
        private const int ICA_CLIENT_ID_IPAD = 85;
        #endregion

        #region Properties
        /// <summary>The current connection state</summary>
        public ConnectionState ConnectionState { get; private set; }

        /// <summary>Indicates whether CMP is in use</summary>
        public bool IsObrotroProtocol {
            get { return Protocol == Protocol.ObrotroHdx || Protocol == Protocol.ObrotroHdxWithCmp; }
        }

        /// <summary>Indicates whether the client is a mobile device</summary>
        public bool IsMobileFormFactor {
            get { return DeviceFormFactor == DeviceType.Tablet || DeviceFormFactor == DeviceType.Phone; }
        }

        /// <summary>Indicates whether a remote protocol is in use</summary>
        public bool IsRemoteProtocol {
            get { return Protocol == Protocol.MicrosoftRdp || Protocol == Protocol.ObrotroHdx || Protocol == Protocol.ObrotroHdxWithCmp; }
        }

        /// <summary>The type of device used by the client</summary>
        public DeviceOS DeviceOs { get; private set; }

        /// <summary>The form factor of the client connection</summary>
        public DeviceType DeviceFormFactor { get; private set; }

        /// <summary>The remoting protocol in use by the client</summary>
        public Protocol Protocol { get; private set; }
        #endregion

        #region Methods
        /// <summary>Constructor called from the API</summary>
        /// <param name="api">The Obrotro part of the API</param>
        /// <exception cref="ArgumentNullException"><paramref name="api"/> is <see langword="null"/>.</exception>
        internal ClientState(CmpApi api) {
            if (api == null) {
                throw new ArgumentNullException("api");
            }

            // When the Obrotro channel is available, protocol, state and device details all come
            // from the API, and the WTS queries below are never made.
            if (api.SessionManager.IsCmpAvailable) {
                Protocol = Protocol.ObrotroHdxWithCmp;
                ConnectionState = ConnectionState.Connected;
                DeviceOs = api.Device.DeviceOs;
                DeviceFormFactor = api.Device.DeviceType;
            } else {
                InitFromWtsState();
            }
        }

        /// <summary>Initializes connection state from WTS state</summary>
        private void InitFromWtsState() {
            var wtsConnectionState = IntPtr.Zero;

            // Get the protocol type
            var retLength = 0u;
            var wtsProtocol = (ushort)0;
            // Session -1 is the current session, the same value as WTS_CURRENT_SESSION. If this
            // query fails, wtsProtocol stays 0, which maps to Console and leaves the connection
            // state Unknown.
            if (NativeMethods.WTSQuerySessionInformation( IntPtr.Zero, -1,
                                                          WTS_INFO_CLASS.WTSClientProtocolType, out wtsConnectionState,
                                                          out retLength )) {
                // The value is read only when the returned buffer is exactly two bytes long; any
                // other size keeps the zero default, but the buffer is still freed.
                if (sizeof (ushort) == retLength) {
                    wtsProtocol = (ushort)Marshal.ReadInt16(wtsConnectionState);
                }
                // Each successful query allocates a buffer that must be freed before the same
                // pointer variable is reused by the next query.
                NativeMethods.WTSFreeMemory(wtsConnectionState);
            }

            // Get the connection state
            var retLength2 = 0u;
            var wtsState = 0u;
            if (NativeMethods.WTSQuerySessionInformation( IntPtr.Zero, -1,
                                                          WTS_INFO_CLASS.WTSConnectState, out wtsConnectionState,
                                                          out retLength2 )) {
                // The connection state is a four-byte value. On a size mismatch or a failed query
                // it stays 0, which equals WTSActive and so reads as connected.
                if (sizeof (uint) == retLength2) {
                    wtsState = (uint)Marshal.ReadInt32(wtsConnectionState);
                }
                NativeMethods.WTSFreeMemory(wtsConnectionState);
            }

            // Get the client product ID, which indicates the device OS
            var retLength3 = 0u;
            var wtsClientProductId = (ushort)0;
            if (NativeMethods.WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION,
                                                          WTS_INFO_CLASS.WTSClientProductId, out wtsConnectionState,
                                                          out retLength3)) {
                if (sizeof(ushort) == retLength3) {
                    // The product ID is read for every protocol but used only for ICA sessions;
                    // under RDP or console the device fields are set to Unknown instead.
                    wtsClientProductId = (ushort)Marshal.ReadInt16(wtsConnectionState);
                }
                NativeMethods.WTSFreeMemory(wtsConnectionState);
            }

            Protocol = WtsStateToProtocol(wtsProtocol);
            // This takes the raw protocol rather than the mapped Protocol, so a console session
            // (0) always yields Unknown whatever its WTS state.
            ConnectionState = WtsStateToConnectionState(wtsProtocol, wtsState);
            if (Protocol == Protocol.ObrotroHdx) {
                DeviceFormFactor = IcaClientIdToDeviceType(wtsClientProductId);
                DeviceOs = IcaClientIdToDeviceOs(wtsClientProductId);
            } else {
                DeviceFormFactor = DeviceType.Unknown;
                DeviceOs = DeviceOS.Unknown;
            }
        }

        /// <summary>Converts a WTS connection state to a <see cref="ConnectionState"/></summary>
        /// <param name="wtsProtocol">The WTS protocol type of the connection</param>
        /// <param name="wtsConnectionState">The WTS connection state</param>
        /// <returns>The corresponding connection state</returns>
        private static ConnectionState WtsStateToConnectionState(ushort wtsProtocol, uint wtsConnectionState) {
            // Protocol type 0 is the console, which is reported as Unknown rather than connected
            // or disconnected.
            if (0 == wtsProtocol) {
                return ConnectionState.Unknown;
            }
            // Only the active and shadowed states count as connected; every other WTS state,
            // including unexpected values, maps to Disconnected.
            switch (wtsConnectionState) {
                case WTSActive:
                case WTSShadow:
                    return ConnectionState.Connected;
                default:
                    return ConnectionState.Disconnected;
            }
        }

        /// <summary>Converts a WTS protocol type to a <see cref="Protocol"/></summary>
        /// <param name="wtsProtocol">The WTS protocol type</param>
        /// <returns>The corresponding protocol type</returns>
        private static Protocol WtsStateToProtocol(ushort wtsProtocol) {
            // Protocol values other than 0, 1 and 2 are reported as Unknown.
            var protocol = Protocol.Unknown;
            if (WTS_PROTOCOL_TYPE_ICA == wtsProtocol) {
                protocol = Protocol.ObrotroHdx;
            } else if (WTS_PROTOCOL_TYPE_RDP == wtsProtocol) {
                protocol = Protocol.MicrosoftRdp;
            } else if (WTS_PROTOCOL_TYPE_CONSOLE == wtsProtocol) {
                protocol = Protocol.Console;
            }
            return protocol;
        }

        /// <summary>Converts an ICA client ID to a device OS (type)</summary>
        /// <param name="clientId">The ICA client ID</param>
        /// <returns>The corresponding device OS (type)</returns>
        private static DeviceOS IcaClientIdToDeviceOs(int clientId) {
            // Client IDs not listed here, such as other ICA platforms, give Unknown. This mapping
            // must stay in step with IcaClientIdToDeviceType for the same IDs.
            var deviceType = DeviceOS.Unknown;
            switch (clientId) {
                case ICA_CLIENT_ID_WIN32:
                    deviceType = DeviceOS.Windows;
                    break;
                case ICA_CLIENT_ID_WINTERM:
                    deviceType = DeviceOS.Windows;
                    break;
                case ICA_CLIENT_ID_ANDROID:
                    deviceType = DeviceOS.Android;
                    break;
                case ICA_CLIENT_ID_IPAD:
                    deviceType = DeviceOS.iOs;
                    break;
                case ICA_CLIENT_ID_IPHONE:
                    deviceType = DeviceOS.iOs;
                    break;
                case ICA_CLIENT_ID_MAC:
                    deviceType = DeviceOS.OSX;
                    break;
                case ICA_CLIENT_ID_UNIX:
                    deviceType = DeviceOS.Linux;
                    break;
            }
            return deviceType;
        }

        /// <summary>Converts an ICA client ID to device form factor</summary>
        /// <param name="clientId">The ICA client ID</param>
        /// <returns>The corresponding device form factor</returns>
        private static DeviceType IcaClientIdToDeviceType(int clientId) {
            var deviceType = DeviceType.Unknown;
            switch (clientId) {
                case ICA_CLIENT_ID_WIN32:
                    deviceType = DeviceType.PC;
                    break;
                case ICA_CLIENT_ID_WINTERM:
                    deviceType = DeviceType.PC;
                    break;
                case ICA_CLIENT_ID_ANDROID:
                    // Android is always treated as a phone, because the client ID does not tell an
                    // Android tablet from a phone.
                    deviceType = DeviceType.Phone;
                    break;
                case ICA_CLIENT_ID_IPAD:
                    deviceType = DeviceType.Tablet;
                    break;
                case ICA_CLIENT_ID_IPHONE:
                    deviceType = DeviceType.Phone;
                    break;
                case ICA_CLIENT_ID_MAC:
                    deviceType = DeviceType.Mac;
                    break;
                case ICA_CLIENT_ID_UNIX:
                    deviceType = DeviceType.PC;
                    break;
            }
            return deviceType;
        }
        #endregion
    }
}
