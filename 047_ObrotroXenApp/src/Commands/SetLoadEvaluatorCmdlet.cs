/*
 * Sets load evaluators picked by name (wildcards allowed) or passed as objects. The new rule
 * values come from the rule parameters of the base class, and this class adds one Enabled switch
 * per rule. The base's BeginProcessingInternal reads those switches once: a switch bound as false
 * puts its rule into RemovedRules, and a switch bound as true changes nothing by itself. Each
 * pipeline record then runs the base's ProcessRecordInternal, which warns about and skips built-in
 * load evaluators and writes the template to the rest.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Changes the description and rules of load evaluators. A rule parameter adds or changes that
    /// rule; its Enabled switch given as false removes it. Built-in load evaluators are not changed.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, ObrotroNouns.LoadEvaluator, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XALoadEvaluator))]
    [Example("C:\\PS>{0} LE1 -CpuUtilization 10,90 -MemoryUsageEnabled:$false", 1)]
    [RelatedLink(typeof(NewLoadEvaluatorCmdlet))]
    [RelatedLink(typeof(GetLoadEvaluatorCmdlet))]
    public class SetLoadEvaluatorCmdlet : SetLoadEvaluatorRuleCmdletBase
    {
        /// <summary>
        /// Stored in the base's InputName. Because of ValueFromPipelineByPropertyName, each piped
        /// object with a LoadEvaluatorName or Name property rebinds it for that record.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] LoadEvaluatorName
        {
            get { return InputName; }
            set { InputName = value; }
        }

        /// <summary>
        /// Stored as InputLoadEvaluator, which the base walks directly on its object path instead
        /// of looking the names up in the farm.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XALoadEvaluator[] InputObject
        {
            get { return InputLoadEvaluator; }
            set { InputLoadEvaluator = value; }
        }

        /// <summary>
        /// Each switch's attribute names only its rule type and no range, so the base only checks
        /// whether it was bound as false. For example, -MemoryUsageEnabled:$false adds MemoryUsage
        /// to RemovedRules, while -MemoryUsageEnabled alone leaves the rule as it is.
        /// </summary>
        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ApplicationUserLoad)]
        public SwitchParameter ApplicationUserLoadEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ContextSwitches)]
        public SwitchParameter ContextSwitchesEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.CpuUtilization)]
        public SwitchParameter CpuUtilizationEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.DiskDataIO)]
        public SwitchParameter DiskDataIOEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.DiskOperations)]
        public SwitchParameter DiskOperationsEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.IPRange)]
        public SwitchParameter IPRangesEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.LoadThrottling)]
        public SwitchParameter LoadThrottlingEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.MemoryUsage)]
        public SwitchParameter MemoryUsageEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.PageFaults)]
        public SwitchParameter PageFaultsEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.PageSwaps)]
        public SwitchParameter PageSwapsEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.Scheduling)]
        public SwitchParameter ScheduleEnabled { get; set; }

        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ServerUserLoad)]
        public SwitchParameter ServerUserLoadEnabled { get; set; }

        /// <summary>
        /// Kept in InputPassThru; the changed load evaluators are written only when it is set and
        /// the write reported no errors.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }
}
