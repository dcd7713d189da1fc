using System;

using Obrotro.IMA;

namespace Obrotro.IMA.SubSystems
{

	// Interface for SubSystem 0x048
	// Rade Session Subsystem

	[SubSystemInterface ( (SubSystemId) 0x048 ) ]
	public interface IRadeSession
	{
		#region Methods

		// Returns offline rade licenses
		[EventHandler ( 15, Routing = EventRouting.Best)]
		IMAResult ListOfflineLicense (string userName, out RadeOfflineLicenseEventObject[] offlineLicenses);

		/// <summary>
		/// When sessionCountOnly is true, the caller wants only the total. The sessions array may
		/// then carry no details, so callers should not read per-session fields in that mode. The
		/// string filters narrow the result when they are supplied.
		/// </summary>
		[EventHandler ( 21, Routing = EventRouting.Best )]
		IMAResult EnumSessions( byte sessionType        // Type of session to enumerate.
                              , string clientId         // ClientId filter (if any) to be used
                              , string appBrowserName   // AppBrowserName filter (if any) to be used
                              , string hostName         // ClientHostName filter (if any) to be used
                              , bool sessionCountOnly   // Just get the total session count
							  , out RadeSessionEventObject[] sessions // Sessions

					);

		/// <summary>
		/// Returns the default lease period used for offline licences.
		/// </summary>
		[EventHandler ( 22, Routing = EventRouting.Best )]
		IMAResult GetDefaultLicenseLeasePeriod(
							out uint period			// default lease period
					);

		/// <summary>
		/// Gives the allowed lease period range in seconds, with min and max as the bounds.
		/// </summary>
		[EventHandler ( 23, Routing = EventRouting.Best )]
		IMAResult GetLicenseLeasePeriodRange(
							out uint min,			// Minimum lease period in secs.
							out uint max			// Maximum lease period in secs.
					);

		#endregion Methods

	}

	/// <summary>
	/// Each EventHandler number identifies one message within this subsystem. A number must stay
	/// unique here and must not change once servers exchange it, because the sender and the
	/// receiver both rely on it. Farm routing sends the request into the farm, while Targeted
	/// routing goes to the server named by a hostId argument.
	/// </summary>
	[SubSystemInterface ( SubSystemId.Sessions )]
	public interface ISessions
	{
		#region  Methods

		// Method to return basic session details. 
		[EventHandler ( 1793, Routing = EventRouting.Best )]
		IMAResult EnumFarmBasicSessions( 
				 out BasicSessionInfo[] SessionList
				 );

		// Method to return basic session details. 
		[EventHandler ( 1795, Routing = EventRouting.Best )]
		IMAResult EnumServerBasicSessions(
				 HostId HostId,
				 out BasicSessionInfo[] SessionList
				 );

		// Method to return basic session details. 
		[EventHandler ( 1797, Routing = EventRouting.Best )]
		IMAResult EnumServersBasicSessions(
				 HostId[] ServerHids,
				 out BasicSessionInfo[] SessionList
				 );

		// Enumerate sessions and return session details
		[EventHandler(1799, Routing = EventRouting.Explicit)]
		IMAResult EnumServerDetailedSessions(
				 HostId hostId,                   // Host ID of the target server
				 out DetailedSessionInfo[] SessionList
				 );

		// Enumerate sessions and return session details
		[EventHandler(1929, Routing = EventRouting.Explicit)]
		IMAResult EnumServerDetailedSessionsWithExtendedData(
				 HostId hostId,                   // Host ID of the target server
				 out DetailedSessionInfo[] SessionList
				 );

		// Enumerate sessions that are disconnected and return basic session details
		[EventHandler(1803, Routing = EventRouting.Best)]
		IMAResult EnumDisconnectedSessions(
				 string ClientName,               // Client name
				 string UserName,                 // Client user name
				 string UserDomain,               // Client user domain
				 out BasicSessionInfo[] SessionList
				 );

