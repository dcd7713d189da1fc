/*
 * Creates one policy or changes the selected ones, in both cases from the shared Policy template,
 * and writes the results back. In create mode the only target is the template's own PolicyName,
 * after a ShouldProcess check. In change mode the targets are the names EnumShouldProcessPolicies
 * yields. An empty selection or a declined ShouldProcess ends the record without calling the
 * service.
 */
using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that create or change load-balancing policies from the Policy template.
    /// IsAddCmdlet selects create instead of change.
    /// </summary>
    public abstract class SetPolicyCmdletBase : GetPolicyCmdletBase
    {
        protected SetPolicyCmdletBase()
        {
            Policy = new XAPolicy();
        }

        #region Virtual properties
        /// <summary>
        /// Overridden by create commands; it decides the target names, which service call is made
        /// and whether output needs PassThru.
        /// </summary>
        protected virtual bool IsAddCmdlet { get { return false; } }
        #endregion

        #region Properties to hold data from cmdlet parameters
        internal XAPolicy Policy { get; private set; }

        internal string[] InputName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        internal XAPolicy[] InputPolicy
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        internal bool InputPassThru { get; set; }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IPolicyTasks>();
            // A new params object is built for each record, but its Template is the same Policy
            // instance every time, holding whatever parameters were bound.
            var taskParams = new PolicyTaskParams { ParameterSetName = ParameterSetName, Template = Policy };
            if (IsAddCmdlet)
            {
                WriteVerbose(LocalizedStrings.ProcessingNewPolicyName(Policy.PolicyName));
                if (!ShouldProcess(Policy.PolicyName))
                    return;
                taskParams.Names = new string[] { Policy.PolicyName };
            }
            else
            {
                taskParams.Names = EnumShouldProcessPolicies().ToArray();
                if (taskParams.Names.Length == 0)
                    return;
            }

            TaskResults results = IsAddCmdlet ? conn.NewPolicy(taskParams) : conn.SetPolicy(taskParams);
            // New commands always write the created policy; the others only with PassThru.
            if (CheckImaError(results.ErrorItems) && (IsAddCmdlet || InputPassThru))
                WriteObject(GetPolicyByName(results.PassthruItems, conn, this), true);
        }
        #endregion
    }
}
