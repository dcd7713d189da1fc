/*
 * Describes a health test: the program to run with its arguments, its interval, threshold and
 * timeout, the recovery action and the server. It is keyed and printed by test name.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAHmrTest
    {
        #region Constructor(s)

        internal XAHmrTest()
        {
        }


        /// <summary>
        /// Only TestName comes from the string. The numeric settings are nullable, so a test built
        /// this way has no interval, threshold or timeout until they are assigned inside the
        /// assembly.
        /// </summary>
        public XAHmrTest(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            TestName = str;
        }
        #endregion

        #region Public Instance Properties

        public string TestName { get; internal set; }
        public string Description { get; internal set; }
        public string FilePath { get; internal set; }
        public string Arguments { get; internal set; }
        public int? Interval { get; internal set; }
        public int? Threshold { get; internal set; }
        public int? Timeout { get; internal set; }
        public RecoveryAction? RecoveryAction { get; internal set; }
        public string ServerName { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return TestName;
        }
        
        #endregion
    }
}