		// Function to return initial application/command used for a given session
		[EventHandler(1805, Routing = EventRouting.Best)]
		IMAResult EnumAppsBySessionId(

				 uint SessionId,                  // Session whose applications are to be enumerated
				 out string[] Apps
			 );


		// Enumerate sessions associated with a Access Session Guid and return basic session details
		[EventHandler(1807, Routing = EventRouting.Best)]
		IMAResult EnumFarmSessionsByAccessSessionGuid(
				 string SessionGuid,                 // SessionGuid of the user
				 out BasicSessionInfo[] SessionList
				 );

		// Find sessions based on credentials and return detailed session information
		[EventHandler(1901, Routing = EventRouting.Best)]
		IMAResult FindSessionsByCredentials(
				string UserName,           // User name
				string UserDomain,         // User domain
				int    SessionState,       // Connected or disconnected state
				bool   bUseIsolationThreadPool, // Scale the search using Session Isolation threads
				out BasicSessionInfo[] SessionList
				);

		// Find sessions based on the supplied filter
		[EventHandler(1903, Routing = EventRouting.Best)]
		IMAResult FindSessions(
				string[] filter,          // Session properties
				bool bUseIsolationThreadPool, // Scale the search using Session Isolation threads
				out BasicSessionInfo[] SessionList
				);

		// Find sessions locally based on the supplied filter
		[EventHandler(1934, Routing = EventRouting.Explicit)]
		IMAResult FindLocalSessions(
				HostId hostId,              // Host id of the target server
				string filter,              // session guid
				out BasicSessionInfo[] SessionList
				);

		// Enumerate sessions and return session details
		[EventHandler(1911, Routing = EventRouting.Best)]
		IMAResult FindDetailedSessions(
				string[] filter,                 // Session properties
				out DetailedSessionInfo[] SessionList
				);

		// Enumerate sessions and return session details
		[EventHandler(1930, Routing = EventRouting.Best)]
		IMAResult FindDetailedSessionsWithExtendedData(
				string[] filter,                 // Session properties
				out DetailedSessionInfo[] SessionList
				);

		// Enumerate sessions by guid and return session details
		[EventHandler(1913, Routing = EventRouting.Explicit)]
		IMAResult GetDetailedSessionsByGuid(
				HostId hostId,                    // Host id of the target server
				string[] Guids,                   // Session guids (note: FurthestBefore list)
				out DetailedSessionInfo[] SessionList
				);

		// Enumerate sessions by guid and return session details
		// Intended to be used by PIS (emphasize performance over ALL else).
		[EventHandler(1931, Routing = EventRouting.Explicit)]
		IMAResult GetDetailedSessionsByGuidWithExtendedData(
				HostId hostId,                    // Host id of the target server
				string[] Guids,                   // Session guids (note: FurthestBefore list)
				out DetailedSessionInfo[] SessionList
				);

		// Get detailed session information
		[EventHandler(1809, Routing = EventRouting.Explicit)]
		IMAResult GetDetailedSessionInformation(
				HostId hostId,                    // Host ID of the target server
				uint SessionId,                   // Session ID for which information is being requested
				out DetailedSessionInfo SessionDetails
				);

		// Get detailed session information
		[EventHandler(1932, Routing = EventRouting.Explicit)]
		IMAResult GetDetailedSessionInformationWithExtendedData(
				HostId hostId,                    // Host ID of the target server
				uint SessionId,                   // Session ID for which information is being requested
				out DetailedSessionInfo SessionDetails
				);

		// Get session status given its session id
		[EventHandler(1811, Routing = EventRouting.Explicit)]
		IMAResult GetSessionStatus(
				HostId hostId,                    // Host id of server
				uint SessionId,                   // Session Id of session whose status is being queried

				out uint SessionStatus            // Session Status
				);

