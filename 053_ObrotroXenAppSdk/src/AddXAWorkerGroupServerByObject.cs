using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;

using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Adds a Obrotro XenApp Server to a worker group.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAWorkerGroupServerByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAWorkerGroup>
    {
        public AddXAWorkerGroupServerByObject(Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject)
        {
            this.InputObject = InputObject;
        }

        private Obrotro.XenApp.Commands.XAWorkerGroup[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// Specifies a worker group that contains the servers that you want to add.
        /// </summary>
        public Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }

        private string[] _ServerNames;
        private bool _ServerNames_set;

        /// <summary>
        /// Specifies one or more XenApp servers. If you specify more than one server, use commas to separate the names. Do not specify both server names and a server group or organizational unit (OU).
        /// </summary>
        public string[] ServerNames { get { return _ServerNames; } set { _ServerNames_set = true; _ServerNames = value; } }

        private string[] _ServerGroups;
        private bool _ServerGroups_set;

        /// <summary>
        /// Specifies one or more server groups. If you specify more than one server group, use commas to separate the names. Do not specify both a server group and server names or OUs.
        /// </summary>
        public string[] ServerGroups { get { return _ServerGroups; } set { _ServerGroups_set = true; _ServerGroups = value; } }

        private string[] _OUs;
        private bool _OUs_set;

        /// <summary>
        /// Specifies one or more organizational units. If you specify more than one OU, use commas to separate the names. Do not specify both a server group or server names and an OU.
        /// </summary>
        public string[] OUs { get { return _OUs; } set { _OUs_set = true; _OUs = value; } }

        private PSCredential _Credential;
        private bool _Credential_set;

        /// <summary>
        /// Specifies the credentials that this cmdlet uses when connecting to the zone data collector, including the domain and user name. If this parameter is not supplied, the cmdlet attempts to automatically find and use the zone data collector.
        /// </summary>
        public PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var c = new System.Management.Automation.Runspaces.Command("Add-XAWorkerGroupServer");
                if (_InputObject_set)
                {
                    c.Parameters.Add("InputObject", InputObject);
                }
                if (_ServerNames_set)
                {
                    c.Parameters.Add("ServerNames", ServerNames);
                }
                if (_ServerGroups_set)
                {
                    c.Parameters.Add("ServerGroups", ServerGroups);
                }
                if (_OUs_set)
                {
                    c.Parameters.Add("OUs", OUs);
                }
                if (_Credential_set)
                {
                    c.Parameters.Add("Credential", Credential);
                }
                AddCommonParameters(c);
                return c;
            }
        }

        /// <summary>
        /// Parses the output from the cmdlet.
        /// </summary>
        public new IEnumerable<Obrotro.XenApp.Commands.XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if(results!=null){
                foreach(var result in results){
                    var t = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAWorkerGroup>(result);
                    if(t!=null){
                        yield return t;
                    }
                }
            }
        }
    }
}
