/*
 * Downloads each file with its own HTTP GET, running all of them at once and writing each response
 * body to its local path. DownloadInternalAsync catches its own exceptions and records success or
 * an error message on its entity. This lets Task.WhenAll finish every download, after which
 * DownloadAsync summarises the entity statuses.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class HttpFileDownloader : IFileDownloader
    {
        private readonly HttpMessageHandler _handler;
        /// <summary>
        /// 10 MiB, or 10,485,760 bytes, used as the copy buffer for each concurrent download.
        /// </summary>
        private const int BufferSize = 10 * 1024 * 1024; // 10M

        /// <summary>
        /// With no handler, each download builds and disposes its own HttpClientHandler; a supplied
        /// handler is shared by all downloads and left undisposed.
        /// </summary>
        public HttpFileDownloader(HttpMessageHandler handler = null)
        {
            _handler = handler;
        }

        public async Task<FileDownloadJob> DownloadAsync(IList<FileDownloadEntity> entities, CancellationToken cancellation)
        {
            var jobResult = new FileDownloadJob
            {
                Entities = entities
            };

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // One stopwatch spans the whole batch, so timeout messages report the time since the
            // batch started, not since that file's request.
            await Task.WhenAll(jobResult.Entities.Select(e => DownloadInternalAsync(e, stopWatch, cancellation)).ToList()).ConfigureAwait(false);
            stopWatch.Stop();

            jobResult.Elapsed = stopWatch.Elapsed;
            // An empty entity list counts as success, since All is true for no elements, and
            // Message then stays empty. Message joins only the error entities' messages, separated
            // by commas.
            jobResult.Succeeded = jobResult.Entities.All(e => e.Status == FileDownloadStatus.Succeeded);
            jobResult.Message = string.Join(",", jobResult.Entities.Where(e => e.Status == FileDownloadStatus.Error).Select(e => e.Message));
            return jobResult;
        }

        private async Task DownloadInternalAsync(FileDownloadEntity entity, Stopwatch stopWatch, CancellationToken cancellation)
        {
            try
            {
                using (var client = new HttpClient(_handler ?? new HttpClientHandler(), _handler == null))
                {
                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // to disk rather than buffered in memory. A non-success status then throws and
                    // is handled by the catch.
                    using (var response = await client.GetAsync(entity.RemoteUrl, HttpCompletionOption.ResponseHeadersRead, cancellation).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        using (var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            // FileMode.Create overwrites any existing file, and FileShare.None
                            // keeps others from opening it during the write.
                            using (var fileStream = File.Open(entity.LocalPath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                await contentStream.CopyToAsync(fileStream, BufferSize, cancellation).ConfigureAwait(false);
                                // The BITS state names are reused so subscribers see the same
                                // strings from either downloader.
                                this.OnProgress(entity.RemoteUrl, "BG_JOB_STATE_ACKNOWLEDGED");
                                entity.Status = FileDownloadStatus.Succeeded;
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A TaskCanceledException while the caller's token is not cancelled is reported as
                // a timeout, which is how HttpClient signals its own timeout. Elapsed seconds are
                // truncated, so 100.9 becomes 100.
                var message = e is TaskCanceledException && !cancellation.IsCancellationRequested
                    ? $"HttpFileDownloader: {entity.RemoteUrl} Download failed with timeout after {(int)stopWatch.Elapsed.TotalSeconds} seconds"
                    : "HttpFileDownloader : " + entity.RemoteUrl + " Download failed with the message " + e.GetBaseException().Message;
                entity.Status = FileDownloadStatus.Error;
                entity.Message = message;
                this.OnProgress(entity.RemoteUrl, "BG_JOB_STATE_ERROR");
            }
        }

        public event EventHandler<FileDownloadProgressEventArgs> Progress;

        /// <summary>
        /// Sends one event per URL with only RemoteUrls and State set, and only when there is a
        /// subscriber.
        /// </summary>
        private void OnProgress(string remoteUrl, string state)
        {
            if (Progress != null)
            {
                var eventArgs = new FileDownloadProgressEventArgs
                {
                    RemoteUrls = remoteUrl,
                    State = state,
                };
                Progress(this, eventArgs);
            }
        }
    }
}
