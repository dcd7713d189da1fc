/*
 * Progress snapshot raised by both downloaders; HttpFileDownloader leaves the byte counts at zero
 * and reports one URL per event.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    using System;

    public class FileDownloadProgressEventArgs : EventArgs
    {
        public string RemoteUrls { get; set; }

        public string State { get; set; }

        public ulong BytesTotal { get; set; }

        public ulong BytesTransferred { get; set; }
    }
}
