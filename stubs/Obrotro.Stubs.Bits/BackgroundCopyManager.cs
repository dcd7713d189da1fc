// Stands in for the Background Intelligent Transfer Service (the BITS 1.5 COM server, coclass BackgroundCopyManager1_5):
// download jobs whose files are fetched over HTTP(S) into temporary files beside their local names and moved into
// place when the job is completed. Transient failures are retried after the job's minimum retry delay until its
// no-progress timeout runs out; an HTTP client error (4xx) or a missing local folder puts the job in ERROR at once.
// The COM declarations stay with their callers (012 embeds them), which reach this service through a thin coclass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Obrotro.Stubs.Bits
{
    /// <summary>
    /// The states of a job, numbered as BITS numbers them (BG_JOB_STATE).
    /// </summary>
    public enum JobState
    {
        Queued = 0,
        Connecting = 1,
        Transferring = 2,
        Suspended = 3,
        Error = 4,
        TransientError = 5,
        Transferred = 6,
        Acknowledged = 7,
        Cancelled = 8,
    }

    /// <summary>
    /// How a job reaches the server, numbered as BITS numbers them (BG_JOB_PROXY_USAGE).
    /// </summary>
    public enum ProxyUsage
    {
        Preconfig = 0,
        NoProxy = 1,
        Override = 2,
        AutoDetect = 3,
    }

    /// <summary>
    /// Jobs exist only in this process's memory, and the manager keeps no list of them. BITS keeps
    /// jobs across process exits and restarts until they are completed or cancelled, and its
    /// manager can enumerate them.
    /// </summary>
    public sealed class BackgroundCopyManager
    {
        public BackgroundCopyJob CreateJob(string displayName)
        {
            return new BackgroundCopyJob(displayName);
        }
    }

    public sealed class BackgroundCopyJob
    {
        private readonly object _lock = new object();
        private readonly List<BackgroundCopyFile> _files = new List<BackgroundCopyFile>();
        private DateTime _modificationTime = DateTime.UtcNow;
        private DateTime? _transferCompletionTime;
        private JobState _state = JobState.Suspended;
        private string _errorDescription;
        private uint _minimumRetryDelaySeconds = 600;
        private uint _noProgressTimeoutSeconds = 1209600;
        private ProxyUsage _proxyUsage = ProxyUsage.Preconfig;
        private string _proxyList;
        private string _proxyBypassList;

        internal BackgroundCopyJob(string displayName)
        {
            DisplayName = displayName;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public string DisplayName { get; }

        public DateTime CreationTime { get; } = DateTime.UtcNow;

        public DateTime ModificationTime
        {
            get { lock (_lock) { return _modificationTime; } }
        }

        /// <summary>
        /// When the last file arrived; null until then.
        /// </summary>
        public DateTime? TransferCompletionTime
        {
            get { lock (_lock) { return _transferCompletionTime; } }
        }

        public JobState State
        {
            get { lock (_lock) { return _state; } }
        }

        /// <summary>
        /// A snapshot of the files and their progress.
        /// </summary>
        public IReadOnlyList<BackgroundCopyFile> Files
        {
            // Each call copies the files, so the returned objects do not follow later progress. In
            // BITS, the file objects report the current progress on each query.
            get { lock (_lock) { return _files.Select(f => f.Snapshot()).ToList(); } }
        }

        /// <summary>
        /// Why the job is in the error state.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                lock (_lock)
                {
                    if (_state != JobState.Error)
                    {
                        throw new InvalidOperationException("The job is not in the error state.");
                    }

                    return _errorDescription;
                }
            }
        }

        public void AddFile(string remoteUrl, string localName)
        {
            if (!Uri.TryCreate(remoteUrl, UriKind.Absolute, out var remote) || (remote.Scheme != Uri.UriSchemeHttp && remote.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException("The remote name must be an HTTP or HTTPS URL.", nameof(remoteUrl));
            }

            if (string.IsNullOrEmpty(localName) || !Path.IsPathFullyQualified(localName))
            {
                throw new ArgumentException("The local name must be a full path.", nameof(localName));
            }

            lock (_lock)
            {
                if (_state != JobState.Suspended)
                {
                    throw new InvalidOperationException("Files can be added only to a suspended job.");
                }

                _files.Add(new BackgroundCopyFile(remoteUrl, localName));
                _modificationTime = DateTime.UtcNow;
            }
        }

        public void SetMinimumRetryDelay(uint seconds)
        {
            lock (_lock)
            {
                _minimumRetryDelaySeconds = seconds;
            }
        }

        public void SetNoProgressTimeout(uint seconds)
        {
            lock (_lock)
            {
                _noProgressTimeoutSeconds = seconds;
            }
        }

        public void SetProxySettings(ProxyUsage proxyUsage, string proxyList, string proxyBypassList)
        {
            lock (_lock)
            {
                _proxyUsage = proxyUsage;
                _proxyList = proxyList;
                _proxyBypassList = proxyBypassList;
            }
        }

        /// <summary>
        /// Starts (or, after an error, restarts) the transfer of the files that have not arrived.
        /// </summary>
        public void Resume()
        {
            lock (_lock)
            {
                if (_files.Count == 0)
                {
                    throw new InvalidOperationException("The job has no files to transfer.");
                }

                if (_state != JobState.Suspended && _state != JobState.Error)
                {
                    return;
                }

                _state = JobState.Queued;
                _errorDescription = null;
                _modificationTime = DateTime.UtcNow;
            }

            // The download starts at once on a pool thread and runs at full speed. BITS instead
            // schedules the job and, for background priorities, uses only idle network bandwidth.
            Task.Run(TransferAsync);
        }

        /// <summary>
        /// Moves the downloaded files to their local names and ends the job. A job in ERROR keeps the files that finished
        /// and drops the rest.
        /// </summary>
        public void Complete()
        {
            lock (_lock)
            {
                if (_state != JobState.Transferred && _state != JobState.Error)
                {
                    throw new InvalidOperationException("Only a transferred or failed job can be completed.");
                }

                foreach (var file in _files)
                {
                    if (file.Completed)
                    {
                        File.Move(file.TemporaryName, file.LocalName, true);
                    }
                    else if (file.TemporaryName != null && File.Exists(file.TemporaryName))
                    {
                        File.Delete(file.TemporaryName);
                    }
                }

                _state = JobState.Acknowledged;
                _modificationTime = DateTime.UtcNow;
            }
        }

        private async Task TransferAsync()
        {
            using (var client = new HttpClient(CreateHandler()) { Timeout = System.Threading.Timeout.InfiniteTimeSpan })
            {
                var lastProgress = DateTime.UtcNow;
                List<BackgroundCopyFile> pending;
                lock (_lock)
                {
                    pending = _files.Where(f => !f.Completed).ToList();
                }

                foreach (var file in pending)
                {
                    while (true)
                    {
                        SetState(JobState.Connecting);
                        try
                        {
                            await DownloadAsync(client, file, () => lastProgress = DateTime.UtcNow).ConfigureAwait(false);
                            break;
                        }
                        catch (Exception e) when (IsFatal(e))
                        {
                            Fail(e.GetBaseException().Message);
                            return;
                        }
                        catch (Exception e)
                        {
                            uint retryDelay, noProgressTimeout;
                            lock (_lock)
                            {
                                retryDelay = _minimumRetryDelaySeconds;
                                noProgressTimeout = _noProgressTimeoutSeconds;
                            }

                            var remaining = lastProgress.AddSeconds(noProgressTimeout) - DateTime.UtcNow;
                            if (remaining <= TimeSpan.Zero)
                            {
                                Fail(e.GetBaseException().Message);
                                return;
                            }

                            SetState(JobState.TransientError);
                            var wait = TimeSpan.FromSeconds(retryDelay);
                            await Task.Delay(wait < remaining ? wait : remaining).ConfigureAwait(false);
                        }
                    }
                }

                lock (_lock)
                {
                    _state = JobState.Transferred;
                    _transferCompletionTime = DateTime.UtcNow;
                    _modificationTime = _transferCompletionTime.Value;
                }
            }
        }

        private async Task DownloadAsync(HttpClient client, BackgroundCopyFile file, Action onProgress)
        {
            var folder = Path.GetDirectoryName(file.LocalName);
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("The folder of the local file does not exist: " + folder);
            }

            using (var response = await client.GetAsync(file.RemoteName, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"HTTP status {(int)response.StatusCode}: {response.ReasonPhrase}.", null, response.StatusCode);
                }

                lock (_lock)
                {
                    file.TemporaryName = file.TemporaryName ?? Path.Combine(folder, "BIT" + Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant() + ".tmp");
                    file.BytesTotal = (ulong?)response.Content.Headers.ContentLength ?? ulong.MaxValue;
                    file.BytesTransferred = 0;
                }

                SetState(JobState.Transferring);
                using (var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var target = new FileStream(file.TemporaryName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        lock (_lock)
                        {
                            file.BytesTransferred += (ulong)read;
                        }

                        onProgress();
                    }
                }

                lock (_lock)
                {
                    file.BytesTotal = file.BytesTransferred;
                    file.Completed = true;
                }
            }
        }

        private HttpMessageHandler CreateHandler()
        {
            lock (_lock)
            {
                var handler = new HttpClientHandler();
                // AutoDetect has no case here, so it acts like Preconfig and uses the handler's
                // default proxy. BITS detects the proxy automatically for that setting.
                switch (_proxyUsage)
                {
                    case ProxyUsage.NoProxy:
                        handler.UseProxy = false;
                        break;
                    case ProxyUsage.Override:
                        var proxies = (_proxyList ?? string.Empty).Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        if (proxies.Length > 0)
                        {
                            // Only the first entry of the proxy list is used. BypassOnLocal is
                            // always true, so local addresses skip the proxy even when the bypass
                            // list lacks <local>. In BITS, local addresses are bypassed only when
                            // <local> is listed.
                            var address = proxies[0].Contains("://") ? proxies[0] : "http://" + proxies[0];
                            var bypass = (_proxyBypassList ?? string.Empty).Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                                .Where(b => b != "<local>")
                                .Select(b => "^" + System.Text.RegularExpressions.Regex.Escape(b).Replace(@"\*", ".*") + "$")
                                .ToArray();
                            handler.Proxy = new WebProxy(address, true, bypass);
                            handler.UseProxy = true;
                        }

                        break;
                }

                return handler;
            }
        }

        private static bool IsFatal(Exception e)
        {
            if (e is DirectoryNotFoundException || e is UnauthorizedAccessException)
            {
                return true;
            }

            var status = (e as HttpRequestException)?.StatusCode;
            return status.HasValue && (int)status.Value >= 400 && (int)status.Value < 500
                   && status.Value != HttpStatusCode.RequestTimeout && status.Value != HttpStatusCode.TooManyRequests;
        }

        private void SetState(JobState state)
        {
            lock (_lock)
            {
                _state = state;
                _modificationTime = DateTime.UtcNow;
            }
        }

        private void Fail(string description)
        {
            lock (_lock)
            {
                _state = JobState.Error;
                _errorDescription = description;
                _modificationTime = DateTime.UtcNow;
            }
        }
    }

    public sealed class BackgroundCopyFile
    {
        internal BackgroundCopyFile(string remoteName, string localName)
        {
            RemoteName = remoteName;
            LocalName = localName;
            BytesTotal = ulong.MaxValue;
        }

        public string RemoteName { get; }

        public string LocalName { get; }

        /// <summary>
        /// The size in bytes; ulong.MaxValue while it is not known.
        /// </summary>
        public ulong BytesTotal { get; internal set; }

        public ulong BytesTransferred { get; internal set; }

        public bool Completed { get; internal set; }

        internal string TemporaryName { get; set; }

        internal BackgroundCopyFile Snapshot()
        {
            return new BackgroundCopyFile(RemoteName, LocalName) { BytesTotal = BytesTotal, BytesTransferred = BytesTransferred, Completed = Completed };
        }
    }
}
