using System.Security.Authentication;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of TLS connection against a server.
    /// </summary>
    public class TlsEntry
    {
        /// <summary>
        /// Gets or sets the SSL protocol. 
        /// </summary>
        public SslProtocols SslProtocol { get; set; }

        /// <summary>
        /// Gets or sets the cipher suite.
        /// </summary>
        public CipherAlgorithmType CipherSuite { get; set; }

        /// <summary>
        /// Gets or sets the TLS handshake time in milliseconds.
        /// </summary>
        public long TlsHandShakeTime { get; set; }
    }
}
