using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Utilities;
using Obrotro.CloudServices.AgentLogger.Common.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// This class is used to administrate log stored in the archive directory. See interface for doc.
    /// </summary> 
    public sealed class ArchiveAdministrator : IArchiveAdministrator
    {
        /// <summary>
        /// Settings that contains logger settings.
        /// </summary>
        private readonly ILoggerSettings _settings;

        /// <summary>
        /// Settings that contains log context.
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// This variable keeps track of which directories we are watching, and their sizes.
        /// </summary>
        private readonly ConcurrentDictionary<LogFileLocation, ulong> _sizes = new ConcurrentDictionary<LogFileLocation, ulong>();

        /// <summary>
        /// This flag is needed to decide if we want to go for free space algo, or max used space algo.
        /// </summary>
        private bool _thresholdReached;

        /// <summary>
        /// Constructor for the ArchiveAdministrator class.
        /// </summary>
        /// <param name="settings">Object containing config settings.</param>
        /// <param name="logContext">Object containing the log context.</param>
        public ArchiveAdministrator(ILoggerSettings settings, ILogContext logContext)
        {
            _settings = settings;
            _logContext = logContext;
        }

        /// <summary>
        /// This function initializes the class, therefore it is required that before any
        /// other function is called, to be sure that the directories and files are there and keeping track of.
        /// </summary>
        public void Initialize()
        {
            // This sets the initial size of how much the directory weights
            ulong archiveSize = Directories.GetDirectorySize(LogFileLocation.Archive, _settings);
            // Both sizes are read from disk once here; after this they are only kept current
            // through UpdateSize calls, so any file change not reported there makes the tracked
            // totals drift.
            ulong logsSize = Directories.GetDirectorySize(LogFileLocation.Logs, _settings);

            _sizes[LogFileLocation.Archive] = archiveSize;
            _sizes[LogFileLocation.Logs] = logsSize;

            // Starting outside over-limit mode, so the first Verify enters it only when used space
            // reaches the upper bound that includes the allowed margin.
            _thresholdReached = false;
            _logContext.Log.Information($"LocalLogManager: Archive administrator started, watching archive and logs folders, archive size {archiveSize}, logs size {logsSize}");
        }

        /// <summary>
        /// This function updates the size of the directories we track.
        /// </summary>
        /// <param name="location">The location of the folder to update its size.</param>
        /// <param name="delta">The size delta (in bytes) to update the tracked directory size.
        ///  You can give negative value if you want to subtract from the folder's weight.</param>
        public void UpdateSize(LogFileLocation location, long delta)
        {
            // Works in signed arithmetic so a negative delta larger than the tracked size clamps
            // to zero instead of wrapping around; for example 100 tracked and a delta of -150
            // stores 0.
            long newSize = (long)GetSize(location) + delta;
            _sizes[location] = (ulong)(newSize >= 0 ? newSize : 0);
        }

        /// <summary>
        /// This function retrieves the size of the folder specified.
        /// </summary>
        /// <param name="location">The location of the folder to retreive its size.</param>
        public ulong GetSize(LogFileLocation location)
        {
            // Locations never set by Initialize or UpdateSize report zero rather than throwing.
            return _sizes.ContainsKey(location) ? _sizes[location] : 0;
        }

        /// <summary>
        /// This function contains the algorithm used in order to help the logger system to not go over the disk space limit.
        /// </summary>
        /// <param name="chunk">Size of the log files to upload at a time (used to delete this amount of logs at a time).</param>
        /// <param name="localLogManager">LocalLogManager object, to generate log messages of the deleted logs.</param>
        /// <param name="cancellationToken">Token containing possible cancellation request.</param>
        public async Task Verify(uint chunk, ILocalLogManager localLogManager, CancellationToken cancellationToken)
        {
            // This is the max allowed log space (in bytes).
            ulong initialMaxLogSpaceBytes = Directories.MegabytesToBytes(_settings.RegistrySettings.MaximumLogSpaceMegabytes);
            // This is the margin of extra logs that can be allowed until a beter decision is made.
            double allowedMargin = _settings.RegistrySettings.AllowedPercentageAboveMaxLogSpace / 100.0;
            // This is the new max log space, based in percentage shift.
            ulong maxLogSpaceBytes = initialMaxLogSpaceBytes + (ulong)(initialMaxLogSpaceBytes * allowedMargin);

            // This is the min free space required (in bytes).
            ulong minFreeSpaceBytes = Directories.MegabytesToBytes(_settings.RegistrySettings.MinimumFreeSpaceMegabytes);

            // This is the current amount of used space.
            ulong usedSpace = GetSize(LogFileLocation.Archive) + GetSize(LogFileLocation.Logs);

            // This is the free space left on the disk (in bytes).
            ulong freeSpace = SafeNativeMethods.GetDiskFreeSpace(Directories.GetDirectoryInfo(LogFileLocation.Archive, _settings));

            // If we cross the threashold, we set a flag to remember that in the past we were over the limit, and 
            // therefore we don't want to enter in over-limit mode again, unless we cross threashold again.
            if (usedSpace >= maxLogSpaceBytes)
            {
                // Hysteresis: with a 1000 MB limit and a 10 percent margin, deletion starts at
                // 1100 MB used and keeps running on each pass until usage is back at or below 1000
                // MB.
                _thresholdReached = true;

            }

            // Clearing only at or below the base limit, not the margin limit, is what keeps
            // deletion going once it has started.
            if (usedSpace <= initialMaxLogSpaceBytes && _thresholdReached)
            {
                _thresholdReached = false;
            }

            // Bool that indicates if any of the two algorithms for reducing used space are met.
            bool shouldVerification = (freeSpace < minFreeSpaceBytes || _thresholdReached);
            // The free-space rule applies even when the quota is not exceeded, so deletion can run
            // while used space is under the limit.
            if (shouldVerification == true)
            {
                _logContext.Log.Information($"LocalLogManager: Archive administrator detected a condition where logs files are needed to be deleted, {VerificationResultsToString(usedSpace, freeSpace, minFreeSpaceBytes, initialMaxLogSpaceBytes, maxLogSpaceBytes)}");
                // We want to delete the minimum amount of oldest files possible, so we always
                // set this variable to be the margin over the limit
                // When only the free-space rule triggered, used space can be at or below the base
                // limit, so the shortfall against the minimum free space is requested instead.
                long spaceToRemove = usedSpace > initialMaxLogSpaceBytes ? (long)(usedSpace - initialMaxLogSpaceBytes) : (long)(minFreeSpaceBytes - freeSpace);
                long deleteLogFilesResult = await DeleteLogFiles(chunk, localLogManager, LogFileLocation.Archive, spaceToRemove, cancellationToken);
                // The logs folder is tried only when the archive pass freed nothing, which is also
                // what a failed or empty pass returns.
                if (deleteLogFilesResult == spaceToRemove)
                {
                    await DeleteLogFiles(chunk, localLogManager, LogFileLocation.Logs, spaceToRemove, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Utility function to print information about the verification method execution.
        /// </summary>
        private string VerificationResultsToString(ulong usedSpace, ulong freeSpace, ulong minFreeSpaceBytes, ulong initialMaxLogSpaceBytes, ulong endMaxLogSpaceBytes) {
            // The flag decides which explanation is printed; when both rules hold at once only the
            // quota message appears.
            if (!this._thresholdReached)
            {
                return $"Minimum free space left reached, min free space {minFreeSpaceBytes} bytes, actual free space {freeSpace}";
            }
            else
            {
                return $"Used space used to archive log files reached max allowed, max space allowed {endMaxLogSpaceBytes} bytes, used space is {usedSpace} bytes, used space needs to be below {initialMaxLogSpaceBytes} bytes";
            }
        }
        /// <summary>
        /// This function deletes the oldest files in a folder (based on creation).
        /// </summary>
        /// <param name="chunk">Size of the log files to upload at a time (used to delete this amount of logs at a time).</param>
        /// <param name="localLogManager">LocalLogManager object, to generate log messages of the deleted logs.</param>
        /// <param name="location">Location of the folder where you want to delete the files.</param>
        /// <param name="spaceToRemove">Amount of space needed to be freed.</param>
        /// <param name="cancellationToken">Token containing possible cancellation request.</param>
        private async Task<long> DeleteLogFiles(uint chunk, ILocalLogManager localLogManager, LogFileLocation location, long spaceToRemove, CancellationToken cancellationToken)
        {
            // Deleting from the archive is preferred; when the files chosen from the logs folder are older
            // than the ones chosen from the archive, or the archive has none, the logs folder is used instead.
            System.Collections.Generic.IList<FileInfo> filesToDelete;
            if (location == LogFileLocation.Logs)
            {
                // A direct call for the logs folder skips the comparison against the archive.
                filesToDelete = Directories.GetOldestFilesToSatisfySize(location, spaceToRemove, chunk, _settings);
            }
            else
            {
                System.Collections.Generic.IList<FileInfo> archiveFilesToDelete = Directories.GetOldestFilesToSatisfySize(LogFileLocation.Archive, spaceToRemove, chunk, _settings);
                System.Collections.Generic.IList<FileInfo> logsFilesToDelete = Directories.GetOldestFilesToSatisfySize(LogFileLocation.Logs, spaceToRemove, chunk, _settings);
                filesToDelete = archiveFilesToDelete;

                if (!filesToDelete.Any())
                {
                    filesToDelete = logsFilesToDelete;
                    location = LogFileLocation.Logs;
                }
                // The last entry of each list is compared as the newest file each pass would
                // delete; if the archive one is newer, the logs set is taken so the older data
                // goes first.
                if ((filesToDelete.Any()) && (logsFilesToDelete.Any()) && (filesToDelete.Last().LastWriteTimeUtc > logsFilesToDelete.Last().LastWriteTimeUtc))
                {
                    filesToDelete = logsFilesToDelete;
                    location = LogFileLocation.Logs;
                }
            } 
            
            // With nothing chosen, returning the full amount tells the caller that nothing was
            // freed.
            if (!filesToDelete.Any())
            {
                // We should never reach this point but just in case, we want to avoid crashes.
                return spaceToRemove;
            }

            try
            {
                // We also keep track of how many lines we deleted. 
                long linesDeleted = 0;
                // Counted inside the loop so a failure partway still leaves totals for files
                // already deleted, although the catch below discards them.
                long bytesDeleted = 0;

                // We want to return the amount of space we managed to remove for us to check if its enough or not.
                // We also keep track of the first line and the last line log we found to generate a message regarding deletion.
                await Task.Run(() =>
                {
                    foreach (FileInfo file in filesToDelete)
                    {
                        bytesDeleted += file.Length;
                        // Every file is read in full only to count its lines, which adds I/O
                        // proportional to the bytes deleted.
                        linesDeleted += File.ReadAllLines(file.FullName).Length;
                        file.Delete();
                    }
                }, cancellationToken);

                // We create a root message to announce the deletion of the logs.
                string message = GenerateLogDeletionInfo(_settings, linesDeleted, bytesDeleted,
                    filesToDelete.First().CreationTimeUtc, filesToDelete.Last().LastWriteTimeUtc);

                // We add the message in the buffer.
                localLogManager.WriteLogMessageToBuffer(message);

                // Then we see how much did we delete this time to calculate how much more to keep removing.
                long deletedBytes = bytesDeleted;
                // Clamped at zero so a deletion that overshoots the target does not return a
                // negative remainder.
                long newSpaceToRemove = spaceToRemove - deletedBytes;
                if (newSpaceToRemove < 0)
                {
                    newSpaceToRemove = 0;
                }
                _logContext.Log.Verbose($"LocalLogManager: {deletedBytes} bytes are cleaned up in order to make {spaceToRemove} bytes disk space");
                // We update the sizes we are keeping track of.
                UpdateSize(location, -bytesDeleted);
                return newSpaceToRemove;
            }
            catch (Exception e)
            {
                _logContext.Log.Error($"LocalLogManager: deleting uploaded file exception: {e}");
                // On any failure the full amount is returned as if nothing was freed, and the
                // tracked size is not reduced even for files already deleted.
                return spaceToRemove;
            }
        }

        /// <summary>
        /// This functions generates a standard message to be added when files are deleted.
        /// </summary>
        /// <param name="settings">Log settings to know if we need to generate the log in json.</param>
        /// <param name="linesDeleted">Amount of lines deleted.</param>
        /// <param name="bytesDeleted">Amount of bytes deleted.</param>
        /// <param name="startDateTime">First DateTime it was possible to find in any of the logs.</param>
        /// <param name="endDateTime">Last DateTime it was possible to find in any of the logs.</param>
        public static string GenerateLogDeletionInfo(ILoggerSettings settings, long linesDeleted, long bytesDeleted, DateTime startDateTime, DateTime endDateTime)
        {
            // We create a message to announce the deletion of the logs.
            string detailedmessage = string.Format("Deleted {0} lines, {1} bytes, ", linesDeleted, bytesDeleted) +
                string.Format("{0} seconds worth of logs starting ", (endDateTime - startDateTime).TotalSeconds) +
                string.Format("from {0} and ending at {1}.", startDateTime, endDateTime);
            string headerMessage = LogFormatUtilities.GenerateLogHeader(settings);
            // Example result: header followed by ", Payload=Deleted 120 lines, 4096 bytes, 60
            // seconds worth of logs starting from ... and ending at ...".
            return headerMessage + ", Payload=" + detailedmessage;
        }
    }
}