		// Function to return initial application/command executed by a session
		[EventHandler(1909, Routing = EventRouting.Best)]
		IMAResult GetInitialAppForSession(
				 string AppName,                  // Published App Name
				 string ClientName,               // Client Name
				 string UserName,                 // User Name
				 string UserDomain,               // User Domain Name  
				 out string InitialAppName        // The app name as listed in the profile
				 );

		// Get the session count (assumes that app name is unique, not duplicable in the farm)
		[EventHandler(1813, Routing = EventRouting.Best)]
		IMAResult GetSessionCountOnServerByAppName(
				HostId HostId,                    // HostId of the target server (unused)
				string AppName,                   // Application name
				bool bCountDisconnected,          // [in] Should disconnected sessions be included in the count
				out uint Count                    // [out] Count of sessions
				);

		// Get the session count for the specified server
		[EventHandler(1815, Routing = EventRouting.Explicit)]
		IMAResult GetSessionCountOnServer(
				HostId hostId,                  // Host ID of the server 
				bool bCountDisconnected,        // [in] Should disconnected sessions be included in the count
				out uint Count                  // [out] Count of sessions
				);

		// Get the session count for the specified server
		[EventHandler(1917, Routing = EventRouting.Best)]
		IMAResult GetSessionCountForServer(
				HostId HostId,                    // HostId of the target server
				bool bCountDisconnected,          // [in] Should disconnected sessions be included in the count
				out uint Count                    // [out] Count of sessions
				);

		/// <summary>
		/// Counts the sessions across the whole farm rather than on one server.
		/// </summary>
		[EventHandler(1817, Routing = EventRouting.Best)]
		IMAResult GetFarmSessionCount(
				out uint Count                    // [out] Count of sessions
				);

		/// <summary>
		/// When SessionGuid is empty, the handling farm server generates a GUID and returns it in
		/// the response. Callers that pass an empty value must read the GUID back rather than
		/// assume their own.
		/// </summary>
		[EventHandler(1819, Routing = EventRouting.Best)]
		IMAResult LogonNotify(
				uint SessionId,
				ref string SessionGuid           // GUID to associate with this user's sessions.
											     // If empty. farm server will generate one,
											     // and return it in this response.
				);


		/// <summary>
		/// This is the completion step after LogonNotify for the same SessionId.
		/// </summary>
		[EventHandler(1821, Routing = EventRouting.Best)]
		IMAResult LogonCompleteNotify(
				uint SessionId
				);


		/// <summary>
		/// SessionGuid identifies the session being logged off, alongside SessionId.
		/// </summary>
		[EventHandler(1823, Routing = EventRouting.Best)]
		IMAResult LogoffNotify(
				uint SessionId,
				string SessionGuid       // guid to uniquely identify the session
				);


		/// <summary>
		/// Reports that the session with this SessionId has reconnected.
		/// </summary>
		[EventHandler(1825, Routing = EventRouting.Best)]
		IMAResult ReconnectNotify(
				uint SessionId
				);


		/// <summary>
		/// Reports that the session with this SessionId has disconnected.
		/// </summary>
		[EventHandler(1827, Routing = EventRouting.Best)]
		IMAResult DisconnectNotify(
				uint SessionId
				);


		/// <summary>
		/// BrowserName identifies the application that was launched in the session.
		/// </summary>
		[EventHandler(1829, Routing = EventRouting.Best)]
		IMAResult AppLaunchNotify(
				uint SessionId,
				string BrowserName
				);


		/// <summary>
		/// BrowserName identifies the application that ended in the session.
		/// </summary>
		[EventHandler(1831, Routing = EventRouting.Best)]
		IMAResult AppKilledNotify(
				uint SessionId,
				string BrowserName
				);

		/// <summary>
		/// Reports that the session with this SessionId has entered the linger state.
		/// </summary>
		[EventHandler(1919, Routing = EventRouting.Best)]
		IMAResult LingerNotify(
				uint SessionId
				);


