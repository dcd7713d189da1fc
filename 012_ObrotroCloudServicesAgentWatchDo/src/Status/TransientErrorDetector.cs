/*
 * Marks timeouts, cancellations and communication exceptions as transient, including their
 * subclasses, because the checks use "is".
 */
using Obrotro.CloudServices.Agent.Retry;
using System;
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentWatchDog.Status
{
    public class TransientErrorDetector : ITransientErrorDetector
    {
        /// <summary>
        /// Default can be replaced, which changes what MachineInfo's retry policy treats as
        /// transient.
        /// </summary>
        public static ITransientErrorDetector Default { get; set; } = new TransientErrorDetector();

        public bool IsTransient(Exception error)
        {
            bool isTransientError = error is TimeoutException ||
                            error is OperationCanceledException ||
                            error is CommunicationException;

            return isTransientError;
        }
    }
}
