/*
 * Defines a topic-keyed store of client connections. Adding, looking up and removing use the Try
 * pattern, so each reports success as a boolean instead of throwing.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IClientConnectionCache
    {
        bool HasValidConnection(string topic);
        bool TryAddOrUpdate(string topic, IClientConnection connection);
        bool TryGet(string topic, out IClientConnection connection);
        bool TryRemove(string topic, out IClientConnection connection);
        bool Any();
        void Clear();

        ICollection<IClientConnection> GetConnections();

        int CountActive();
    }
}
