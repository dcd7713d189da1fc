namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents a Load Evaluator rule load.
    /// </summary>
    public class LMRuleLoad
    {
        /// <summary>
        /// Identifies the rule that produced this load.
        /// </summary>
        public uint RuleId { get; set; }
        public uint Load { get; set; }
    }
}
