/*
 * Lists streaming sessions from a single farm-wide EnumSessions call. It keeps the sessions that
 * pass the server-name filter and the browser-name filter, and converts each into an
 * XAStreamingSession. If the enumeration fails, the error is recorded and nothing is added.
 * Results and errors are read through GetStreamingSessionResults.
 */
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.IMA.SubSystems;
using Obrotro.XenApp.Commands;
namespace Obrotro.XenApp.Service
{
    internal class StreamingSessionModel : TraceModel<XAStreamingSession>
    {
        public StreamingSessionModel(string msg) : base(msg) { }

        /// <summary>
        /// Builds a new result object on each read from the current Items and Handler.Errors.
        /// </summary>
        public GetStreamingSessionResults GetStreamingSessionResults
        {
            get
            {
                return new GetStreamingSessionResults
                {
                    Sessions = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        /// <summary>
        /// Both filters must pass. The server filter is checked against the session's server name,
        /// and the browser filter against its app name and both of its browser names.
        /// </summary>
        internal void GetSessions(string[] serverName, string[] browserName)
        {
            RadeSessionEventObject[] sessions;
            if (!Handler.CheckImaError(ImaInterop.RadeSession.EnumSessions(
                1 /*EnumServerType*/, "" /*UserName*/, "" /*UserDomain*/, "" /*machine*/,
                false /* deepCheck*/, out sessions), LocalizedStrings.ErrorEnumeratingStreamingSessions, "EnumSessions", null))
            {
                return;
            }
            foreach (var s in sessions)
            {
                if (CommandsService.FilterStrings(serverName, new string[] { s.ServerName }) &&
                    CommandsService.FilterStrings(browserName, new string[] { s.AppName, s.LaunchedBrowserName, s.InitialBrowserName}))
                {
                    Add(ToObrotroStreamingSession(s));
                }
            }
        }

        /// <summary>
        /// Only bytes 1 to 3 map to a real state; 0 and every other value become Unknown.
        /// </summary>
        private static SessionConnectionState ConvertToSessionConnectionState(byte val)
        {
            switch (val) 
            {
                case 0:
                    return SessionConnectionState.Unknown;
                case 1: 
                    return SessionConnectionState.Connecting;
                case 2: 
                    return SessionConnectionState.Active;
                case 3: 
                    return SessionConnectionState.Connected;
                default:
                    return SessionConnectionState.Unknown;
            }
        }

        private static XAStreamingSession ToObrotroStreamingSession(RadeSessionEventObject session)
        {
            XAStreamingSession sessionInfo = new XAStreamingSession();
            sessionInfo.AppName = session.AppName;
            sessionInfo.ClientId = session.ClientId;
            sessionInfo.ClientName = session.ClientName;
            sessionInfo.FileServerPath = session.UncPath;
            sessionInfo.InitialBrowserName = session.InitialBrowserName;
            sessionInfo.LaunchedBrowserName = session.LaunchedBrowserName;
            sessionInfo.ProductType = session.ProductType;
            sessionInfo.ServerName = session.ServerName;
            sessionInfo.SessionGuid = session.SessionGuid;
            sessionInfo.SessionName = session.SessionName;
            sessionInfo.SessionType = session.SessionType;
            // StartTime arrives as a string, so it goes through the string form of the Java-time
            // conversion.
            sessionInfo.StartTime = ImaUtil.StringOfJavaTimeToUniversalTime(session.StartTime);
            sessionInfo.State = ConvertToSessionConnectionState(session.State);
            // The domain and backslash are always prefixed, so an empty domain gives a name that
            // starts with a backslash.
            sessionInfo.UserName = session.UserDomain + "\\" + session.UserName; 
            return sessionInfo;
        }
    }
}
