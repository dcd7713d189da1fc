/*
 * Finds, messages, disconnects, logs off and connects XenApp sessions through IMA. Found sessions
 * are collected as XASession items and failures as Handler errors, which GetSessionResults returns
 * together. Lookups can start from the whole farm, accounts, a server name, the local host, a
 * published application or existing session objects. Most lookups narrow the list by optional
 * session IDs, where a null ID array means all sessions. Batch operations serialise the target
 * sessions into a SessionKeys XML document, writing each server and session ID pair once, and
 * ProcessBatchResults pairs the per-session result codes with the sessions in that document.
 */
#region Namespaces

using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

#endregion

namespace Obrotro.XenApp.Service
{
    class SessionModel : TraceModel<XASession>
    {
        #region Constructors

        public SessionModel(string msg) : base(msg)
        {
        }

        /// <summary>
        /// The one-argument constructor leaves DataLevel at 0, while this one sets it, and only a
        /// value above 1 makes Detailed true.
        /// </summary>
        public SessionModel(string msg, int dataLevel) : base(msg)
        {
            DataLevel = dataLevel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the CmdLet results.
        /// </summary>
        public GetSessionResults GetSessionResults 
        {
            get {
                return new GetSessionResults()
                {
                    Sessions=Items, 
                    ErrorItems=Handler.Errors
                };
            }
        }

        /// <summary>
        /// Read through Detailed by most lookups to decide how much detail each converted session
        /// carries.
        /// </summary>
        public int DataLevel { get; set; }

        public bool Detailed 
        {
            get { return DataLevel > 1; } 
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets all the sessions in the farm.
        /// </summary>
        internal void GetUserSessionsByFarm(bool farmSessionsOnly)
        {
            BasicSessionInfo[] imaSessions;
            // If the farm enumeration is not accepted, nothing is added.
            if (!Handler.CheckImaError(ImaInterop.Sessions.EnumFarmBasicSessions(out imaSessions),
                    LocalizedStrings.ErrorEnumeratingFarmSessions, "EnumFarmBasicSessions", null))
            {
                return;
            }
            // The Select is lazy, so each session is converted only as AddRange consumes it, and
            // sessions dropped by IsFarmSession are still converted first.
            var sessions = imaSessions.Select(
                imaSession => SessionConverter.ToXASession(imaSession, Detailed, Handler));
            if (farmSessionsOnly) 
            {
                AddRange(sessions.Where(session => SessionConverter.IsFarmSession(session)));
            }
            else 
            {
                AddRange(sessions);
            }
        }

        /// <summary>
        /// Gets all the sessions associated with the specified accounts.
        /// </summary>
        internal void GetSessionsByAccount(XAAccount[] accounts)
        {
            if (accounts == null)
            {
                throw new ArgumentNullException("accounts");
            }
            foreach (XAAccount account in accounts)
            {
                // The domain comes from the account authority, or is empty when the account has
                // none.
                string accountName = account.AccountName;
                string accountDomain = account.AccountAuthority != null ? account.AccountAuthority.PrimaryName : "";
                if (string.IsNullOrEmpty(accountName) &&
                    !string.IsNullOrEmpty(account.AccountDisplayName))
                {
                    string[] components = account.AccountDisplayName.Split('\\');
                    if (components.Count() == 1)
                    {
                        accountName = components[0];
                    }
                    if (components.Count() > 1)
                    {
                        accountDomain = components[0];
                        accountName = components[1];
                    }
                }
                // Accounts that still have no name are skipped without recording an error.
                if (!string.IsNullOrEmpty(accountName))
                {
                    // The filter checks both user and domain, so an empty domain is still part of
                    // the match.
                    BasicSessionFilter filter = new BasicSessionFilter {
                        UserName = accountName,
                        DomainName = accountDomain,
                        CheckUserName = true,
                        CheckDomainName = true
                    };
                    BasicSessionInfo[] imaSessions;
                    IMAResult result = ImaInterop.Sessions.FindSessions(
                        filter.BuildFilterString(), false, out imaSessions);
                    if (!Handler.CheckImaError(result, 
                        LocalizedStrings.ErrorEnumeratingFarmSessions, "FindSessions", null))
                    {
                        // A failed search returns from the whole method, so the later accounts are
                        // not searched.
                        return;
                    }
                    foreach (BasicSessionInfo imaSession in imaSessions)
                    {
                        // Account matches are always converted with full detail, whatever
                        // DataLevel is.
                        Add(SessionConverter.ToXASession(imaSession, true, Handler));
                    }
                }
            }
        }

        internal void GetSessionsByServerName(string serverName, string browserName, int[] sessionId)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }
            // A host id of 0 means the name did not resolve, and no session search is made.
            UInt32 hostId = ServerConverter.ResolveHostId(serverName, Handler);
            if (hostId != 0)
            {
                GetSessionsOnHost(new HostId(hostId), browserName, sessionId);
            }
        }

