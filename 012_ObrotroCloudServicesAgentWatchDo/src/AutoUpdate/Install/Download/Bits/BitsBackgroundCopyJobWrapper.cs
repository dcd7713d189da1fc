/*
 * Adapts a BITS download job COM object to IBitsBackgroundCopyJobWrapper, forwarding each call
 * unchanged, so a failing call's exception reaches the caller. BitsFileDownloader uses it in a
 * fixed order: set priority, retry delay, timeout and proxy, add the files, then Resume. It then
 * polls GetState until it calls Complete, and finally reads the times and the files.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    using BITSReference1_5;

    public sealed class BitsBackgroundCopyJobWrapper : IBitsBackgroundCopyJobWrapper
    {
        private readonly IBackgroundCopyJob _backgroundCopyJob;

        public BitsBackgroundCopyJobWrapper(IBackgroundCopyJob backgroundCopyJob)
        {
            _backgroundCopyJob = backgroundCopyJob;
        }

        public void SetPriority(BG_JOB_PRIORITY priority)
        {
            _backgroundCopyJob.SetPriority(priority);
        }

        public void SetMinimumRetryDelay(uint seconds)
        {
            _backgroundCopyJob.SetMinimumRetryDelay(seconds);
        }

        public void SetNoProgressTimeout(uint seconds)
        {
            _backgroundCopyJob.SetNoProgressTimeout(seconds);
        }

        public void SetProxySettings(BG_JOB_PROXY_USAGE proxyUsage, string proxyList, string proxyBypassList)
        {
            _backgroundCopyJob.SetProxySettings(proxyUsage, proxyList, proxyBypassList);
        }

        /// <summary>
        /// BitsFileDownloader adds every file here before it calls Resume.
        /// </summary>
        public void AddFile(string remoteUrl, string localName)
        {
            _backgroundCopyJob.AddFile(remoteUrl, localName);
        }

        /// <summary>
        /// Asks the job for its file enumerator and wraps it, so callers never handle the raw
        /// IEnumBackgroundCopyFiles.
        /// </summary>
        public IBitsEnumBackgroundCopyFilesWrapper GetFiles()
        {
            _backgroundCopyJob.EnumFiles(out var filesWrapper);
            return new BitsEnumBackgroundCopyFilesWrapper(filesWrapper);
        }

        public void Resume()
        {
            _backgroundCopyJob.Resume();
        }

        /// <summary>
        /// BitsFileDownloader calls this on the ERROR and TRANSFERRED states, and then expects a
        /// later poll to report ACKNOWLEDGED.
        /// </summary>
        public void Complete()
        {
            _backgroundCopyJob.Complete();
        }

        public void GetState(out BG_JOB_STATE state)
        {
            _backgroundCopyJob.GetState(out state);
        }

        public void GetTimes(out _BG_JOB_TIMES times)
        {
            _backgroundCopyJob.GetTimes(out times);
        }

        public void GetProgress(out _BG_JOB_PROGRESS progress)
        {
            _backgroundCopyJob.GetProgress(out progress);
        }

        public void GetError(out IBackgroundCopyError error)
        {
            _backgroundCopyJob.GetError(out error);
        }
    }
}
