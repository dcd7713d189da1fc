using System;
using System.Globalization;
using System.Linq;
using Obrotro.XenApp.Data;

namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// Specifies a load evaluator rule by specific IP address range.
	/// </summary>
	public class LoadEvaluatorRuleByIPRange : LoadEvaluatorRule
	{
		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByIPRange class with the default property values.
		/// </summary>
		internal LoadEvaluatorRuleByIPRange()
		{
		}

		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByIPRange class from a string representation.
		/// </summary>
		/// <param name="str">A string representation of a load evaluator rule by specific IP address range.</param>
		public LoadEvaluatorRuleByIPRange(string str)
		{
			if (string.IsNullOrEmpty(str))
				throw new ArgumentNullException("str");

			// Exactly two non-empty parts separated by ':' are required, so "Allowed:" with no
			// ranges, or a range that itself contains a colon, is rejected.
			string[] strs = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			if (strs.Length != 2)
				throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");

			// Any first part other than the localized Allowed text yields a denied rule, not just
			// the Denied text.
			IsAllowed = strs[0] == Data.LocalizedStrings.Allowed;
			IPRanges = strs[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
		}

		#region Public Properties

		/// <summary>
		/// Whether the IP ranges are allowed or denied.
		/// </summary>
		public bool IsAllowed { get; internal set; }

		/// <summary>
		/// The list of IP ranges being allowed or denied.
		/// </summary>
		public string[] IPRanges { get; internal set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Provides a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			// A default-constructed instance has no ranges and formats as null rather than as an
			// empty rule.
			if (IPRanges == null)
				return null;

			// Uses the same localized words the string constructor compares against, so the output
			// parses back under the same UI culture.
			return string.Format(CultureInfo.CurrentUICulture, "{0}:{1}",
				IsAllowed ? Data.LocalizedStrings.Allowed : Data.LocalizedStrings.Denied,
				string.Join(", ", IPRanges));
		}

		#endregion
	}
}
