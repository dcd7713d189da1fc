using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// A provider with work of its own beside its endpoint. The endpoint host starts that work once and closes the
    /// endpoint when the provider marks itself for cancellation.
    /// </summary>
    internal interface ICancellableProvider
    {
        event EventHandler OnMarkedForCancellation;

        Task StartAsync(CancellationToken cancellationToken);
    }
}
