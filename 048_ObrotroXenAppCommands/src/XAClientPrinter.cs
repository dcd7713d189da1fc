/*
 * Describes a printer seen on a client, keyed and printed by the client name. The printer, driver,
 * port and downloaded flag are filled from inside the assembly.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAClientPrinter
    {
        #region Constructor(s)

        internal XAClientPrinter()
        {
        }


        /// <summary>
        /// Only the client name comes from the string. Downloaded defaults to false and the other
        /// strings default to null.
        /// </summary>
        public XAClientPrinter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ClientName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ClientName { get; internal set; }
        public string PrinterName { get; internal set; }
        public string DriverName { get; internal set; }
        public string PortName { get; internal set; }
        public bool Downloaded { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ClientName;
        }
        
        #endregion
    }
}
