using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// Specifies a load evaluator rule by range.
	/// </summary>
	public class LoadEvaluatorRuleByRange : LoadEvaluatorRuleByHighValue
	{
		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByRange class with the default property values.
		/// </summary>
		internal LoadEvaluatorRuleByRange()
		{
		}

		/// <summary>
		/// Create a new instance of the LoadEvaluatorRuleByRange class from a string representation.
		/// </summary>
		/// <param name="str">A string representation of a load evaluator rule by range.</param>
		public LoadEvaluatorRuleByRange(string str)
		{
			if (string.IsNullOrEmpty(str))
			    throw new ArgumentNullException("str");

            // Empty pieces are dropped and exactly two are required, so "10-20" gives Low 10 and
            // High 20, and a minus sign is read as a separator, not a sign.
            string[] strs = str.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
			if (strs.Length != 2)
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");

			// int.Parse throws on non-numeric text or values outside the int range.
			Low = int.Parse(strs[0], CultureInfo.CurrentUICulture);
			High = int.Parse(strs[1], CultureInfo.CurrentUICulture);
		}

		#region Public Properties

		/// <summary>
		/// The lower bound of the range.
		/// </summary>
		public int Low { get; internal set; }

		#endregion


		#region Public Methods

		/// <summary>
		/// Provides a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			// Produces the "Low-High" shape the string constructor parses. High comes from the
			// base class.
			return string.Format(CultureInfo.CurrentUICulture, "{0}-{1}",
				Low, High);
		}

		#endregion
	}
}
