/*
 * Creates one load evaluator named by LoadEvaluatorName from the LoadEvaluator template, which the
 * inherited rule parameters fill. After confirmation, the template goes to the load evaluator
 * service as a single-name request. When no errors come back, the new evaluator is read back by
 * the names the service returns and written.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Creates a load evaluator with the rules given (at least one) and writes it.
    /// </summary>
    [Cmdlet(VerbsCommon.New, ObrotroNouns.LoadEvaluator, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XALoadEvaluator))]
    [Example("C:\\PS>{0} LE1 -CpuUtilization 10,90", 1)]
    [RelatedLink(typeof(SetLoadEvaluatorCmdlet))]
    [RelatedLink(typeof(GetLoadEvaluatorCmdlet))]
    public class NewLoadEvaluatorCmdlet : SetLoadEvaluatorRuleCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string LoadEvaluatorName
        {
            // The name lives on the template itself, so the name and the rule settings travel
            // together as Template.
            get { return LoadEvaluator.LoadEvaluatorName; }
            set { LoadEvaluator.LoadEvaluatorName = value; }
        }

        protected override void ProcessRecordInternal()
        {
            WriteVerbose(LocalizedStrings.ProcessingNewLoadEvaluatorName(LoadEvaluatorName));
            // Under WhatIf or a declined confirmation nothing is sent and nothing is written.
            if (!ShouldProcess(LoadEvaluatorName))
            {
                return;
            }
            ILoadEvaluatorTasks conn = GetService<ILoadEvaluatorTasks>();
            var parameters = new LoadEvaluatorTaskParams
            {
                ParameterSetName = ParameterSetName,
                Names = new string[] { LoadEvaluatorName },
                Template = LoadEvaluator,
                RemovedRules = new LoadEvaluatorRuleType[0],
            };
            TaskResults results = conn.NewLoadEvaluator(parameters);
            // CheckImaError returns true only when no errors were reported; only then is the
            // evaluator read back and written.
            if (CheckImaError(results.ErrorItems))
            {
                WriteObject(GetLoadEvaluatorByName(results.PassthruItems, conn, this), true);
            }
        }
    }
}
