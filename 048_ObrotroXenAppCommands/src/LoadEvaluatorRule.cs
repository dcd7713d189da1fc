/*
 * Gives rule types value equality by comparing their ToString text without regard to case, so each
 * subclass's text form decides both equality and hashing.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public abstract class LoadEvaluatorRule
    {
        #region Public Instance Methods - Overrides

        public override bool Equals(object obj)
        {
            return obj != null && ToString().Equals(obj.ToString(), StringComparison.OrdinalIgnoreCase);
        }


        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
        }
        
        #endregion
    }
}
