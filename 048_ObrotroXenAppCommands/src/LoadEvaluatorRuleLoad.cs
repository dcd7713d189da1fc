/*
 * Pairs a rule name with an integer load, parsed from and printed as "name:load". Unlike the
 * evaluator rule types, it keeps reference equality.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class LoadEvaluatorRuleLoad
    {
        #region Constructor(s)

        internal LoadEvaluatorRuleLoad()
        {
        }


        /// <summary>
        /// Empty pieces are dropped before the count check, so "cpu::50" gives ["cpu","50"] and is
        /// accepted, while "cpu:50:x" has three pieces and throws ArgumentException. A name
        /// containing ':' can never be read back from ToString output.
        /// </summary>
        public LoadEvaluatorRuleLoad(string str)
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

            RuleName = pieces[0];
            Load = int.Parse(pieces[1], CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Public Instance Properties

        public string RuleName { get; internal set; }
        public int Load { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentUICulture, "{0}:{1}", RuleName, Load);
        }
        
        #endregion
    }
}