		/// <summary>
		/// Reports the start of shadowing for the session with this SessionId.
		/// </summary>
		[EventHandler(1833, Routing = EventRouting.Best)]
		IMAResult ShadowConnectNotify(
				uint SessionId
				);


		/// <summary>
		/// Reports the end of shadowing for the session with this SessionId.
		/// </summary>
		[EventHandler(1835, Routing = EventRouting.Best)]
		IMAResult ShadowDisconnectNotify(
				uint SessionId
				);


		/// <summary>
		/// bWait makes the call block until every process in the session has ended, so it can take
		/// as long as the session takes to terminate.
		/// </summary>
		[EventHandler(1841, Routing = EventRouting.Explicit)]
		IMAResult DisconnectSession(
				 HostId hostId,                  // Host id of the target server
				 uint SessionId,                 // The session id of the session to disconnect
				 string UserName,                // Username of specified session to disconnect
				 string ClientName,              // Client name of specified session to disconnect
				 bool  bWait,                    // If true, IMA will not return at all until all
												 // processes in the session have terminated.
				 bool bNotifyClient             // notify the client 
				 );

		/// <summary>
		/// Resets the session identified by SessionId, UserName and ClientName on the target
		/// server.
		/// </summary>
		[EventHandler ( 1843, Routing = EventRouting.Explicit )]
		IMAResult ResetSession( 
				 HostId hostId,                  // Host id of the target server
				 uint SessionId,                 // The session id of the session to reset
				 string UserName,                // Username of specified session to reset
				 string ClientName               // Client name of specified session to reset
				 );


		/// <summary>
		/// Logs off the session on the target host that matches SessionGuid.
		/// </summary>
		[EventHandler(1887, Routing = EventRouting.Explicit)]
		IMAResult LogoffSessionByGuid(
				 HostId hostId,                    // Host id of the target server
				 string SessionGuid                // Session guid of specified session to logoff
				 );

		/// <summary>
		/// With bWait set to true, no response arrives until the session has terminated.
		/// </summary>
		[EventHandler(1889, Routing = EventRouting.Explicit)]
		IMAResult DisconnectSessionByGuid(
				 HostId hostId,                    // Host id of the target server
				 string SessionGuid,               // Session guid of specified session to disconnect
				 bool bWait,                       // if = true, response is not returned until the session has terminated.
				 bool bNotifyClient                // notify the client
				 );

		/// <summary>
		/// Resets the session on the target host that matches SessionGuid.
		/// </summary>
		[EventHandler(1891, Routing = EventRouting.Explicit)]
		IMAResult ResetSessionByGuid(
				 HostId hostId,                    // Host id of the target server
				 string SessionGuid                // Session guid of specified session to reset
				 );

		/// <summary>
		/// The attribute is placed above the long block comment, but it still applies to
		/// LogoffSession. Keep the attribute directly above the method signature when editing, so
		/// that no other member ends up between them.
		/// </summary>
		[EventHandler ( 1847, Routing = EventRouting.Explicit )]

		/*
		 In general, a client will call this method to logoff one session.  The actual
		 underlying farm API to logoff a single session will be called by
		 the session manager in response to this method.  In addition, if we are running
		 on a  Terminal Server 4.0, we may end up logging off the whole session.  That
		 is because logoff in TSE40 operates at the session level and not the user/process
		 level.*/
		IMAResult LogoffSession( 
				 HostId hostId,                  // Host id of the target server
				 uint SessionId,                 // The session id of the session to log off
				 string UserName,                // Username of specified session to logoff
				 string ClientName               // Client name of specified session to logoff

				 );

