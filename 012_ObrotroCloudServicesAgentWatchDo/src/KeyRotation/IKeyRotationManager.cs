/*
 * Checks the key state and rotates it, as one cancellable async call.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.KeyRotation
{
    public interface IKeyRotationManager
    {
        Task CheckAndRotate(CancellationToken cancellationToken);
    }

}
