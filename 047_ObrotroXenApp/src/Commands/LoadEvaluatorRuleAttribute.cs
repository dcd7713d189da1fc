namespace Obrotro.XenApp.Commands
{
    using System;
    using Obrotro.XenApp.Service;

    /// <summary>
    /// Marks a property as holding the settings of a load evaluator rule, with an optional valid range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class LoadEvaluatorRuleAttribute : Attribute
    {
        internal LoadEvaluatorRuleAttribute(LoadEvaluatorRuleType rule)
        {
            this.Rule = rule;
        }

        /// <summary>
        /// Min and Max are set only through this overload, so both are null or both hold values.
        /// </summary>
        internal LoadEvaluatorRuleAttribute(LoadEvaluatorRuleType rule, int min, int max)
            : this(rule)
        {
            this.Min = min;
            this.Max = max;
        }

        internal LoadEvaluatorRuleType Rule { get; private set; }

        /// <summary>
        /// Null means the rule has no range to check against.
        /// </summary>
        internal int? Min { get; private set; }

        internal int? Max { get; private set; }
    }
}
