/*
 * Holds a server's byte counters before and after compression or expansion. It is keyed and
 * printed by server name.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAServerCounter
    {
        #region Constructor(s)

        internal XAServerCounter()
        {
        }


        /// <summary>
        /// Only the server name comes from the string. The four counters are plain long values, so
        /// an unset counter reads 0 and cannot be told apart from a real zero.
        /// </summary>
        public XAServerCounter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ServerName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ServerName { get; internal set; }
        public long BytesSentPreCompression { get; internal set; }
        public long BytesSentPostCompression { get; internal set; }
        public long BytesReceivedPreExpansion { get; internal set; }
        public long BytesReceivedPostExpansion { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ServerName;
        }
        
        #endregion
    }
}
