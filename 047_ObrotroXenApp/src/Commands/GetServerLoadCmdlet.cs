/*
 * Reads the load of servers through the server service. ServerName is optional here, and leaving
 * it out skips the server lookup entirely.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the load of servers; without names, the load of every server of the farm.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ServerLoad, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAServerLoad))]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(GetServerCmdlet))]
    [RelatedLink(typeof(GetLoadEvaluatorCmdlet))]
    public class GetServerLoadCmdlet : GetServerCmdletBase
    {
        /// <summary>
        /// Not mandatory, so the cmdlet runs with no arguments; a null value then means that no
        /// names were given to ProcessRecordInternal.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        protected override void ProcessRecordInternal()
        {
            // No names asks the service for the whole farm in one query.
            ServerTaskParams parameters = new ServerTaskParams { ParameterSetName = ObrotroParameterSets.Name };
            // The list is filled only when names were bound or objects were given. For example,
            // "XA*" resolves through EnumServers to XA01 and XA02, while no names leaves Servers
            // unset.
            if (ServerName != null || ParameterSetName == ObrotroParameterSets.Object)
            {
                parameters.Servers = EnumServers().Select(server => server.ServerName).ToArray();
            }
            // The request always uses the name set, because object input has been reduced to names
            // by this point.
            GetServerLoadResults results = GetService<IServerTasks>().GetServerLoad(parameters);
            CheckImaError(results.ErrorItems);
            WriteObject(results.ServerLoads, true);
        }
    }
}
