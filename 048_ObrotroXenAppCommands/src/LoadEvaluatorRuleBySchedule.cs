using System;
using System.Linq;

namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// Specifies a load evaluator rule by schedule.
	/// </summary>
	public class LoadEvaluatorRuleBySchedule : LoadEvaluatorRule
	{
		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleBySchedule class with the default property values.
		/// </summary>
		internal LoadEvaluatorRuleBySchedule()
		{
		}

		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleBySchedule class from a string representation.
		/// </summary>
		/// <param name="str">A string representation of a load evaluator rule by schedule.</param>
        public LoadEvaluatorRuleBySchedule(string str)
		{
			if (string.IsNullOrEmpty(str))
				throw new ArgumentNullException("str");

			// Empty entries are dropped, so "a,,b" gives two intervals. A malformed part makes
			// ScheduleInterval throw, which fails the whole rule.
			var parts = str.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			Schedules = parts.Select(part => new ScheduleInterval(part)).ToArray();
		}

		#region Public Properties

		/// <summary>
		/// The schedule this rule applies to.
		/// </summary>
		public ScheduleInterval[] Schedules { get; internal set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Provides a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			// A default-constructed instance has no schedules and formats as null.
			if (Schedules == null)
				return null;

			var parts = Schedules.Select(sched => sched.ToString()).ToArray();

			return string.Join(", ", parts);
		}

		#endregion
	}
}