		/// <summary>
		/// Password travels as an encrypted byte array rather than a string. This avoids extra
		/// encoding and decoding of the password while it is in memory. bWait blocks until the
		/// reconnect has finished.
		/// </summary>
		[EventHandler ( 1837, Routing = EventRouting.Explicit )]
		IMAResult ConnectSession( 
				 HostId hostId,                  // Host id of the target server
				 uint SourceSessionId,           // The session id of the session to reconnect
				 uint TargetSessionId,           // The session id of the session to be transferred to
				 string UserName,                // Username of specified session to reconnect
				 string ClientName,              // Client name of specified session to reconnect
				 byte[] Password,                // The password for the user (encrypted)
												 // note: Passed as a binary blob to avoid 
												 //       unnecessary encoding/decoding of
												 //       string being stored in memory
				 bool  bWait                     // If true, IMA will not return at all until the
												 // session has reconnected.
				 );

		/// <summary>
		/// Timeout is how long the message stays up before it is dismissed automatically. Style
		/// selects the alignment and buttons.
		/// </summary>
		[EventHandler ( 1845, Routing = EventRouting.Explicit )]
		IMAResult SendMessageToSession(
				 HostId hostId,                  // Host id of the target server
				 uint SessionId,                 // The session id of the session to send message to
				 string UserName,                // Username of specified session to send message to
				 string ClientName,              // Client name of specified session to send message to
				 string Title,                   // Message Title
				 string Message,                 // Message Body
				 uint Style,                     // Alignment/buttons etc.
				 uint Timeout                    // message timeout, after which it gets autodismissed
				 );

		/// <summary>
		/// Results holds one entry per session in SessionXmlString, in the same order as the
		/// SessionIds and GUIDs listed there. Callers map each status back to its session by
		/// position, so results must never be reordered or skipped.
		/// </summary>
		[EventHandler ( 1849, Routing = EventRouting.Best )]
		IMAResult BatchSessionsOperation(
				 uint Operation,                 // Operation to be done for this batch of sessions (see SessionApi's SESSION_OPS_XXX constants)
				 string SessionXmlString,        // XML string containing list of sessions to be operated upon
				 string Title,                   // Message Title
				 string Message,                 // Message Body
				 uint Style,                     // Alignment/buttons etc.
				 uint Timeout,                   // message timeout, after which it gets autodismissed
				 out uint[] Results              // IntArray containing return status of individual sessions in the batch
												 // ordering follows the ordering of SessionIds & GUIDs passed as part of the XmlString
				 );

		/// <summary>
		/// Results has one entry per SessionTasks element, in the same order. A caller reading
		/// Results[i] assumes it belongs to SessionTasks[i].
		/// </summary>
		[EventHandler ( 1851, Routing = EventRouting.Explicit )]
		IMAResult DisconnectServerSessions( 
				 HostId hostId,                  // Host id of the target server
				 SessionTask[] SessionTasks,     // List of sessions to operate upon
				 out int[] Results               // IntArray containing return status of individual sessions in the batch
												 // ordering follows the ordering of SessionIds & GUIDs passed as part of the XmlString
				 );

		/// <summary>
		/// Results pairs with SessionTasks by index, the same as in DisconnectServerSessions.
		/// </summary>
		[EventHandler ( 1853, Routing = EventRouting.Explicit )]
		IMAResult ResetServerSessions( 
				 HostId hostId,                  // Host id of the target server
				 SessionTask[] SessionTasks,     // List of sessions to operate upon
				 out int[] Results               // IntArray containing return status of individual sessions in the batch
												 // ordering follows the ordering of SessionIds & GUIDs passed as part of the XmlString
				 );

		/// <summary>
		/// Starts a batch operation without returning per-session results. The outcome comes back
		/// later through SessionOperationAsyncReply, sent to replyHostID and carrying the same
		/// Operation and SequenceNumber. Callers match replies to requests by that pair.
		/// </summary>
		[EventHandler ( 1855, Routing = EventRouting.Explicit )]
		IMAResult SessionOperationAsync(
				 HostId hostId,                  // Host id of the target server 
                 HostId replyHostID,             // reply to host id
				 uint Operation,                 // Operation to be done for this batch of sessions (see SessionApi's SESSION_OPS_XXX constants)
				 uint SequenceNumber,            // Sequence number for this operation
				 SessionTask[] SessionTasks,     // List of sessions to operate upon
				 string Title,                   // Message Title
				 string Message,                 // Message Body
				 uint Style,                     // Alignment/buttons etc.
				 uint Timeout                    // message timeout, after which it gets autodismissed
				 );