        internal void GetSessionsByLocalhost(int[] sessionId)
        {
            BasicSessionInfo[] imaSessions;
            bool foundMatchingSessionId = false;
            // Every local session is listed first and then filtered by session ID below.
            if (!Handler.CheckImaError(ImaInterop.Sessions.FindLocalSessions(HostId.Local, "*", out imaSessions),
                    LocalizedStrings.ErrorEnumeratingServerSessions, "FindLocalSessions", null))
            {
                return;
            }
            foreach (BasicSessionInfo imaSession in imaSessions)
            {
                if (MatchesSessionId(imaSession.SessionId, sessionId))
                {
                    XASession session = SessionConverter.ToXASession(imaSession, Detailed, Handler);
                    Add(session);
                    foundMatchingSessionId = true;
                }
            }
            // Only an explicit ID list that matched nothing is reported; a null list, meaning all
            // sessions, never raises this error, even when no sessions exist.
            if (!foundMatchingSessionId && sessionId != null)
            {
                Handler.AddError(LocalizedStrings.SessionSpecifiedNotFound,
                    "SessionIdNotFound", ImaUtil.ImaResultEntryNotFound, sessionId);
            }
        }

        internal void GetSessionsByApplication(string browserName, int[] sessionId)
        {
            if (browserName == null)
            {
                throw new ArgumentNullException("browserName");
            }
            BasicSessionInfo[] imaSessions;
            // IMA applies the application filter, and session IDs are then checked locally; unlike
            // the host path, no error is recorded when nothing matches.
            BasicSessionFilter filter = new BasicSessionFilter { 
                LaunchedBrowserName = browserName,
                CheckLaunchedBrowserName = true };
            IMAResult result = ImaInterop.Sessions.FindSessions(filter.BuildFilterString(), 
                false, out imaSessions);
            if (!Handler.CheckImaError(result, 
                LocalizedStrings.ErrorEnumeratingAppSessions, 
                "CouldNotEnumerateAppSessions", browserName))
            {
                return;
            }
            foreach (BasicSessionInfo imaSession in imaSessions)
            {
                if (MatchesSessionId(imaSession.SessionId, sessionId))
                {
                    Add(SessionConverter.ToXASession(imaSession, Detailed, Handler));
                }
            }
        }

        internal void GetSessionsByInputObject(XASession[] sessions, string browserName)
        {
            if (sessions == null)
            {
                throw new ArgumentNullException("sessions");
            }
            foreach (XASession session in sessions)
            {
                UInt32 hostId;
                // Each session's server is resolved separately and its session is read again from
                // IMA, so the output reflects the current state rather than the input objects.
                IMAResult result = ImaInterop.ComSrv.GetHostIdByServerName(session.ServerName, out hostId);
                if (Handler.CheckImaError(result, 
                    LocalizedStrings.ErrorGettingSessionDetailsServerOnly(session.ServerName),
                    "CouldNotResolveServerNameToHostId", session.ServerName))
                {
                    LocalTrace.TraceInformation(string.Format(CultureInfo.CurrentCulture, 
                        "Resolved server name {0} to host ID {1:X}.", session.ServerName, hostId));
                    // Only the input session's own ID is looked for on that host, so a session
                    // that has ended records a not-found error for that ID.
                    GetSessionsOnHost(new HostId(hostId), browserName, new int[] { (int)session.SessionId });
                }
            }
        }

        internal void DisconnectSessions(XASession[] sessions)
        {
            DoSessionOperation(sessions, SessionOperations.Disconnect);
        }

        internal void StopSessions(XASession[] sessions)
        {
            DoSessionOperation(sessions, SessionOperations.Logoff);
        }

