/*
 * Adds sending to the host kernel. SendAsync checks the message and the kernel state, takes a
 * connection from FindConnection and hands the message to it. The constructor always passes null
 * jitter, so the base kernel's default applies.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// The host kernel that also sends: a message goes out on the connection of its namespace, or,
    /// for a reply addressed to a sender, on any connection that is up.
    /// </summary>
    public class SignalBusHostKernel2 : SignalBusHostKernel, ISignalBusHostKernel2
    {
        public SignalBusHostKernel2(
            Func<string> connectionAddressProvider,
            string[] namespaces,
            IAuthentication authentication,
            Func<ConnectionParameters, ISignalBusConnection> connectionFactory,
            Func<bool> isMessageBrokerEnabled,
            TimeSpan pollingInterval,
            ILogger logger = null)
            : base(
                DelegatingConnectionAddressProvider.Wrap(connectionAddressProvider),
                namespaces,
                authentication,
                DelegatingConnectionFactory.Wrap(connectionFactory),
                isMessageBrokerEnabled,
                pollingInterval,
                null,
                logger)
        {
        }

        public async Task SendAsync(ProtocolMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // IsOpen holds only between a finished start and the first Stop or Abort, so a send
            // during start or after a stop throws.
            if (!IsOpen)
            {
                throw new InvalidOperationException("SignalBusHostKernel is not started.");
            }

            // The named namespace's connection is used whatever its state; a null or unknown
            // namespace falls back to any connected one, and with none connected the send throws.
            var connection = FindConnection(message.Namespace)
                ?? throw new InvalidOperationException("No signal bus connection is open.");
            await connection.SendAsync(message).ConfigureAwait(false);
        }
    }
}
