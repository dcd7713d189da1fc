/*
 * Defines the Copy-XALoadEvaluator cmdlet, which selects load evaluators by name or as objects
 * through the inherited Input. For each record it resolves ILoadEvaluatorTasks once and enumerates
 * the matching evaluators for the current parameter set. Each evaluator that passes ShouldProcess
 * is written through SetLoadEvaluatorCmdletBase.WriteLoadEvaluator. When that call returns a
 * result, the evaluator is read back with GetLoadEvaluatorByName and written to the pipeline.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Service;

    [Cmdlet(VerbsCommon.Copy, "XALoadEvaluator", DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XALoadEvaluator))]
    public class CopyLoadEvaluatorCmdlet : GetLoadEvaluatorCmdletBase
    {
        #region Cmdlet Parameters

        /// <summary>
        /// Belongs to the default Name set. Pipeline objects bind it through LoadEvaluatorName or
        /// Name, and null or empty names are rejected.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0,
            ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string[] LoadEvaluatorName
        {
            get
            {
                return this.Input.Name;
            }

            set
            {
                this.Input.Name = value;
            }
        }

        /// <summary>
        /// Belongs to the Object set. The evaluators are stored in Input.InputObject for
        /// EnumLoadEvaluators to use.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XALoadEvaluator[] InputObject
        {
            get
            {
                return this.Input.InputObject;
            }

            set
            {
                this.Input.InputObject = value;
            }
        }

        #endregion

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // The same service instance is shared by WriteLoadEvaluator and the read-back lookup
            // for every evaluator in this record.
            var tasks = this.GetService<ILoadEvaluatorTasks>();
            var loadEvaluators = EnumLoadEvaluators(this, ParameterSetName);
            foreach (var loadEvaluator in loadEvaluators)
            {
                // Confirmation is asked per evaluator, so declining one skips only that copy.
                if (!this.ShouldProcess(loadEvaluator.LoadEvaluatorName))
                    continue;

                // Null is passed for the two middle arguments together with true, and the returned
                // value decides whether anything is written.
                var addedApps = SetLoadEvaluatorCmdletBase.WriteLoadEvaluator(loadEvaluator, null, null, true, tasks, this);
                // A null result leaves this evaluator with no output, and the loop goes on to the
                // next one.
                if (addedApps != null)
                {
                    // The evaluator is read back from the service rather than echoing the input,
                    // and true enumerates the lookup result.
                    this.WriteObject(GetLoadEvaluatorByName(addedApps, tasks, this), true);
                }
            }
        }

    }
}
