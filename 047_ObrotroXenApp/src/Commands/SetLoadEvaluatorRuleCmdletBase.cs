/*
 * Maps every rule parameter straight onto the shared LoadEvaluator template, so the getters read
 * back what was bound and the template is what SetLoadEvaluatorCmdletBase later sends.
 * BeginProcessingInternal first requires ApplicationUserLoad and ApplicationBrowserName to be
 * given together. It then reflects over the concrete type's public properties to find those marked
 * with a rule, turns false switches into RemovedRules and range-checks numeric values. Each failed
 * check goes through ThrowArgumentError with its own error id.
 */
using System;
using System.Management.Automation;
using System.Reflection;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for the commands that write the rules of a load evaluator: each rule parameter fills
    /// the LoadEvaluator template and is marked with its rule and the range of its values, which
    /// are checked before any record is processed. A rule switch given as false removes the rule.
    /// </summary>
    public abstract class SetLoadEvaluatorRuleCmdletBase : SetLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// Shape check only: one or two digits for the hour and two for the minutes, on both sides
        /// of a dash. "8:00-17:30" passes; "8-17" and "08:00 - 17:30" do not. PowerShell applies it
        /// to each string of the array.
        /// </summary>
        private const string SchedulePattern = @"^\d{1,2}:\d{2}-\d{1,2}:\d{2}$";

        /// <summary>
        /// Description has no rule attribute, so BeginProcessingInternal neither checks it nor can
        /// remove it.
        /// </summary>
        [Parameter]
        public string Description { get => LoadEvaluator.Description; set => LoadEvaluator.Description = value; }

        /// <summary>
        /// The number of sessions of ApplicationBrowserName at which the server reports full load.
        /// </summary>
        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ApplicationUserLoad, 0, ushort.MaxValue)]
        public int? ApplicationUserLoad { get => LoadEvaluator.ApplicationUserLoad; set => LoadEvaluator.ApplicationUserLoad = value; }

        /// <summary>
        /// Must be given together with ApplicationUserLoad; BeginProcessingInternal checks the
        /// pairing.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public string ApplicationBrowserName { get => LoadEvaluator.ApplicationBrowserName; set => LoadEvaluator.ApplicationBrowserName = value; }

        /// <summary>
        /// The range rules take two values: no load and full load.
        /// </summary>
        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ContextSwitches, 0, int.MaxValue)]
        public int[] ContextSwitches { get => LoadEvaluator.ContextSwitches; set => LoadEvaluator.ContextSwitches = value; }

        /// <summary>
        /// Both values must lie within 0 to 100, and the second may not be below the first. 10,90
        /// and 50,50 pass; 10,120 and 90,10 are refused.
        /// </summary>
        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.CpuUtilization, 0, 100)]
        public int[] CpuUtilization { get => LoadEvaluator.CpuUtilization; set => LoadEvaluator.CpuUtilization = value; }

        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.DiskDataIO, 0, int.MaxValue)]
        public int[] DiskDataIO { get => LoadEvaluator.DiskDataIO; set => LoadEvaluator.DiskDataIO = value; }

        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.DiskOperations, 0, int.MaxValue)]
        public int[] DiskOperations { get => LoadEvaluator.DiskOperations; set => LoadEvaluator.DiskOperations = value; }

        /// <summary>
        /// IPRanges, IPRangesAllowed and LoadThrottling have no rule attribute, so only their
        /// parameter validation applies to them.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public string[] IPRanges { get => LoadEvaluator.IPRanges; set => LoadEvaluator.IPRanges = value; }

        [Parameter]
        public bool? IPRangesAllowed { get => LoadEvaluator.IPRangesAllowed; set => LoadEvaluator.IPRangesAllowed = value; }

        [Parameter]
        public LogOnImpact? LoadThrottling { get => LoadEvaluator.LoadThrottling; set => LoadEvaluator.LoadThrottling = value; }

        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.MemoryUsage, 0, 100)]
        public int[] MemoryUsage { get => LoadEvaluator.MemoryUsage; set => LoadEvaluator.MemoryUsage = value; }

        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.PageFaults, 0, int.MaxValue)]
        public int[] PageFaults { get => LoadEvaluator.PageFaults; set => LoadEvaluator.PageFaults = value; }

        [Parameter]
        [ValidateCount(2, 2)]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.PageSwaps, 0, int.MaxValue)]
        public int[] PageSwaps { get => LoadEvaluator.PageSwaps; set => LoadEvaluator.PageSwaps = value; }

        /// <summary>
        /// The schedule of a day is a list of "HH:MM-HH:MM" intervals.
        /// </summary>
        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] MondaySchedule { get => LoadEvaluator.MondaySchedule; set => LoadEvaluator.MondaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] TuesdaySchedule { get => LoadEvaluator.TuesdaySchedule; set => LoadEvaluator.TuesdaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] WednesdaySchedule { get => LoadEvaluator.WednesdaySchedule; set => LoadEvaluator.WednesdaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] ThursdaySchedule { get => LoadEvaluator.ThursdaySchedule; set => LoadEvaluator.ThursdaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] FridaySchedule { get => LoadEvaluator.FridaySchedule; set => LoadEvaluator.FridaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] SaturdaySchedule { get => LoadEvaluator.SaturdaySchedule; set => LoadEvaluator.SaturdaySchedule = value; }

        [Parameter]
        [ValidatePattern(SchedulePattern)]
        public string[] SundaySchedule { get => LoadEvaluator.SundaySchedule; set => LoadEvaluator.SundaySchedule = value; }

        /// <summary>
        /// The number of sessions at which the server reports full load.
        /// </summary>
        [Parameter]
        [LoadEvaluatorRule(LoadEvaluatorRuleType.ServerUserLoad, 0, ushort.MaxValue)]
        public int? ServerUserLoad { get => LoadEvaluator.ServerUserLoad; set => LoadEvaluator.ServerUserLoad = value; }

        protected override void BeginProcessingInternal()
        {
            // The application rule needs both the application and its load.
            if ((ApplicationUserLoad == null) != (ApplicationBrowserName == null))
            {
                // Example: -ApplicationUserLoad 50 without -ApplicationBrowserName trips this, and
                // so does the name alone; leaving out both passes.
                ThrowArgumentError(LocalizedStrings.ErrorInvalidSettingForAppUserLoad, "InvalidSettingForAppUserLoad", null);
            }
            // GetType() returns the concrete cmdlet type, so rule properties declared on derived
            // classes, such as the Enabled switches, are found as well.
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Passing true for inherit also finds the attribute when it is declared on an
                // overridden base property.
                var rule = (LoadEvaluatorRuleAttribute)Attribute.GetCustomAttribute(property, typeof(LoadEvaluatorRuleAttribute), true);
                object value;
                // Only parameters that were actually bound are checked. BoundParameters is keyed
                // by the parameter name, which equals the property name here, and a bound null is
                // skipped like an absent parameter.
                if (rule == null || !MyInvocation.BoundParameters.TryGetValue(property.Name, out value) || value == null)
                {
                    continue;
                }
                // Switches carry no range; a switch bound as true is accepted and changes nothing
                // here.
                if (value is SwitchParameter)
                {
                    if (!((SwitchParameter)value).IsPresent)
                    {
                        // RemovedRules goes to WriteLoadEvaluator as the list of rules to take off
                        // the load evaluators.
                        RemovedRules.Add(rule.Rule);
                    }
                    continue;
                }
                // Range rules arrive as int[]. The single-value rules ApplicationUserLoad and
                // ServerUserLoad arrive as a boxed int and are wrapped in a one-element array, so
                // one loop checks both kinds.
                int[] values = value as int[] ?? new int[] { (int)value };
                foreach (int item in values)
                {
                    // Bounds are inclusive: for ServerUserLoad, 0 and 65535 pass, while -1 and
                    // 65536 fail.
                    if (item < rule.Min || item > rule.Max)
                    {
                        ThrowArgumentError(LocalizedStrings.ErrorInvalidRangeForRule(property.Name, rule.Min.Value, rule.Max.Value), "InvalidRangeForRule", property.Name);
                    }
                }
                // The order check applies only to two-value rules. Equal values pass, since only a
                // second value strictly below the first is refused.
                if (values.Length == 2 && values[1] < values[0])
                {
                    ThrowArgumentError(LocalizedStrings.ErrorInvalidRangeOrderForRule(property.Name), "InvalidRangeOrderForRule", property.Name);
                }
            }
        }
    }
}
