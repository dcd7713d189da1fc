/*
 * Result of downloading a batch: overall success, elapsed time, a summary message, and the
 * entities whose statuses the downloader updated.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    using System;
    using System.Collections.Generic;

    public sealed class FileDownloadJob
    {
        public bool Succeeded { get; set; }

        public TimeSpan Elapsed { get; set; }

        public string Message { get; set; }

        public IList<FileDownloadEntity> Entities { get; set; }
    }
}
