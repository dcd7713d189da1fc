using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Represents a diagnostic which happened during the network performance tests.
    /// </summary>
    public abstract class DiagnosticException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticException"/> class.
        /// </summary>
        protected DiagnosticException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticException"/> class.
        /// </summary>
        protected DiagnosticException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticException"/> class.
        /// </summary>
        protected DiagnosticException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