		/// <summary>
		/// This is the reply half of SessionOperationAsync. hostId, replyHostID, Operation and
		/// SequenceNumber should echo the request so the waiting caller can pair them. Results here
		/// is uint[], while the synchronous server batches return int[].
		/// </summary>
		[EventHandler ( 1857, Routing = EventRouting.Explicit )]
		IMAResult SessionOperationAsyncReply(
				 HostId hostId,                  // Host id of the target server 
                 HostId replyHostID,             // reply to host id
				 uint Operation,                 // Operation to be done for this batch of sessions (see SessionApi's SESSION_OPS_XXX constants)
				 uint SequenceNumber,            // Sequence number
				 uint[] Results                  // IntArray containing return status of individual sessions in the batch
					      // ordering follows the ordering of SessionIds & GUIDs passed as part of the XmlString
				 );

		/// <summary>
		/// The result is returned in bUserSessionLimit, not through IMAResult alone.
		/// nOtherMaxSession is used only when bOtherInput is true. nSessionLimit reports the limit
		/// value that was actually applied, and bLoggingEnabled says whether a limit event should
		/// be logged.
		/// </summary>
		[EventHandler ( 1859, Routing = EventRouting.Best )]
		IMAResult CheckUserSessionLimit(
				 string UserName,                // Username of specified user (with possible domain name?)
				 string AuthType,                // Username type
				 bool bUserIsAdmin,              // true if the user is an admin
				 bool bOtherInput,               // if true, then nOtherMaxSession should be considered a property of this application
				 uint nOtherMaxSession,          // max session limit specified for this application
				 uint nSessionId,                // session id of user's new session/connection
				 string ClientName,              // rade-id of user's client
				 bool bReconnectSame,            // if true, assume that user can reconnect
				 out bool bUserSessionLimit,     // indicates whether logon should be allowed.
				 out bool bLoggingEnabled,       // true if user_session_limit event should be logged.
				 out uint nSessionLimit          // maximum session limit used for processing check
				 );

		/// <summary>
		/// This is the per-server part of the user session limit check. LogonServerHostId is passed
		/// so the target can account for the logon server's resolution and pending-logon counts.
		/// nMaxUserSessionLimit is the limit that is compared against.
		/// </summary>
		[EventHandler ( 1861, Routing = EventRouting.Explicit )]
		IMAResult IsUserSessionLimitMet(
				 HostId hostId,                   // Host id of the target server
                 string[] filter,
				 uint nSessionId,                 // session id of user's new session/connection
				 string ClientName,               // rade-id of user's client
				 bool bReconnectSame,             // if true, assume that user can reconnect
                 HostId LogonServerHostId,        // This is needed to check resolution/pendlogon counts
				 uint nMaxUserSessionLimit,       // This is needed to check the session limit value.
				 out bool bIsLimitMet             // indicates whether logon should be allowed.
				 );

		/// <summary>
		/// nLimitType reports which kind of limit blocked the logon, if any. nMaxAppInstanceLimit
		/// returns the limit that was applied.
		/// </summary>
		[EventHandler ( 1899, Routing = EventRouting.Best )]
		IMAResult CheckAppInstanceLimit(
				 string AppName,                  // Published application name
				 string UserName,                 // Username of user (with possible domain name?)
				 string AuthType,                 // User type - user, guest or admin - or combination.
				 uint nSessionId,                 // session id of user's new session/connection
				 out byte nLimitType,             // indicates whether logon should be allowed.
				 out bool bLoggingEnabled,        // true if user_session_limit event should be logged.
				 out uint nMaxAppInstanceLimit    // maximum instance limit
				 );

