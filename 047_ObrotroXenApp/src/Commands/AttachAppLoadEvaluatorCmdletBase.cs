/*
 * Provides shared record processing for cmdlets that attach or clear an application load
 * evaluator, routing by parameter set. The Name set goes straight to
 * AttachOrClearLoadEvaluatorByName. The Object set passes the application objects to
 * AttachOrClearApplicationLoadEvaluators. Any other set rewrites InputParams.Name from the
 * objects' browser names and then reuses the by-name route. Results are written enumerated.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.XenApp.Service;
    

    /// <summary>
    /// The base for Cmdlets that deals with attaching a load evaluator rule to an existing XenApp application
    /// </summary>
    public class AttachAppLoadEvaluatorCmdletBase : SetAppLoadEvaluatorCmdletBase
    {
        protected override void ProcessRecordInternal()
        {
            // The mode that is passed to the by-name helper in both by-name routes below.
            var action = ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Attach;
            if (ParameterSetName == ObrotroParameterSets.Name)
            {
                // Passing true to WriteObject enumerates the returned collection, so each item
                // reaches the pipeline separately.
                WriteObject(SetAppLoadEvaluatorCmdletBase.AttachOrClearLoadEvaluatorByName(this, GetActionName(ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Attach), action), true);
            } else {
                // A null or empty InputApp writes nothing and ends this record early, before
                // either object-based branch runs.
                if (this.InputParams.InputApp == null || this.InputParams.InputApp.Length == 0)
                    return;

                if (ParameterSetName == ObrotroParameterSets.Object)
                {
                    WriteObject(SetAppLoadEvaluatorCmdletBase.AttachOrClearApplicationLoadEvaluators(this.InputParams.InputApp, this), true);

                } else {
                    // For example, two input applications with browser names "A" and "B" overwrite
                    // InputParams.Name with ["A","B"], so the by-name helper works on exactly
                    // those applications.
                    InputParams.Name = (from app in this.InputParams.InputApp
                        select app.BrowserName).ToArray();
                    WriteObject(SetAppLoadEvaluatorCmdletBase.AttachOrClearLoadEvaluatorByName(this, GetActionName(ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Attach), action), true);
                }
            }
        }

        /// <summary>
        /// Processes the end.
        /// </summary>
        protected override void EndProcessingInternal()
        {
            // Only forwards to the base; no extra end-of-pipeline work is done here.
            base.EndProcessingInternal();
        }
    }
}
