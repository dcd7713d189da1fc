/*
 * Holds one integer threshold that is parsed from and printed as plain text. Since equality comes
 * from the base class, two instances are equal when their High values print the same.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class LoadEvaluatorRuleByHighValue : LoadEvaluatorRule
    {
        #region Constructor(s)

        internal LoadEvaluatorRuleByHighValue()
        {
        }


        /// <summary>
        /// Null or empty text throws ArgumentNullException. Otherwise the whole string must parse
        /// as an integer under the current UI culture, or int.Parse throws.
        /// </summary>
        public LoadEvaluatorRuleByHighValue(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            High = int.Parse(str, CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Public Instance Properties

        public int High { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return High.ToString(CultureInfo.CurrentUICulture);
        }
        
        #endregion
    }
}