		/// <summary>
		/// This is the per-server part of the app instance limit check. nMaxAppInstanceLimit is
		/// supplied so the target does not have to look it up again. bIsMultiInstance changes how
		/// instances are counted.
		/// </summary>
		[EventHandler ( 1897, Routing = EventRouting.Explicit )]
		IMAResult IsAppInstanceLimitMet(
				 HostId hostId,                  // Host id of the target server
                 string[] Filter,
				 string UserName,                // Username of user
                 HostId LogonServerHostId,       // This is needed to check resolution/pendlogon counts
				 bool bIsMultiInstance,          // whether the app is multi-instance
				 uint nMaxAppInstanceLimit,      // Specified for query optimization
				 out byte nLimitType             // indicates issue with session limit type
				 );

		// Method to disconnect all user sessions
		[EventHandler ( 1865, Routing = EventRouting.Best )]
		IMAResult DisconnectUserSessions(
				 string UserName,                 // Username 
				 string UserDomain,               // User Domain (can be null/empty)  
				 string ClientName,               // Client Hostname
				 uint ServerType,                 // Server Type (RAS, DMA, PA, CPS etc) (optional)
				 uint ClientType,                 // Client Type(WEB, PN etc) (optional)
				 Obrotro.IMA.AccessSessionContext theAccessSessionContext
				 );

		// Method to logoff all user sessions
		[EventHandler ( 1867, Routing = EventRouting.Best )]
		IMAResult LogoffUserSessions(
				 string UserName,                 // Username 
				 string UserDomain,               // User Domain (can be null/empty)  
				 string ClientName,               // Client Hostname
				 uint ServerType,                 // Server Type (RAS, DMA, PA, CPS etc) (optional)
				 uint ClientType,                 // Client Type(WEB, PN etc) (optional)
				 Obrotro.IMA.AccessSessionContext theAccessSessionContext
				 );
		// Method to reconnect user sessions
		[EventHandler ( 1869, Routing = EventRouting.Best )]
		IMAResult ReconnectUserSessions(
				 string UserName,                 // Username
				 string UserDomain,               // User domain
				 string ClientName,               // user's client
				 uint ServerType,                 // server type
				 uint ClientType,                 // client type
				 uint SessionType,                // session type - rade or launch
				 Obrotro.IMA.AccessSessionContext theAccessSessionContext,
				 out Obrotro.IMA.WscMiniSessionInfo[] WscSessions
				 );

		/// <summary>
		/// Identifies the instant session by SessionId, UserName and ClientName.
		/// </summary>
		[EventHandler ( 1895, Routing = EventRouting.Best )]
		IMAResult VerifyWorkspaceControlLogoffSession( 
				 uint SessionId,                  // Instant session that the logoff event
				 string UserName,                 // Username of the instant session
				 string ClientName                // Client Name of the instant session
				 );

		/// <summary>
		/// Ages the resolution entries kept for the logon host, which bears on the value
		/// GetResolutionCount reports.
		/// </summary>
		[EventHandler(1871, Routing = EventRouting.Explicit)]
		IMAResult AgeResolutionEntries(
                 HostId hostId                   // logon host id
				 );

		/// <summary>
		/// Reads the current resolution count for the logon host.
		/// </summary>
		[EventHandler(1873, Routing = EventRouting.Explicit)]
		IMAResult GetResolutionCount(
                 HostId hostId,                   // logon host id
				 out uint ResolutionCount         // Result
				 );

		/// <summary>
		/// IncrementResolutionCount and DecrementResolutionCount should be used in matched pairs
		/// for the same logon host. If a decrement is missed, the count read by limit checks stays
		/// too high.
		/// </summary>
		[EventHandler(1875, Routing = EventRouting.Explicit)]
		IMAResult IncrementResolutionCount(
                 HostId hostId                    // logon host id
				 );

		/// <summary>
		/// This is the counterpart of IncrementResolutionCount for the same logon host.
		/// </summary>
		[EventHandler(1877, Routing = EventRouting.Explicit)]
		IMAResult DecrementResolutionCount(
                 HostId hostId                    // logon host id
				 );


