using System;
using Obrotro.CloudServices.Agent.Retry;

namespace Obrotro.CloudServices.AgentLogger.Common.Retry;

/// <summary>
///     Treats every error except a cancellation as transient
/// </summary>
public class MessagingFactoryTransientErrorDetector : ITransientErrorDetector
{
    /// <summary>
    /// Settable so tests or callers can swap the detector used by default.
    /// </summary>
    public static ITransientErrorDetector Default { get; set; } = new MessagingFactoryTransientErrorDetector();

    public bool IsTransient(Exception error)
    {
        // Only cancellation stops a retry loop, so shutdown is not retried forever.
        return !(error is OperationCanceledException);
    }
}