        internal void SendSessionMessage(XASession[] sessions, string title, 
            string body, MessageBoxIcon icon, UInt32 timeout)
        {
            // The icon's numeric value is passed unchanged as the IMA message type.
            UInt32 messageType = (UInt32)icon;
            string xmlStr = GetSessionXmlByInputObject(sessions);
            UInt32[] pResults;
            IMAResult result = ImaInterop.Sessions.BatchSessionsOperation(
                (uint)SessionOperations.SendMessage, xmlStr, title, body, messageType, timeout, out pResults);
            // The same XML string passed to IMA is handed to ProcessBatchResults, so results are
            // matched against exactly the sessions that were sent.
            ProcessBatchResults(sessions, xmlStr, result, pResults);
        }

        internal void ConnectSession(string serverName, int sourceSessionId, 
            int targetSessionId, string clientName, ObrotroCredential cred, bool wait)
        {
            // Any domain part is removed from the credential, so only the name after the last
            // backslash is sent.
            string userName = GetShortUserName(cred);
            LocalTrace.TraceInformation("Got a username: " + userName);
            LocalTrace.TraceInformation("Wait is " + wait);
            UInt32 hostId;
            IMAResult result = ImaInterop.ComSrv.GetHostIdByServerName(serverName, out hostId);
            string errorMsg = LocalizedStrings.ServerNameNotFound(serverName);
            if (!Handler.CheckImaError(result, errorMsg, "CouldNotResolveServerNameToUid", serverName))
            {
                return;
            }
            // The password is turned into a byte array for IMA and zeroed with Array.Clear right
            // after the call, which limits how long the plain bytes stay in memory.
            byte[] password = MiscConverter.SecureStringToImaPassword(cred.Password);
            result = ImaInterop.MFSrv.ConnectSession(new HostId(hostId), (uint)targetSessionId,
                (uint)sourceSessionId, userName, clientName, password, wait);
            Array.Clear(password, 0, password.Length);
            Handler.CheckImaError(result, LocalizedStrings.ErrorConnectingSession, 
                "ConnectSessionFailed", userName);
        }

        #endregion
        
        #region Non-Public Methods

        private void GetSessionsOnHost(HostId hostId, string browserName, int[] sessionId)
        {
            BasicSessionInfo[] imaSessions;
            bool foundMatchingSessionId = false;
            if (!Handler.CheckImaError(ImaInterop.Sessions.EnumServerBasicSessions(hostId, out imaSessions),
                    LocalizedStrings.ErrorEnumeratingServerSessions, "EnumServerBasicSessions", hostId))
            {
                return;
            }
            foreach (BasicSessionInfo imaSession in imaSessions)
            {
                if (MatchesSessionId(imaSession.SessionId, sessionId))
                {
                    // An empty browser name matches any session; otherwise the launched browser
                    // name must match, ignoring case.
                    if (String.IsNullOrEmpty(browserName) ||
                        (String.Equals(browserName, imaSession.LaunchedBrowserName, StringComparison.OrdinalIgnoreCase)))
                    {
                        XASession session = SessionConverter.ToXASession(imaSession, Detailed, Handler);
                        Add(session);
                        foundMatchingSessionId = true;
                    }
                }
            }
            // A session whose ID matches but whose browser name does not is not counted as found,
            // so both errors can be recorded in one call.
            if (!foundMatchingSessionId && sessionId != null)
            {
                Handler.AddError(LocalizedStrings.SessionSpecifiedNotFound,
                    "SessionIdNotFound", ImaUtil.ImaResultEntryNotFound, sessionId);
            }
            if (!foundMatchingSessionId && !String.IsNullOrEmpty(browserName))
            {
                Handler.AddError(LocalizedStrings.BrowserNameNotFound(browserName),
                    "BrowserNameNotFound", ImaUtil.ImaResultEntryNotFound, browserName);
            }
        }

        private static bool MatchesSessionId(uint id, int[] ids)
        {
            // A null list matches every session; otherwise the unsigned ID is cast to int and
            // looked up, so ID 3 matches the list {1, 3}.
            return (ids == null) || ids.Contains((int)id);
        }

