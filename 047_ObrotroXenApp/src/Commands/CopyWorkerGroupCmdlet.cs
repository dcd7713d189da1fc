using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Copies worker groups, with their servers, server groups and directory units, into new
    /// worker groups whose names are made unique in the farm, and writes the copies.
    /// </summary>
    [Cmdlet(VerbsCommon.Copy, ObrotroNouns.WorkerGroup, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAWorkerGroup))]
    [Example("C:\\PS>{0} WG-Office", 1)]
    [RelatedLink(typeof(NewWorkerGroupCmdlet))]
    [RelatedLink(typeof(GetWorkerGroupCmdlet))]
    public class CopyWorkerGroupCmdlet : GetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = ObrotroParameterSets.Name)]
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

        /// <summary>
        /// The folder of the copy; by default the folder of the worker group copied.
        /// </summary>
        [Parameter(Position = 1)]
        [ValidateNotNullOrEmpty]
        public string FolderPath { get; set; }

        protected override void ProcessRecordInternal()
        {
            IWorkerGroupTasks conn = GetService<IWorkerGroupTasks>();
            // The copy is made from the whole worker group, so the groups are always read.
            foreach (XAWorkerGroup wg in EnumWorkerGroups(this, ParameterSetName))
            {
                if (!ShouldProcess(wg.WorkerGroupName))
                {
                    continue;
                }
                if (FolderPath != null)
                {
                    wg.FolderPath = FolderPath;
                }
                // The service renames the template to a free name; the group copied is named only
                // in its messages.
                WorkerGroupTaskParams parameters = new WorkerGroupTaskParams
                {
                    ParameterSetName = ParameterSetName,
                    Names = new string[] { wg.WorkerGroupName },
                    Template = wg,
                };
                TaskResults results = conn.DuplicateWorkerGroup(parameters);
                if (CheckImaError(results.ErrorItems))
                {
                    WriteObject(GetWorkerGroupByName(results.PassthruItems, conn, this), true);
                }
            }
        }
    }
}
