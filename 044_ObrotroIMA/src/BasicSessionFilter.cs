/*
 * Turns a session record into a query by pairing each inherited value with a Check flag. The
 * caller sets the wanted values and flags, then BuildFilterString emits one filter term for each
 * flagged attribute, and ToString writes the same flagged attributes as readable lines.
 * ResetFilters clears every flag and returns the values to defaults, so one instance can be reused
 * for a new query. A value is only read by these two methods while its flag is set; unflagged
 * values are ignored whatever they hold.
 */
using System.Collections.Generic;

namespace Obrotro.IMA
{
    /// <summary>
    /// The value properties and the base Equals, GetHashCode and CompareTo come from
    /// BasicSessionInfo, so two filters compare by SessionGuid, SessionId and RecordName and ignore
    /// their Check flags.
    /// </summary>
    public class BasicSessionFilter : BasicSessionInfo
    {
        /// <summary>
        /// Like every bool auto-property, each flag starts false, so a new filter yields no terms
        /// and an empty ToString until flags are set.
        /// </summary>
        public bool CheckRecordName { get; set; }
        public bool CheckSessionGuid { get; set; }
        public bool CheckUserSid { get; set; }
        public bool CheckUserSpecifiedCredentials { get; set; }
        /// <summary>
        /// Each flag gates the inherited property of the matching name, e.g. this one gates
        /// AccessSessionGuid.
        /// </summary>
        public bool CheckAccessSessionGuid { get; set; }
        public bool CheckLaunchedBrowserName { get; set; }
        public bool CheckInitialBrowserName { get; set; }
        public bool CheckClientType { get; set; }
        public bool CheckServerType { get; set; }
        public bool CheckLogonTime { get; set; }
        public bool CheckDisconnectTime { get; set; }
        public bool CheckConnectTime { get; set; }
        public bool CheckDeviceId { get; set; }
        public bool CheckAuthenticationType { get; set; }
        public bool CheckFullyQualifiedCredentials { get; set; }
        public bool CheckDomainName { get; set; }
        public bool CheckClientName { get; set; }
        public bool CheckUserName { get; set; }
        /// <summary>
        /// Gates HostId, which BuildFilterString writes as HostId.Value with the X format, while
        /// ToString writes the HostId object itself.
        /// </summary>
        public bool CheckHostId { get; set; }
        public bool CheckServerName { get; set; }
        public bool CheckSessionState { get; set; }
        public bool CheckSessionName { get; set; }
        public bool CheckSessionId { get; set; }
        public bool CheckAnon { get; set; }
        public bool CheckPassthroughMode { get; set; }
        public bool CheckProtocolType { get; set; }
        public bool CheckAppUid { get; set; }
        public bool CheckSessionSharingKey { get; set; }
        public bool CheckClientResolution { get; set; }
        public bool CheckColorDepth { get; set; }
        public bool CheckEncryptionLevel { get; set; }
        public bool CheckAudioQuality { get; set; }
        public bool CheckSpecialFolderRedirection { get; set; }
        public bool CheckVirtualComPortEmulation { get; set; }
        public bool CheckComPortMapping { get; set; }
        public bool CheckClientPrinterPortMapping { get; set; }
        public bool CheckClientPrinterSpooling { get; set; }
        public bool CheckSeamlessFlags { get; set; }
        public bool CheckAppState { get; set; }
        public bool CheckAllowReconnect { get; set; }
        public bool CheckMaxColorDepth { get; set; }
        public bool CheckIsPublishedDesktop { get; set; }

