/*
 * Downloads a batch of files as a single BITS job and reports per-file results. DownloadAsync
 * creates and configures the job, adds every entity, resumes it and hands it to ProcessJob.
 * ProcessJob polls the state each second, raising Progress, until the job is acknowledged or
 * cancelled. It then computes the elapsed time from the job's timestamps, logs per-file progress
 * and copies each file's completion flag onto the matching FileDownloadEntity. Any exception,
 * including a failed COM call or a cancellation during the delay, becomes an unsuccessful
 * FileDownloadJob instead of propagating.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentHub.ApiClient;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
    using Obrotro.CloudServices.AgentWatchDog.Proxy;
    using Obrotro.CloudServices.AgentWatchDog.Settings;
    using BITSReference1_5;

    public class BitsFileDownloader : IFileDownloader
    {
        private readonly IBitsBackgroundCopyManagerWrapperFactory _factory;

        private readonly IConfiguration _configuration;

        private readonly ILogger _logger;

        public BitsFileDownloader(IBitsBackgroundCopyManagerWrapperFactory factory, IConfiguration configuration, ILogger logger)
        {
            _factory = factory;
            _configuration = configuration;
            _logger = logger;
        }


        /// <summary>
        /// The returned job holds the same entity list that was passed in, and the entity statuses
        /// are updated in place.
        /// </summary>
        public async Task<FileDownloadJob> DownloadAsync(IList<FileDownloadEntity> entities, CancellationToken cancellation)
        {
            var jobResult = new FileDownloadJob
            {
                Entities = entities
            };

            try
            {
                // A new BITS manager and job are created on every call to DownloadAsync.
                var job = _factory.Create().CreateJob();

                job.SetPriority(BG_JOB_PRIORITY.BG_JOB_PRIORITY_HIGH);
                // Retry delay and no-progress timeout come from configuration, in seconds, and are
                // passed straight to BITS.
                job.SetMinimumRetryDelay(_configuration.BitsMinimumRetryDelayInSeconds);
                job.SetNoProgressTimeout(_configuration.BitsNoProgressTimeoutInSeconds);
                var proxyModel = ProxyHelper.TryRetrieve(_logger);
                // The proxy is overridden only when a model with IsProxyConfigured set is
                // returned; otherwise the job's proxy setting is left as BITS created it. Bypass
                // entries are joined with spaces, so entries a and b become "a b", and a null list
                // becomes an empty string.
                if (proxyModel != null && proxyModel.IsProxyConfigured)
                {
                    job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE, proxyModel.ProxyServers, proxyModel.BypassList != null ? string.Join(" ", proxyModel.BypassList) : string.Empty);
                }

                foreach (var entity in jobResult.Entities)
                {
                    job.AddFile(entity.RemoteUrl, entity.LocalPath);
                }

                // Resume is called only after every file has been added, so the transfer starts
                // with the full set.
                job.Resume();
                await ProcessJob(job, jobResult, cancellation).ConfigureAwait(false);
                return jobResult;
            }
            catch (Exception e)
            {
                // Succeeded is set to false explicitly, and the message keeps only the innermost
                // exception's text. Entity statuses keep whatever ProcessJob had already set.
                jobResult.Succeeded = false;
                jobResult.Message = "BitsDownloader: An error occurred, Exception " + e.GetBaseException().Message;
                return jobResult;
            }
        }

        /// <summary>
        /// Polls the job until it reaches ACKNOWLEDGED or CANCELLED, or the token is cancelled,
        /// then gathers timing and per-file results. ERROR and TRANSFERRED are not exits on their
        /// own: Complete is called, and the next poll, made without a delay, is expected to see
        /// ACKNOWLEDGED and end the loop.
        /// </summary>
        private async Task ProcessJob(IBitsBackgroundCopyJobWrapper job, FileDownloadJob jobResult, CancellationToken cancellation)
        {
            bool jobIsFinal = false;
            while (!jobIsFinal && !cancellation.IsCancellationRequested)
            {
                // Poll for background job status
                BG_JOB_STATE state;
                job.GetState(out state);

                switch (state)
                {
                    case BG_JOB_STATE.BG_JOB_STATE_ERROR:
                        IBackgroundCopyError copyError;
                        job.GetError(out copyError);
                        string description;
                        // The description is requested in the current UI culture's language,
                        // passing its LCID as the BITS language ID. Succeeded stays false from the
                        // FileDownloadJob default.
                        copyError.GetErrorDescription((uint)CultureInfo.CurrentUICulture.LCID, out description);
                        job.Complete();
                        jobResult.Message = description;
                        break;

                    case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED:
                        job.Complete();
                        // Only this branch ever sets Succeeded to true.
                        jobResult.Succeeded = true;
                        jobResult.Message = "OK";
                        break;

                    case BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED:
                    case BG_JOB_STATE.BG_JOB_STATE_CANCELLED:
                        jobIsFinal = true;
                        break;

                    // QUEUED, CONNECTING, TRANSFERRING, SUSPENDED and TRANSIENT_ERROR all land
                    // here, so a transient error keeps waiting rather than failing. The delay
                    // observes the token; a cancellation here throws and ends DownloadAsync
                    // through its catch.
                    default:
                        this.OnProgress(job, string.Join(", ",jobResult.Entities.Select(x => x.RemoteUrl)));
                        await Task.Delay(TimeSpan.FromSeconds(1), cancellation).ConfigureAwait(false);
                        break;
                }
            }

            // A last progress report after the loop gives subscribers the final state, even when
            // the loop ended because the token was cancelled.
            this.OnProgress(job, string.Join(", ", jobResult.Entities.Select(x => x.RemoteUrl)));

            _BG_JOB_TIMES times;
            job.GetTimes(out times);
            // Both timestamps go through the same FILETIME conversion, so the local-time offset
            // cancels out in the difference.
            jobResult.Elapsed = Convert(times.TransferCompletionTime) - Convert(times.CreationTime);

            // File progress is read after the loop, so the log and the statuses reflect the job's
            // end state.
            var fileInfoes = this.Convert(job.GetFiles());
            _logger.Information(string.Format("BitsDownloader, job finished, elapsed={0} seconds, ", jobResult.Elapsed.TotalSeconds)
                + $"Files={string.Join(",", fileInfoes.Select(f => string.Format("url={0} completed={1}, total={2}, transferred={3}", f.RemoteUrl, f.Progress.Completed, f.Progress.BytesTotal, f.Progress.BytesTransferred)))}");

            // Update file statuses
            foreach (var entity in jobResult.Entities)
            {
                // URLs are matched ignoring case. An entity with no matching file keeps its
                // existing status, and entities with duplicate URLs all take the first match.
                var file = fileInfoes.FirstOrDefault(f => f.RemoteUrl.Equals(entity.RemoteUrl, StringComparison.OrdinalIgnoreCase));
                if (file != null)
                {
                    // Only a Completed value of exactly 1 counts as success; any other value, such
                    // as 0 for an unfinished file, sets Error.
                    entity.Status = file.Progress.Completed == 1 ? FileDownloadStatus.Succeeded : FileDownloadStatus.Error;
                }
            }
        }

        /// <summary>
        /// Pairs a file's remote URL with its BITS progress snapshot, for logging and for status
        /// matching.
        /// </summary>
        private class FileDownloadDescriptor
        {
            public string RemoteUrl { get; set; }

            public _BG_FILE_PROGRESS Progress { get; set; }
        }
        /// <summary>
        /// Copies every file in the enumerator into descriptors, and a null enumerator gives an
        /// empty list. GetCount fixes the number of Next calls and Reset moves the cursor to the
        /// first file, so a job with three files yields three one-file Next calls.
        /// </summary>
        private IList<FileDownloadDescriptor> Convert(IBitsEnumBackgroundCopyFilesWrapper files)
        {
            var result = new List<FileDownloadDescriptor>();
            if (files == null)
            {
                return result;
            }

            var fetched = 0u;
            files.GetCount(out var count);
            files.Reset();
            for (var i = 0; i < count; i++)
            {
                files.Next(1, out var file, ref fetched);
                file.GetRemoteName(out var remoteUrl);
                file.GetProgress(out var progress);
                result.Add(new FileDownloadDescriptor
                {
                    RemoteUrl = remoteUrl,
                    Progress = progress
                });
            }

            return result;
        }

        private static DateTime Convert(_FILETIME fileTime)
        {
            // Joins the two 32-bit halves into one 64-bit count of 100-nanosecond ticks. For
            // example, high 1 and low 5 give 4294967296 + 5 = 4294967301, which FromFileTime turns
            // into a local DateTime.
            return DateTime.FromFileTime(((long)fileTime.dwHighDateTime << 32) + fileTime.dwLowDateTime);
        }

        /// <summary>
        /// Raised from ProcessJob on each non-final poll and once more after the loop.
        /// </summary>
        public event EventHandler<FileDownloadProgressEventArgs> Progress;

        private void OnProgress(IBitsBackgroundCopyJobWrapper job, string remoteUrls)
        {
            // Progress and state are queried only when there is a subscriber. The state is read
            // again here, so it can be newer than the one the loop polled.
            if (Progress != null)
            {
                _BG_JOB_PROGRESS jobProgress;
                job.GetProgress(out jobProgress);

                BG_JOB_STATE state;
                job.GetState(out state);

                // State is the enum member's name, such as BG_JOB_STATE_TRANSFERRING, the same
                // kind of string HttpFileDownloader reports.
                var eventArgs = new FileDownloadProgressEventArgs
                {
                    RemoteUrls = remoteUrls,
                    State = $"{state}",
                    BytesTotal = jobProgress.BytesTotal,
                    BytesTransferred = jobProgress.BytesTransferred
                };
                Progress(this, eventArgs);
            }
        }
    }
}
