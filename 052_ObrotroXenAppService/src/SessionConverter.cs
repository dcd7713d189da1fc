#region Namespaces

using System;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

#endregion

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Converts IMA sessions into XASession objects and looks up the details of one session.
    /// Lookups that fail are recorded on the handler and give null.
    /// </summary>
    internal static class SessionConverter
    {
        /// <summary>
        /// Converts a basic session record. When detailed is set, the session's details are read
        /// from its server and fill the client, display and network fields; a failed read leaves
        /// them unset and is recorded on the handler.
        /// </summary>
        internal static XASession ToXASession(BasicSessionInfo imaSession, bool detailed, ErrorHandler handler)
        {
            XASession session = new XASession
            {
                SessionId = (int)imaSession.SessionId,
                SessionName = imaSession.SessionName,
                ServerName = imaSession.ServerName,
                AccountName = ToAccountName(imaSession.DomainName, imaSession.UserName),
                BrowserName = imaSession.LaunchedBrowserName,
                State = ToSessionConnectionState(imaSession.SessionState),
                ClientName = imaSession.ClientName,
                LogOnTime = ToDateTime(imaSession.LogonTime),
                Protocol = ToSessionProtocolType(imaSession.ProtocolType),
                AccessSessionGuid = imaSession.AccessSessionGuid,
                EncryptionLevel = MiscConverter.ToEncryptionLevel((byte)imaSession.EncryptionLevel),
                ColorDepth = AppConverter.ToColorDepth((byte)imaSession.ColorDepth)
            };

            if (detailed)
            {
                DetailedSessionInfo details = GetDetailedSessionInfo(imaSession.HostId.Value, imaSession.SessionId, handler);
                if (details != null)
                {
                    session.ClientVersion = details.ClientVersion;
                    session.SmartAccessFilters = details.AccessSessionConditions;
                    session.VirtualIP = details.VipAddress;
                    session.ServerBuffers = details.ServerBuffers;
                    session.ClientBuffers = details.ClientBuffers;
                    session.ClientBuildNumber = (int)details.ClientBuildNumber;
                    session.ClientDirectory = details.ClientDirectory;
                    session.ClientProductId = (int)details.ClientProductId;
                    session.ClientAddress = details.ClientAddress;
                    session.ClientIPV4 = details.ClientAddress;
                    session.ClientId = details.ClientHardwareId;
                }
            }
            return session;
        }

        /// <summary>
        /// A farm session is a user's session: it has an account and is not a listener or a
        /// session that is down.
        /// </summary>
        internal static bool IsFarmSession(XASession session)
        {
            return !String.IsNullOrEmpty(session.AccountName)
                && session.State != SessionConnectionState.Listening
                && session.State != SessionConnectionState.Down;
        }

        /// <summary>
        /// Reads the details (with the client modules and processes) of a session on a server.
        /// </summary>
        internal static DetailedSessionInfo GetDetailedSessionInfo(uint hostId, uint sessionId, ErrorHandler handler)
        {
            DetailedSessionInfo details;
            if (!handler.CheckImaError(ImaInterop.Sessions.GetDetailedSessionInformationWithExtendedData(new HostId(hostId), sessionId, out details),
                LocalizedStrings.ErrorGettingSessionDetailsSessionId(sessionId), "GetDetailedSessionInformation", sessionId))
            {
                return null;
            }
            return details;
        }

        /// <summary>
        /// Gives the guid of a session on a server, which the printer and profile queries take. A
        /// host id of 0 (a server that did not resolve, already recorded) gives null.
        /// </summary>
        internal static string SessionIdToGuid(uint hostId, int sessionId, ErrorHandler handler)
        {
            if (hostId == 0)
            {
                return null;
            }
            DetailedSessionInfo details = GetDetailedSessionInfo(hostId, (uint)sessionId, handler);
            return details == null ? null : details.SessionGuid;
        }

        private static string ToAccountName(string domain, string user)
        {
            if (String.IsNullOrEmpty(user))
            {
                return null;
            }
            return String.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
        }

        /// <summary>
        /// The IMA states (ImaUtil.ImaSessionState*) count from 0 in the order of the
        /// SessionConnectionState members after Unknown.
        /// </summary>
        private static SessionConnectionState ToSessionConnectionState(uint state)
        {
            return state <= ImaUtil.ImaSessionStateStale ? (SessionConnectionState)(state + 1) : SessionConnectionState.Unknown;
        }

        private static SessionProtocolType ToSessionProtocolType(uint protocol)
        {
            switch (protocol)
            {
                case 0: return SessionProtocolType.Console;
                case 1: return SessionProtocolType.Ica;
                case 2: return SessionProtocolType.Rdp;
                default: return SessionProtocolType.Unknown;
            }
        }

        private static DateTime? ToDateTime(long fileTime)
        {
            return fileTime <= 0 ? (DateTime?)null : DateTime.FromFileTimeUtc(fileTime);
        }
    }
}
