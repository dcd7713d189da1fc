/*
 * Describes an address range with its subnet mask and the servers using it. Each server is a
 * VirtualIPRangeServer "server:count" pair.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAVirtualIPRange
    {
        #region Constructor(s)

        internal XAVirtualIPRange()
        {
        }


        /// <summary>
        /// The whole string becomes IPRange with no address validation. SubnetMask and Servers stay
        /// null until they are assigned inside the assembly.
        /// </summary>
        public XAVirtualIPRange(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            IPRange = str;
        }
        #endregion

        #region Public Instance Properties

        public string IPRange { get; internal set; }
        public string SubnetMask { get; internal set; }
        public VirtualIPRangeServer[] Servers { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return IPRange;
        }
        
        #endregion
    }
}
