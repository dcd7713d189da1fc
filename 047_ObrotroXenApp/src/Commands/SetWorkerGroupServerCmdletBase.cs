/*
 * Adds servers to or removes servers from the worker groups chosen by the inherited enumeration,
 * then optionally writes out the affected groups. Derived classes choose the direction through
 * IsAddCmdlet and set Template and the optional credential before ProcessRecordInternal runs. The
 * confirmed keys, the template and the credential all go in one service request.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for cmdlets that add servers to or remove servers from worker groups.
    /// </summary>
    public abstract class SetWorkerGroupServerCmdletBase : GetWorkerGroupCmdletBase
    {
        #region Internal properties

        internal bool InputPassThru { get; set; }

        internal XAWorkerGroup Template { get; set; }

        protected abstract bool IsAddCmdlet { get; }

        internal bool IsPassThru 
        { 
            get 
            { 
                // Add cmdlets always pass output through; remove cmdlets do so only when
                // InputPassThru is set.
                return this.IsAddCmdlet || this.InputPassThru; 
            } 
        }
        internal PSCredential InputCredential { get; set; }
        
        #endregion

        #region Protected methods

        #region Constructors

        protected SetWorkerGroupServerCmdletBase()
        {
            // Template starts as an empty group so it is not null when passed to the service.
            this.Template = new XAWorkerGroup();
        }

        #endregion

        /// <summary>
        /// Invoke the task. It is the Cmdlet's duty to call this method in
        /// CmdletBase.ProcessRecord() to execute the main logic.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IWorkerGroupTasks conn = this.GetService<IWorkerGroupTasks>();
            WorkerGroupTaskParams input = new WorkerGroupTaskParams()
            {
                ParameterSetName = this.ParameterSetName,
                Names = this.EnumShouldProcessWorkerGroups().ToArray(),
            };
            // When every confirmation is declined, the array is empty and the service is never
            // called.
            if (input.Names.Length == 0)
            {
                return; // No valid WorkerGroup to process.
            }
            input.Template = Template;
            if (InputCredential != null)
            {
                input.Credential = DataConverter.ToObrotroCredential(InputCredential);
            }

            TaskResults results;

            if (this.IsAddCmdlet)
            {
                results = conn.AddWorkerGroupServer(input);
            }
            else
            {
                results = conn.RemoveWorkerGroupServer(input);
            }

            this.CheckImaError(results.ErrorItems);

            if (this.IsPassThru)
            {
                // Items returned as PassthruItems are looked up again by name. The array is
                // written enumerated, so each group becomes a separate pipeline object, and a null
                // or empty PassthruItems writes nothing.
                this.WriteObject(GetWorkerGroupCmdletBase.GetWorkerGroupByName(results.PassthruItems, conn, this), true);
            }
        }

        #endregion
    }
}
