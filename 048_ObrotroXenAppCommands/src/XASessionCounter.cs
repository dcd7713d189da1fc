/*
 * Holds one session's traffic, latency and speed counters. The session is identified by
 * "server:sessionId" text, which the constructor parses and ToString rebuilds.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class XASessionCounter
    {
        #region Constructor(s)

        internal XASessionCounter()
        {
        }


        /// <summary>
        /// For "srv1:3", ServerName is "srv1" and SessionId is 3. Empty pieces are dropped first,
        /// so "srv1::3" parses as well. "srv1" or "srv1:3:x" throws ArgumentException, and an id
        /// that is not an integer makes int.Parse throw.
        /// </summary>
        public XASessionCounter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            var pieces = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length != 2)
            {
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");
            }

            ServerName = pieces[0];
            SessionId = int.Parse(pieces[1], CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Public Instance Properties

        /// <summary>
        /// SessionId is nullable even though the string constructor always sets it. After the
        /// internal constructor it stays null, and ToString then prints the server name followed by
        /// a bare colon.
        /// </summary>
        public int? SessionId { get; internal set; }
        public string ServerName { get; internal set; }
        /// <summary>
        /// These counters are non-nullable longs, so values never set read 0.
        /// </summary>
        public long BytesSentPreCompression { get; internal set; }
        public long BytesSentPostCompression { get; internal set; }
        public long BytesReceivedPreExpansion { get; internal set; }
        public long BytesReceivedPostExpansion { get; internal set; }
        public long LastLatency { get; internal set; }
        public long AverageLatency { get; internal set; }
        public long LatencyDeviation { get; internal set; }
        public long OutputSpeed { get; internal set; }
        public long InputSpeed { get; internal set; }
        public long BandwidthCap { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Output such as "srv1:3" can be fed back to the constructor. Text with an empty id, or a
        /// server name containing ':', cannot.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentUICulture, "{0}:{1}", ServerName, SessionId);
        }
        
        #endregion
    }
}
