using System.Collections.Generic;
using System.Globalization;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that work on sessions, selected by server and session id
    /// or as the session objects given.
    /// </summary>
    public abstract class SessionCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetSessionParams Input
        {
            get { return this.input; }
        }

        /// <summary>
        /// What the command does to the sessions; the base sends them a message.
        /// </summary>
        internal virtual SessionOperations SessionOperation
        {
            get { return SessionOperations.SendMessage; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XASession> EnumSessions(IErrorHandler handler, string parameterSet)
        {
            ISessionTasks conn = this.GetService<ISessionTasks>();
            this.Input.ParameterSetName = parameterSet;
            GetSessionResults results = conn.GetSession(this.Input);
            handler.CheckImaError(results.ErrorItems);
            return results.Sessions;
        }

        /// <summary>
        /// The sessions that ShouldProcess confirms.
        /// </summary>
        internal IEnumerable<XASession> EnumShouldProcessSessions()
        {
            foreach (XASession session in this.EnumSessions())
            {
                int id = session.SessionId ?? -1;
                string target = this.SessionOperation == SessionOperations.SendMessage
                    ? LocalizedStrings.ShouldProcessSession(id, session.ServerName, session.SessionName)
                    : string.Format(CultureInfo.CurrentCulture, "{0} ({1}, {2})", id, session.ServerName, session.SessionName);
                if (this.ShouldProcess(target))
                {
                    this.WriteVerbose(LocalizedStrings.ProcessingSession(id, session.ServerName, session.SessionName));
                    yield return session;
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the session list based on the parameters given. Objects piped in are taken as
        /// they are.
        /// </summary>
        protected IEnumerable<XASession> EnumSessions()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.Input.InputObject;
            }
            return this.EnumSessions(this, this.ParameterSetName);
        }

        #endregion

        #region Private fields

        private GetSessionParams input = new GetSessionParams();

        #endregion
    }
}
