/*
 * Lists the members of worker groups. The base class's EnumWorkerGroups resolves the bound names
 * or worker group objects, and each group is reduced to an identifier. One request to the worker
 * group service then returns the members, which are written out.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the servers, server groups and directory units of worker groups, all of them by
    /// default.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.WorkerGroupServer, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAWorkerGroupServer))]
    [Example("C:\\PS>{0} WG-Office", 1)]
    [RelatedLink(typeof(AddWorkerGroupServerCmdlet))]
    [RelatedLink(typeof(RemoveWorkerGroupServerCmdlet))]
    public class GetWorkerGroupServerCmdlet : GetWorkerGroupCmdletBase
    {
        /// <summary>
        /// Optional, so the cmdlet can run with no worker group name at all; the value goes into
        /// the base class's Input query.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = ObrotroParameterSets.Name)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            WorkerGroupTaskParams parameters = new WorkerGroupTaskParams { ParameterSetName = ParameterSetName };
            // A group's id is sent when it has one, otherwise its name; the request keeps the
            // cmdlet's own parameter set name.
            parameters.Names = EnumWorkerGroups().Select(wg => wg.WorkerGroupId ?? wg.WorkerGroupName).ToArray();
            GetWorkerGroupServerResults results = GetService<IWorkerGroupTasks>().GetWorkerGroupServer(parameters);
            CheckImaError(results.ErrorItems);
            WriteObject(results.WorkerGroupServers, true);
        }
    }
}
