/*
 * Describes a program found in a profile, with its default icon, further icons and file types. It
 * is keyed and printed by program name.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public sealed class XAProfileApplication
    {
        #region Constructor(s)

        internal XAProfileApplication()
        {
        }


        /// <summary>
        /// Rejects null or empty names. DefaultIcon, Icons and FileTypes start as null, so callers
        /// must check them before use.
        /// </summary>
        public XAProfileApplication(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ProgramName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ProgramName { get; internal set; }
        /// <summary>
        /// DefaultIcon is a separate reference, and nothing here requires it to be one of the Icons
        /// entries.
        /// </summary>
        public XAIcon DefaultIcon { get; internal set; }
        public XAIcon[] Icons { get; internal set; }
        public XAFileType[] FileTypes { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ProgramName;
        }
        
        #endregion
    }
}
