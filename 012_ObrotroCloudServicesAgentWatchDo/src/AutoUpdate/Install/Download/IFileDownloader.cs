/*
 * Downloads a list of entities as one awaited job and reports how it advances through the Progress
 * event.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    public interface IFileDownloader
    {
        Task<FileDownloadJob> DownloadAsync(IList<FileDownloadEntity> entities, CancellationToken cancellation);
        event System.EventHandler<FileDownloadProgressEventArgs> Progress;
    }
}
