/*
 * Sends one agent message to the registered providers and gathers their replies, bounded by the
 * TimeSpan timeout and a cancellation token; ProvidersRegistered lists provider names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging
{
    public interface IProviderMessaging
    {
        Task<IEnumerable<ProviderMessage>> Broadcast(AgentMessage message, TimeSpan timeoutInMinutes, CancellationToken token);
        IList<string> ProvidersRegistered { get; }
    }
}