        private static string GetSessionXmlByInputObject(XASession[] sessions)
        {
            if (sessions == null)
            {
                throw new ArgumentNullException("sessions");
            }
            StringBuilder strBldr = new StringBuilder();
            TextWriter stringWriter = new StringWriter(strBldr, CultureInfo.InvariantCulture);
            // The XML goes into strBldr through the StringWriter, and closing the writer flushes
            // it before the builder is read.
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("SessionKeys");
            HashSet<String> serverIdSet = new HashSet<String>();
            foreach (XASession obrotroSession in sessions)
            {
                if (obrotroSession != null)
                {
                    // Sessions are keyed by server name and session ID, for example SRV01:5, so a
                    // session given twice is written once and null entries are skipped.
                    String key = String.Format(CultureInfo.InstalledUICulture, "{0}:{1}", 
                        obrotroSession.ServerName, obrotroSession.SessionId);
                    if (!serverIdSet.Contains(key))
                    {
                        serverIdSet.Add(key);
                        WriteXASessionToXml(writer, obrotroSession);
                    }
                }
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
            return strBldr.ToString();
        }

        private static void WriteXASessionToXml(XmlTextWriter writer, XASession cs)
        {
            writer.WriteStartElement("SessionKey");
            writer.WriteStartElement("ServerKey");
            writer.WriteElementString("ServerName", cs.ServerName);
            writer.WriteEndElement();
            // The ID is formatted with the invariant culture so the number carries no
            // locale-specific formatting.
            writer.WriteElementString("SessionID", cs.SessionId.Value.ToString(CultureInfo.InvariantCulture));
            // The account name is parsed again through XAAccount, and UserName receives that
            // object's AccountName.
            XAAccount acct = new XAAccount(cs.AccountName);
            writer.WriteElementString("UserName", acct.AccountName);
            writer.WriteElementString("ClientName", cs.ClientName);
            writer.WriteEndElement();
        }

        private void ProcessBatchResults(XASession[] obrotroSessions, string xml, 
            IMAResult result, uint[] results)
        {
            string err = LocalizedStrings.NoSessionsProcessed;
            // If the batch as a whole is not accepted, one error carrying the XML is recorded and
            // no per-session codes are examined.
            if (!Handler.CheckImaError(result, err, "BatchOverallError", xml))
            {
                return;
            }
            // An accepted overall result that has no per-session array is treated as an argument
            // error.
            if (results == null)
            {
                throw new ArgumentNullException("results");
            }
            // The sessions written to the XML, in the same order, with duplicates and nulls skipped.
            List<XASession> written = new List<XASession>();
            HashSet<String> keys = new HashSet<String>();
            foreach (XASession s in obrotroSessions)
            {
                // This uses the same key format and culture as GetSessionXmlByInputObject, so
                // written lists exactly the sessions in the XML; changing one requires changing
                // the other.
                if (s != null && keys.Add(String.Format(CultureInfo.InstalledUICulture, "{0}:{1}",
                    s.ServerName, s.SessionId)))
                {
                    written.Add(s);
                }
            }
            int i = 0;
            foreach (uint ret in results)
            {
                // Each result is paired with the session written to the XML at the same index,
                // which assumes the order matches the XML.
                IMAResult innerResult = new IMAResult((int)ret);
                // Each code is wrapped as an IMAResult and checked, so a failed session gets an
                // error naming its ID and server; more codes than written sessions would index
                // past the list.
                err = LocalizedStrings.OneSessionNotProcessed((int)written[i].SessionId, 
                    written[i].ServerName);
                Handler.CheckImaError(innerResult, err, "BatchInnerError", written[i]);
                i++;
            }
        }

        private void DoSessionOperation(XASession[] sessions, SessionOperations op)
        {
            string xml = GetSessionXmlByInputObject(sessions);
            uint[] results;
            // Disconnect and logoff take no message, so an empty title and body and a zero type
            // and timeout are sent.
            string messageTitle = "";
            string messageBody = "";
            IMAResult result = ImaInterop.Sessions.BatchSessionsOperation((uint)op, xml, 
                messageTitle, messageBody, 0, 0, out results);
            ProcessBatchResults(sessions, xml, result, results);
        }

        private static string GetShortUserName(ObrotroCredential credential)
        {
            string userName = credential.UserName;
            int index = userName.LastIndexOf('\\');
            if (index >= 0)
            {
                userName = userName.Substring(index + 1);
            }
            return userName;
        }
        #endregion
    }
}
