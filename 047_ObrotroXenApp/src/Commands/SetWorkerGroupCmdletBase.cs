using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that create or change worker groups from the WorkerGroup template.
    /// IsAddCmdlet selects create instead of change.
    /// </summary>
    public abstract class SetWorkerGroupCmdletBase : GetWorkerGroupCmdletBase
    {
        protected SetWorkerGroupCmdletBase()
        {
            WorkerGroup = new XAWorkerGroup();
        }

        #region Virtual properties
        protected virtual bool IsAddCmdlet { get { return false; } }
        #endregion

        #region Properties to hold data from cmdlet parameters
        internal XAWorkerGroup WorkerGroup { get; private set; }

        internal string[] InputName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        internal XAWorkerGroup[] InputWorkerGroup
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// The account used to read the OUs and server groups of the worker group.
        /// </summary>
        internal PSCredential InputCredential { get; set; }

        internal bool InputForce { get; set; }

        internal bool InputPassThru { get; set; }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IWorkerGroupTasks>();
            var taskParams = new WorkerGroupTaskParams { ParameterSetName = ParameterSetName, Template = WorkerGroup, Force = InputForce };
            if (IsAddCmdlet)
            {
                if (!ShouldProcess(WorkerGroup.WorkerGroupName))
                    return;
                taskParams.Names = new string[] { WorkerGroup.WorkerGroupName };
            }
            else
            {
                taskParams.Names = EnumShouldProcessWorkerGroups().ToArray();
                if (taskParams.Names.Length == 0)
                    return;
            }
            if (InputCredential != null)
                taskParams.Credential = DataConverter.ToObrotroCredential(InputCredential);

            TaskResults results = IsAddCmdlet ? conn.NewWorkerGroup(taskParams) : conn.SetWorkerGroup(taskParams);
            // New commands always write the created worker group; the others only with PassThru.
            if (CheckImaError(results.ErrorItems) && (IsAddCmdlet || InputPassThru))
                WriteObject(GetWorkerGroupByName(results.PassthruItems, conn, this), true);
        }
        #endregion
    }
}
