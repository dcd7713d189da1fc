/*
 * A disposable client that connects and disconnects asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public interface IAgentMessagingClient: IDisposable
    {
        Task Connect();
        Task Disconnect();
    }
}
