/*
 * Classifies an exception as retryable. Timeouts, cancellations and WCF communication errors count
 * as retryable. So do Service Bus errors flagged transient, or with a lost message or session
 * lock, an exceeded quota, a busy service or a communication problem.
 */
using System;
using System.ServiceModel;
using Azure.Messaging.ServiceBus;
using Obrotro.CloudServices.Agent.Retry;

namespace Obrotro.CloudServices.AgentLogger.Common.Retry;

/// <summary>
///     Detects any ServicebusExceptions to identify whether it is transient
/// </summary>
public class TransientErrorDetector : ITransientErrorDetector
{
    /// <summary>
    /// This is a settable shared instance, so readers of Default see any replacement.
    /// </summary>
    public static ITransientErrorDetector Default { get; set; } = new TransientErrorDetector();

    public bool IsTransient(Exception error)
    {
        if (error is TimeoutException ||
            error is OperationCanceledException ||
            error is CommunicationException ||
            (error is ServiceBusException exception &&
             (exception.IsTransient ||
              exception.Reason is ServiceBusFailureReason.MessageLockLost or ServiceBusFailureReason.QuotaExceeded
                  or ServiceBusFailureReason.ServiceBusy or ServiceBusFailureReason.ServiceCommunicationProblem
                  or ServiceBusFailureReason.SessionLockLost)))
        {
            return true;
        }

        return false;
    }
}
