/*
 * Factory producing BITS manager wrappers, the step before any job can be created.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public interface IBitsBackgroundCopyManagerWrapperFactory
    {
        IBitsBackgroundCopyManagerWrapper Create();
    }
}
