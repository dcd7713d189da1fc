/*
 * Describes one file to fetch: a remote URL and local path fixed at construction, plus a Status
 * and Message that downloaders fill in.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{

    public sealed class FileDownloadEntity
    {
        public FileDownloadEntity(string remoteUrl, string localPath)
        {
            this.RemoteUrl = remoteUrl;
            this.LocalPath = localPath;
        }

        public string RemoteUrl { get; }

        public string LocalPath { get; }

        public FileDownloadStatus Status { get; set; }

        public string Message { get; set; }
    }
}