        /// <summary>
        /// Returns the filter to its blank state: afterwards BuildFilterString yields an empty
        /// array and ToString an empty string. The values are reset too, so a flag turned on later
        /// without setting its value matches the defaults below, not data left from an earlier
        /// query.
        /// </summary>
        public void ResetFilters()
        {
            CheckRecordName = false;
            CheckSessionGuid = false;
            CheckSessionId = false;
            CheckSessionName = false;
            CheckSessionState = false;
            CheckServerName = false;
            CheckHostId = false;
            CheckClientName = false;
            CheckUserName = false;
            CheckDomainName = false;
            CheckFullyQualifiedCredentials = false;
            CheckAuthenticationType = false;
            CheckConnectTime = false;
            CheckDisconnectTime = false;
            CheckLogonTime = false;
            CheckServerType = false;
            CheckClientType = false;
            CheckLaunchedBrowserName = false;
            CheckInitialBrowserName = false;
            CheckAccessSessionGuid = false;
            CheckAnon = false;
            CheckSessionGuid = false;
            CheckUserSpecifiedCredentials = false;
            CheckDeviceId = false;
            CheckUserSid = false;
            CheckPassthroughMode = false;
            CheckProtocolType = false;
            CheckAppUid = false;
            CheckSessionSharingKey = false;
            CheckClientResolution = false;
            CheckColorDepth = false;
            CheckEncryptionLevel = false;
            CheckAudioQuality = false;
            CheckSpecialFolderRedirection = false;
            CheckVirtualComPortEmulation = false;
            CheckComPortMapping = false;
            CheckClientPrinterPortMapping = false;
            CheckClientPrinterSpooling = false;
            CheckSeamlessFlags = false;
            CheckAppState = false;
            CheckAllowReconnect = false;
            CheckMaxColorDepth = false;
            CheckIsPublishedDesktop = false;

            // RecordName becomes empty rather than null; the base CompareTo calls
            // RecordName.CompareTo and would throw on null, and the base Equals treats an empty
            // name as matching any other.
            RecordName = "";
            // SessionGuid is set to Guid.Empty in the braced B format, not to an empty string; the
            // base Equals compares it as text with an ordinal !=, so it only equals a record
            // holding that exact braced text.
            SessionGuid = System.Guid.Empty.ToString("B");
            UserSid = "";
            UserSpecifiedCredentials = "";
            AccessSessionGuid = "";
            LaunchedBrowserName = "";
            InitialBrowserName = "";
            ClientType = 0;
            ServerType = 0;
            LogonTime = 0;
            DisconnectTime = 0;
            ConnectTime = 0;
            DeviceId = "";
            AuthenticationType = "";
            FullyQualifiedCredentials = "";
            DomainName = "";
            ClientName = "";
            UserName = "";
            // HostId is rebuilt from zero through an explicit cast from uint.
            this.HostId = (HostId)0u;
            ServerName = "";
            SessionState = 0;
            SessionName = "";
            SessionId = 0;
            Anon = false;
            PassthroughMode = false;
            // AppUid gets UID.Null rather than null, so a later AppUid term is formatted through a
            // UID instance.
            AppUid = UID.Null;
            ProtocolType = 0;
            SessionSharingKey = "";
            ClientResolution = "";
            ColorDepth = 0;
            EncryptionLevel = 0;
            AudioQuality = "";
            SpecialFolderRedirection = "";
            VirtualCOMPortEmulation = "";
            COMPortMapping = "";
            ClientPrinterPortMapping = "";
            ClientPrinterSpooling = "";
            SeamlessFlags = 0;
            AppState = 0;
            AllowReconnect = false;
            MaxColorDepth = 0;
            IsPublishedDesktop = false;
        }

