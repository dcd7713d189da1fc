using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// Archive encapsulates logic for performing calculations on Archive Log folder.
    /// The Archive size is not to exceed certain limit and when this limit is reaching the archive will be truncated from old files
    /// </summary>
    public interface IArchiveAdministrator
    {
        /// <summary>
        /// Find size of files in Logs and Archive folders (including files in subdirectories) and calculates and save these numbers.
        /// Also it checks that Archive size does not exceed maximum allowed size and deletes old files in case if it does.
        /// Should be called one time during application startup, before LogFileManager is started.
        /// </summary>
        void Initialize();

        /// <summary>Remove old files until size is down to Archive limit</summary>
        Task Verify(uint maxNumberOfFilesToProcess, ILocalLogManager localLogManager, CancellationToken cancellationToken);

        /// <summary>
        /// This method is used to increase or decrease size computation, when single item is moved from Logs to Archive, and vise versa
        /// </summary>
        void UpdateSize(LogFileLocation location, long delta);

        /// <summary>Returns total size in bytes of the items in the given location or archives</summary>
        ulong GetSize(LogFileLocation location);
    }
}
