using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class DnsException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        public DnsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public DnsException(string message)
            : base(message)
        {
        }        
    }

    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class TcpException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TcpException"/> class.
        /// </summary>
        public TcpException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public TcpException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class HttpException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public HttpException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class ProxyHttpException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyHttpException"/> class.
        /// </summary>
        public ProxyHttpException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyHttpException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ProxyHttpException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class OutgoingIpResolutionException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutgoingIpResolutionException"/> class.
        /// </summary>
        public OutgoingIpResolutionException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutgoingIpResolutionException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public OutgoingIpResolutionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception type for diagnostics.
    /// </summary>
    [Serializable]
    public class SslException : DiagnosticException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SslException"/> class.
        /// </summary>
        public SslException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SslException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public SslException(string message)
            : base(message)
        {
        }
    }
}
