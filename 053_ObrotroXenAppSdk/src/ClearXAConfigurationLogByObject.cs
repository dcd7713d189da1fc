using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;

using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Clears the contents of the configuration log of a XenApp server farm, and adds a log entry indicating who cleared the log. The zone data collector writes messages to the configuration log when it makes configuration changes to the farm.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ClearXAConfigurationLogByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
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
                var c = new System.Management.Automation.Runspaces.Command("Clear-XAConfigurationLog");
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
        public new IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
}
