using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;

using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Connects a session to another XenApp session running in a different client display resolution.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ConnectXASessionByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public ConnectXASessionByName(int? TargetSessionId, string ClientName, PSCredential Credential)
        {
            this.TargetSessionId = TargetSessionId;
            this.ClientName = ClientName;
            this.Credential = Credential;
        }

        private string _ServerName;
        private bool _ServerName_set;

        /// <summary>
        /// Specifies a XenApp server. If you do not specify a XenApp server, the cmdlet will attempt to connect to the local server.
        /// </summary>
        public string ServerName { get { return _ServerName; } set { _ServerName_set = true; _ServerName = value; } }

        private int? _SourceSessionId;
        private bool _SourceSessionId_set;

        /// <summary>
        /// Specifies a source session ID. If you do not specify a session ID, the cmdlet attempts to connect to the source session.
        /// </summary>
        public int? SourceSessionId { get { return _SourceSessionId; } set { _SourceSessionId_set = true; _SourceSessionId = value; } }

        private int? _TargetSessionId;
        private bool _TargetSessionId_set;

        /// <summary>
        /// Specifies a target session ID.
        /// </summary>
        public int? TargetSessionId { get { return _TargetSessionId; } set { _TargetSessionId_set = true; _TargetSessionId = value; } }

        private string _ClientName;
        private bool _ClientName_set;

        /// <summary>
        /// Specifies the name of the client.
        /// </summary>
        public string ClientName { get { return _ClientName; } set { _ClientName_set = true; _ClientName = value; } }

        private PSCredential _Credential;
        private bool _Credential_set;

        /// <summary>
        /// Specifies the credentials that this cmdlet uses when connecting to a XenApp server, including the domain and user name. Valid values for this parameter include instances of the PSCredential class returned by the Get-Credential cmdlet or a string that uses an appropriate format. If you do not specify this parameter, the cmdlet will connect as the current user.
        /// </summary>
        public PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }

        private bool? _Wait;
        private bool _Wait_set;

        /// <summary>
        /// Indicates that cmdlet will wait until the session disconnects before exiting, or wait until the pipeline stops (Ctrl-C).
        /// </summary>
        public bool? Wait { get { return _Wait; } set { _Wait_set = true; _Wait = value; } }
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var c = new System.Management.Automation.Runspaces.Command("Connect-XASession");
                if (_ServerName_set)
                {
                    c.Parameters.Add("ServerName", ServerName);
                }
                if (_SourceSessionId_set)
                {
                    c.Parameters.Add("SourceSessionId", SourceSessionId);
                }
                if (_TargetSessionId_set)
                {
                    c.Parameters.Add("TargetSessionId", TargetSessionId);
                }
                if (_ClientName_set)
                {
                    c.Parameters.Add("ClientName", ClientName);
                }
                if (_Credential_set)
                {
                    c.Parameters.Add("Credential", Credential);
                }
                if (_Wait_set)
                {
                    c.Parameters.Add("Wait", Wait);
                }
                AddCommonParameters(c);
                return c;
            }
        }

        /// <summary>
        /// Parses the output from the cmdlet.
        /// </summary>
        public new IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
}
