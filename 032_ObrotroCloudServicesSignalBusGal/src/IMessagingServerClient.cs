/*
 * Client calls to a messaging server: fetch a connection URL, fetch a ConnectUrl2 response and
 * sync topics. All three are asynchronous with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IMessagingServerClient
    {
        Task<ConnectionUrlResult> GetConnectionUrlAsync(CancellationToken token = default(CancellationToken));
        Task<MessagingConnectUrl2Response> GetConnectUrl2(CancellationToken? cancellationToken = null);
        Task<TopicsSyncResponseModel> SyncTopics(
            TopicSyncRequestModel topicSyncRequestModel,
            CancellationToken? cancellationToken= null);
    }
}