		/// <summary>
		/// Ages the pending-logon entries kept for the logon host, which bears on the value
		/// GetPendingLogonCount reports.
		/// </summary>
		[EventHandler(1879, Routing = EventRouting.Explicit)]
		IMAResult AgePendingLogonEntries(
                 HostId hostId                    // logon host id
				 );

		/// <summary>
		/// Reads the current pending-logon count for the logon host.
		/// </summary>
		[EventHandler(1881, Routing = EventRouting.Explicit)]
		IMAResult GetPendingLogonCount(
                 HostId hostId,                   // logon host id
				 out uint PendingLogonCount       // Result
				 );

		/// <summary>
		/// bPostNotification controls whether the decrement is also announced with a notification.
		/// </summary>
		[EventHandler(1915, Routing = EventRouting.Explicit)]
		IMAResult DecrementPendingLogonCount(
                 HostId hostId,                   // logon host id
				 bool bPostNotification
				 );


		/// <summary>
		/// Clears both the resolution count and the pending-logon count for the logon host in one
		/// call.
		/// </summary>
		[EventHandler(1893, Routing = EventRouting.Explicit)]
		IMAResult ResetResolutionAndPendingLogonCounts(
                 HostId hostId                    // logon host id
				 );

		/// <summary>
		/// Maps a SessionId to the access session GUID associated with it.
		/// </summary>
		[EventHandler(1883, Routing = EventRouting.Best)]
		IMAResult GetAccessSessionGuidBySessionId(
				 uint SessionId,
				 out string AccessSessionGuid
				 );


		/// <summary>
		/// Returns the server share value in ServerShares.
		/// </summary>
		[EventHandler(1885, Routing = EventRouting.Best)]
		IMAResult GetServerShares(
				 out uint ServerShares
				 );

		/// <summary>
		/// ProfileSize is returned as a ulong, so large profiles fit without overflow.
		/// </summary>
		[EventHandler(1925, Routing = EventRouting.Explicit)]
		IMAResult GetUserProfileInfo(
				 HostId hostId,                   // [in] Target server
				 string SessionGuid,              // [in] unique identifier for the user/session
				 out string ProfilePath,          // [out] User profile path
				 out ulong ProfileSize            // [out] User profile size
				 );

		/// <summary>
		/// Farm-routed, so the listed sessions may be on any server.
		/// </summary>
		[EventHandler(1926, Routing = EventRouting.Best)]
		IMAResult GetSessionsPrinterInfo(
				 string[] SessionGuids,           // Session guids
				 out SessionPrinterInfo[] PrinterInfos
				 );

		// Method to retrieve the printer information for a session.
		[EventHandler(1927, Routing = EventRouting.Explicit)]
		IMAResult GetSessionPrinterInfo( 
				 HostId hostId,                    // Host id of the target server
				 string SessionGuid,               // Session guid
				 out SessionPrinterInfo[] PrinterInfos
				 );

		/// <summary>
		/// Same lookup as GetSessionsPrinterInfo, but limited to one target server.
		/// </summary>
		[EventHandler(1928, Routing = EventRouting.Explicit)]
		IMAResult GetSessionsPrinterInfoOnServer(
				 HostId hostId,                    // Host id of the target server
				 string[] SessionGuids,            // Session guids
				 out SessionPrinterInfo[] PrinterInfos
				 );

		// Method to normalize the user name and domain usiing SMRT API
		[EventHandler(1933, Routing = EventRouting.Best)]
		IMAResult NormalizeUserCredentials(
				 string UserName,                 // Username
				 string Domain,                   // Domain to which the user name and domain belongs
				 out string NormalizedUserName,   // Normalized User name returned by SMRT
				 out string NormalizedDomain      // Normalized Domain returned by SMRT
				 );

		#endregion Methods
	}
}
