/*
 * Describes a printer by name, with its driver, server and location. Only the name is taken from
 * the string and returned by ToString.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAPrinter
    {
        #region Constructor(s)

        internal XAPrinter()
        {
        }


        /// <summary>
        /// Null or empty names throw ArgumentNullException. The whole string, including any ':',
        /// becomes PrinterName, since nothing is split here.
        /// </summary>
        public XAPrinter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            PrinterName = str;
        }
        #endregion

        #region Public Instance Properties

        public string PrinterName { get; internal set; }
        public string DriverName { get; internal set; }
        public string ServerName { get; internal set; }
        public string Location { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return PrinterName;
        }
        
        #endregion
    }
}
