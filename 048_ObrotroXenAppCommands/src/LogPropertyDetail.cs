/*
 * Records one changed property with its old and new values. Only the name comes from the string
 * constructor, and the name is also the text form.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class LogPropertyDetail
    {
        #region Constructor(s)

        internal LogPropertyDetail()
        {
        }


        /// <summary>
        /// Null or empty names are rejected. OldValue and NewValue stay null until they are set
        /// from inside the assembly.
        /// </summary>
        public LogPropertyDetail(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            PropertyName = str;
        }
        #endregion

        #region Public Instance Properties

        public string PropertyName{ get; internal set; }
        public string OldValue{ get; internal set; }
        public string NewValue{ get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return PropertyName;
        }
        
        #endregion
    }
}
