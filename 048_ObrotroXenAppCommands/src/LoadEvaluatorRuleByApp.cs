/*
 * Parses and prints a rule as "high:name", reusing the inherited High number. Because the base
 * class compares ToString text, this format also decides equality.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class LoadEvaluatorRuleByApp : LoadEvaluatorRuleByHighValue
    {
        #region Constructor(s)

        internal LoadEvaluatorRuleByApp()
        {
        }


        /// <summary>
        /// For "80:web", High becomes 80 and BrowserName becomes "web". Empty pieces are dropped
        /// before the two-piece check, so "80::web" is accepted, while "80" or "80:web:x" throws
        /// ArgumentException. A first piece that is not a number makes int.Parse throw.
        /// </summary>
        public LoadEvaluatorRuleByApp(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            var pieces = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length != 2)
            {
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");
            }

            High = int.Parse(pieces[0], CultureInfo.CurrentUICulture);
            BrowserName = pieces[1];
        }
        #endregion

        #region Public Instance Properties

        public string BrowserName { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentUICulture, "{0}:{1}", High, BrowserName);
        }
        
        #endregion
    }
}
