/*
 * Records whether a printer driver is allowed for an operating system version and bitness. The
 * driver name keys it and is its text form.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAPrinterDriverCompatibility
    {
        #region Constructor(s)

        internal XAPrinterDriverCompatibility()
        {
        }


        /// <summary>
        /// Only the driver name is set here. OSVersion, Is64Bit and Allowed all start as null, so
        /// each can remain unknown.
        /// </summary>
        public XAPrinterDriverCompatibility(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            DriverName = str;
        }
        #endregion

        #region Public Instance Properties

        public string DriverName { get; internal set; }
        public Version OSVersion { get; internal set; }
        public bool? Is64Bit { get; internal set; }
        /// <summary>
        /// Allowed has three states: true, false, or not set.
        /// </summary>
        public bool? Allowed { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return DriverName;
        }
        
        #endregion
    }
}
