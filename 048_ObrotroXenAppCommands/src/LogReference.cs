/*
 * Describes a reference type together with the items added to it and removed from it. Only the
 * type is set by the public constructor.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class LogReference
    {
        #region Constructor(s)

        internal LogReference()
        {
        }


        /// <summary>
        /// Rejects null or empty text. Added and Removed start as null, not as empty arrays, so
        /// readers must check them before enumerating.
        /// </summary>
        public LogReference(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ReferenceType = str;
        }
        #endregion

        #region Public Instance Properties

        public string ReferenceType { get; internal set; }
        public string[] Added { get; internal set; }
        public string[] Removed { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ReferenceType;
        }
        
        #endregion
    }
}
