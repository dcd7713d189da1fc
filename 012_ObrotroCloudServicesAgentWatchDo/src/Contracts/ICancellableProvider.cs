/*
 * Lets an owner register an extra cancellation token with a provider.
 */
using System.Threading;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    internal interface ICancellableProvider
    {
        void AddCancellation(CancellationToken cancellationToken);
    }
}