        /// <summary>
        /// Walks the flags in a fixed order and adds one term per set flag: the attribute code in
        /// hex, an operator, then the value. For example, with only CheckSessionName set to Console
        /// and CheckSessionState set to 4, the result is 7070003=#Console and then 7070005==4. With
        /// no flags set the result is an empty array, never null; how the terms are combined is
        /// left to the caller.
        /// </summary>
        public string[] BuildFilterString()
        {
            List<string> filterStrings = new List<string>();

            if (CheckRecordName)
            {
                // The {0:x} format prints the long code in lower-case hex with no prefix or
                // leading zeros, so 0x002D0001 becomes 2d0001 and a RecordName of Foo gives
                // 2d0001=#Foo.
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x002D0001L, RecordName));
            }
            if (CheckSessionGuid)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070001L, SessionGuid));
            }
            if (CheckSessionId)
            {
                // Numbers use their default decimal formatting, so SessionId 5 gives 7070002==5.
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070002L, SessionId));
            }
            if (CheckSessionName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070003L, SessionName));
            }
            if (CheckClientName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070004L, ClientName));
            }
            if (CheckSessionState)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070005L, this.SessionState));
            }
            if (CheckServerName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x002D0002L, ServerName));
            }
            if (CheckHostId)
            {
                // Unlike the other terms, the value is not written as is: HostId.Value is
                // formatted with the X specifier, which writes it in upper-case hex.
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070007L, this.HostId.Value.ToString("X")));
            }
            if (CheckUserName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070008L, UserName));
            }
            if (CheckDomainName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070009L, DomainName));
            }
            if (CheckUserSid)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707000AL, UserSid));
            }
            if (CheckFullyQualifiedCredentials)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x0707000BL, FullyQualifiedCredentials));
            }
            if (CheckUserSpecifiedCredentials)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x0707000CL, UserSpecifiedCredentials));
            }
            if (CheckAuthenticationType)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x0707000DL, AuthenticationType));
            }
            if (CheckDeviceId)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x0707000EL, DeviceId));
            }
            if (CheckConnectTime)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707000FL, ConnectTime));  // No comp op for limits
            }
            if (CheckDisconnectTime)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070010L, DisconnectTime));  // No comp op for limits
            }
            if (CheckLogonTime)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070011L, LogonTime));  // No comp op for limits
            }
            // Terms follow the order of these checks, not the numeric codes, so ServerType's
            // 7070006 lands after LogonTime's 7070011.
            if (CheckServerType)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070006L, ServerType));
            }
            if (CheckClientType)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070012L, ClientType));
            }
            if (CheckLaunchedBrowserName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070013L, LaunchedBrowserName));
            }
            if (CheckInitialBrowserName)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070014L, InitialBrowserName));
            }
            if (CheckAccessSessionGuid)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070015L, AccessSessionGuid));
            }
            if (CheckAnon)
            {
                // The bool is written as TRUE or FALSE in upper case, not through bool's own True
                // or False text.
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070016L, (Anon ? "TRUE" : "FALSE")));
            }
            if (CheckPassthroughMode)
            {
                // PassthroughMode is also written as TRUE or FALSE, here joined with == rather
                // than the =# used for Anon.
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070018L, (PassthroughMode ? "TRUE" : "FALSE")));
            }
            if (CheckAppUid)
            {
                // AppUid is formatted through UID's own string form.
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070019L, AppUid));
            }
            if (CheckProtocolType)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070020L, this.ProtocolType));
            }
            if (CheckSessionSharingKey)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070021L, SessionSharingKey));
            }
            if (CheckClientResolution)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070022L, ClientResolution));
            }
            if (CheckColorDepth)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070023L, ColorDepth));
            }
            if (CheckEncryptionLevel)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x07070024L, EncryptionLevel));
            }
            if (CheckAudioQuality)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070025L, AudioQuality));
            }
            if (CheckSpecialFolderRedirection)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070026L, SpecialFolderRedirection));
            }
            if (CheckVirtualComPortEmulation)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070027L, VirtualCOMPortEmulation));
            }
            if (CheckComPortMapping)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070028L, COMPortMapping));
            }
            if (CheckClientPrinterPortMapping)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x07070029L, ClientPrinterPortMapping));
            }
            if (CheckClientPrinterSpooling)
            {
                filterStrings.Add(string.Format("{0:x}=#{1}", 0x0707002AL, ClientPrinterSpooling));
            }
            if (CheckSeamlessFlags)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707002BL, SeamlessFlags));
            }
            if (CheckAppState)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707002CL, this.AppState));
            }
            if (CheckAllowReconnect)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707002DL, (AllowReconnect ? "TRUE" : "FALSE")));
            }
            if (CheckMaxColorDepth)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707002EL, MaxColorDepth));
            }
            if (CheckIsPublishedDesktop)
            {
                filterStrings.Add(string.Format("{0:x}=={1}", 0x0707002FL, (IsPublishedDesktop ? "TRUE" : "FALSE")));
            }

            // ToArray returns a new array on each call, so changing the result does not change the
            // filter.
            return filterStrings.ToArray();
        }

        /// <summary>
        /// Lists each flagged attribute as name==value, in the same order as BuildFilterString,
        /// with a newline after every line including the last. Every line uses ==, whatever
        /// operator the matching filter term uses. With no flags set the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            string returnString = "";

            if (CheckRecordName)
            {
                // The attribute is named through SessionAttributes' string form rather than by a
                // hex code.
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.RecordName, RecordName);
            }
            if (CheckSessionGuid)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SessionGuid, SessionGuid);
            }
            if (CheckSessionId)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SessionID, SessionId);
            }
            if (CheckSessionName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SessionName, SessionName);
            }
            if (CheckClientName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ClientName, ClientName);
            }
            if (CheckSessionState)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SessionState, this.SessionState);
            }
            if (CheckServerName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ServerName, ServerName);
            }
            if (CheckHostId)
            {
                // HostId is written through its own string form here, not as Value with the X
                // format as in BuildFilterString.
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.HostID, this.HostId);
            }
            if (CheckUserName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.UserName, UserName);
            }
            if (CheckDomainName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.DomainName, DomainName);
            }
            if (CheckUserSid)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.UserSid, UserSid);
            }
            if (CheckFullyQualifiedCredentials)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.FullyQuallifiedCredentials, FullyQualifiedCredentials);
            }
            if (CheckUserSpecifiedCredentials)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.UserSpecifiedCredentials, UserSpecifiedCredentials);
            }
            if (CheckAuthenticationType)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.AuthenticationType, AuthenticationType);
            }
            if (CheckDeviceId)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.DeviceId, DeviceId);
            }
            if (CheckConnectTime)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ConnectTime, ConnectTime);
            }
            if (CheckDisconnectTime)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.DisconnectTime, DisconnectTime);
            }
            if (CheckLogonTime)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.LogonTime, LogonTime);
            }
            if (CheckServerType)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ServerType, ServerType);
            }
            if (CheckClientType)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ClientType, ClientType);
            }
            if (CheckLaunchedBrowserName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.LaunchedBrowserName, LaunchedBrowserName);
            }
            if (CheckInitialBrowserName)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.InitialBrowserName, InitialBrowserName);
            }
            if (CheckAccessSessionGuid)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.AccessSessionGuid, AccessSessionGuid);
            }
            if (CheckAnon)
            {
                // Bools print as TRUE or FALSE, as in the filter terms.
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.Anon, Anon ? "TRUE" : "FALSE");
            }
            if (CheckPassthroughMode)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.PassthroughMode, PassthroughMode ? "TRUE" : "FALSE");
            }
            if (CheckAppUid)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.AppUid, AppUid);
            }
            if (CheckProtocolType)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ProtocolType, this.ProtocolType);
            }
            if (CheckSessionSharingKey)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SessionSharingKey, SessionSharingKey);
            }
            if (CheckClientResolution)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ClientResolution, ClientResolution);
            }
            if (CheckColorDepth)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ColorDepth, ColorDepth);
            }
            if (CheckEncryptionLevel)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.EncryptionLevel, EncryptionLevel);
            }
            if (CheckAudioQuality)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.AudioQuality, AudioQuality);
            }
            if (CheckSpecialFolderRedirection)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.SpecialFolderRedirection, SpecialFolderRedirection);
            }
            if (CheckVirtualComPortEmulation)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.VirtualComPortEmulation, VirtualCOMPortEmulation);
            }
            if (CheckComPortMapping)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ComPortMapping, COMPortMapping);
            }
            if (CheckClientPrinterPortMapping)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ClientPrinterPortMapping, ClientPrinterPortMapping);
            }
            if (CheckClientPrinterSpooling)
            {
                returnString += string.Format("{0}=={1}\n", global::SessionAttributes.ClientPrinterSpooling, ClientPrinterSpooling);
            }
            if (CheckSeamlessFlags)
            {
                // From here on each line uses the lower-case hex code that BuildFilterString uses
                // in place of a SessionAttributes name, e.g. SeamlessFlags 3 gives 707002b==3.
                returnString += string.Format("{0:x}=={1}\n", 0x0707002BL, SeamlessFlags);
            }
            if (CheckAppState)
            {
                returnString += string.Format("{0:x}=={1}\n", 0x0707002CL, this.AppState);
            }
            if (CheckAllowReconnect)
            {
                returnString += string.Format("{0:x}=={1}\n", 0x0707002DL, (AllowReconnect ? "TRUE" : "FALSE"));
            }
            if (CheckMaxColorDepth)
            {
                returnString += string.Format("{0:x}=={1}\n", 0x0707002EL, MaxColorDepth);
            }
            if (CheckIsPublishedDesktop)
            {
                returnString += string.Format("{0:x}=={1}\n", 0x0707002FL, (IsPublishedDesktop ? "TRUE" : "FALSE"));
            }

            // Each flagged attribute adds one newline-terminated line to the result.
            return returnString;
        }
    }
}
