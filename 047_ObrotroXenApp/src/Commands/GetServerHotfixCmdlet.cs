/*
 * Lists the hotfixes of servers. The base class's EnumServers turns names or server objects into
 * server records, and their names go into one request to the server service. Every returned hotfix
 * is written to the pipeline.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the hotfixes installed on servers.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ServerHotfix, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAServerHotfix))]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class GetServerHotfixCmdlet : GetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        protected override void ProcessRecordInternal()
        {
            // The cmdlet's own parameter set name is passed on, even though Servers always holds
            // names here.
            ServerTaskParams parameters = new ServerTaskParams { ParameterSetName = ParameterSetName };
            // Names without wildcards become name-only stubs in the base class. A wildcard such as
            // "XA*" is first matched by a server query, for example to XA01 and XA02.
            parameters.Servers = EnumServers().Select(server => server.ServerName).ToArray();
            GetServerHotfixResults results = GetService<IServerTasks>().GetServerHotfix(parameters);
            CheckImaError(results.ErrorItems);
            WriteObject(results.Hotfixes, true);
        }
    }
}
