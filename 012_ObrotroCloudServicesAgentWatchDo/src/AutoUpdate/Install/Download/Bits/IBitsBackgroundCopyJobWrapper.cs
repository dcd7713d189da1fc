/*
 * Wraps one BITS copy job with COM-style out parameters. A caller sets priority, retry delay,
 * no-progress timeout in seconds and proxy, adds files, then calls Resume to start the transfer.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public interface IBitsBackgroundCopyJobWrapper
    {
        void SetPriority(BITSReference1_5.BG_JOB_PRIORITY priority);

        void SetMinimumRetryDelay(uint seconds);

        void SetNoProgressTimeout(uint seconds);

        void SetProxySettings(BITSReference1_5.BG_JOB_PROXY_USAGE proxyUsage, string proxyList, string proxyBypassList);

        void AddFile(string remoteUrl, string localName);

        IBitsEnumBackgroundCopyFilesWrapper GetFiles();

        void Resume();

        /// <summary>
        /// In BITS, Complete makes transferred files usable at their local names.
        /// </summary>
        void Complete();

        void GetState(out BITSReference1_5.BG_JOB_STATE state);

        void GetTimes(out BITSReference1_5._BG_JOB_TIMES times);

        void GetProgress(out BITSReference1_5._BG_JOB_PROGRESS progress);

        void GetError(out BITSReference1_5.IBackgroundCopyError error);
    }
}
