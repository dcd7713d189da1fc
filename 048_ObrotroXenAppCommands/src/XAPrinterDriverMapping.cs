/*
 * Maps a client driver name to a server driver name for an operating system version and bitness.
 * The client driver name keys it and is its text form.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAPrinterDriverMapping
    {
        #region Constructor(s)

        internal XAPrinterDriverMapping()
        {
        }


        /// <summary>
        /// Only ClientDriverName comes from the string. ServerDriverName, OSVersion and Is64Bit
        /// stay null until they are assigned inside the assembly.
        /// </summary>
        public XAPrinterDriverMapping(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ClientDriverName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ClientDriverName { get; internal set; }
        public string ServerDriverName { get; internal set; }
        public Version OSVersion { get; internal set; }
        public bool? Is64Bit { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ClientDriverName;
        }
        
        #endregion
    }
}
