/*
 * Prepares and runs installer downloads: BuildDownloadEntity turns a package descriptor into an
 * entity, its location argument defaulting to null, and DownloadEntitiesAsync fetches a list of
 * entities as one job.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public interface IDownloadManager
    {
        string DefaultDownloadLocation { get; }
        string DefaultBackupLocation { get; }

        FileDownloadEntity BuildDownloadEntity(PackageDescriptor descriptor, string downloadLocation = null);
        Task<FileDownloadJob> DownloadEntitiesAsync(IList<FileDownloadEntity> entities, CancellationToken cancellationToken);

        void DeleteInstallationExes();
    }
}
