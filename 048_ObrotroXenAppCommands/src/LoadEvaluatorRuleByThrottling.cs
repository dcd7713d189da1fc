using System;

namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// Specifies a load evaluator rule by throttling.
	/// </summary>
	public class LoadEvaluatorRuleByThrottling : LoadEvaluatorRule
	{
		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByThrottling class with the default property values.
		/// </summary>
		internal LoadEvaluatorRuleByThrottling()
		{
		}

		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByThrottling class from a string representation.
		/// </summary>
		/// <param name="str">A string representation of a load evaluator rule.</param>
		public LoadEvaluatorRuleByThrottling(string str)
		{
			// An empty string is reported as ArgumentNullException, the same as null.
			if (string.IsNullOrEmpty(str))
				throw new ArgumentNullException("str");

			// Enum.Parse is case-sensitive here. It throws ArgumentException for an unknown name,
			// and it accepts a numeric string even when no member has that value.
			ImpactOfLogOns = (LogOnImpact)Enum.Parse(typeof(LogOnImpact), str);
		}

		#region Public Properties

        /// <summary>
        /// Specifies the impact of log on the load evaluator index calculation.
        /// </summary>
		public LogOnImpact ImpactOfLogOns { get; internal set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Provides a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // Gives the member name, which the string constructor parses back, or a number for an
            // undefined value.
            return ImpactOfLogOns.ToString();
        }

		#endregion
	}
}
