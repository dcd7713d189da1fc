/*
 * Received-message operations: settle by completing or abandoning, clone, or read the typed body.
 */
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface IBrokeredMessageWrapper
    {
        void Abandon();
        Task AbandonAsync();
        IBrokeredMessageWrapper Clone();
        void Complete();
        Task CompleteAsync();
        T GetBody<T>();
    }
}
