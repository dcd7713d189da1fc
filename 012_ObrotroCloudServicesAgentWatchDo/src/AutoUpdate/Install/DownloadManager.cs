/*
 * Prepares and runs installer downloads. BuildDownloadEntity turns a package descriptor into a
 * FileDownloadEntity with one of three outcomes. It is Error when the link or version is missing.
 * It is Succeeded when a file of the same name on disk has the expected version and passes
 * signature verification. Otherwise any existing copy is backed up and the entity is NotStarted.
 * DownloadEntitiesAsync has to be called with those entities afterwards, because it downloads only
 * the NotStarted ones, through BITS with an HttpClient fallback, or through HttpClient alone when
 * configuration says so. All disk access goes through the injected IFileSystem.
 */
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
using Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public class DownloadManager : IDownloadManager
    {
        private readonly ILogContext _logger;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Handed unchanged to every HttpFileDownloader this class creates; it stays null when the
        /// constructor is not given one.
        /// </summary>
        private readonly HttpMessageHandler _httpMessageHandler;
        /// <summary>
        /// Handed unchanged to every BitsFileDownloader; it stays null when the constructor is not
        /// given one.
        /// </summary>
        private readonly IBitsBackgroundCopyManagerWrapperFactory _bitsFactory;
        private readonly IFileSystem _fileSystem;

        public DownloadManager(
            ILogContext logger,
            IAuthenticationManager authenticationManager,
            IConfiguration configuration,
            HttpMessageHandler handler = null,
            IBitsBackgroundCopyManagerWrapperFactory factory = null,
            IFileSystem fileSystem = null)
        {
            _logger = logger;
            _authenticationManager = authenticationManager;
            _configuration = configuration;
            _httpMessageHandler = handler;
            _bitsFactory = factory;
            // Only the file system gets a concrete default here; the handler and BITS factory are
            // passed on to the downloaders as they arrive.
            _fileSystem = fileSystem ?? new FileSystem();
        }

        // Get the Path of Base Directory for storing the exe
        public string DefaultDownloadLocation => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\WorkspaceCloud\InstallExes";

        /// <summary>
        /// BuildDownloadEntity always backs up into this folder, even when the caller passes a
        /// different download location.
        /// </summary>
        public string DefaultBackupLocation => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\WorkspaceCloud\InstallExes\InstallExesBackup";

        /// <summary>
        /// The two early checks return an Error entity with a null local path, which
        /// DownloadEntitiesAsync skips because its status is not NotStarted.
        /// </summary>
        public FileDownloadEntity BuildDownloadEntity(PackageDescriptor descriptor, string downloadLocation = null)
        {
            if (string.IsNullOrEmpty(descriptor.Location))
            {
                _logger.Log.Information("The download link was null or empty");

                return new FileDownloadEntity(descriptor.Location, null)
                {
                    Message = "The download link was null or empty",
                    Status = FileDownloadStatus.Error
                };
            }

            if (string.IsNullOrEmpty(descriptor.ExpectedVersion))
            {
                _logger.Log.Information("The file version was null or empty");

                return new FileDownloadEntity(descriptor.Location, null)
                {
                    Message = "The file version was null or empty",
                    Status = FileDownloadStatus.Error
                };
            }

            // Only null falls back to the default folder; an empty string is kept as given.
            if (downloadLocation == null)
            {
                downloadLocation = DefaultDownloadLocation;
            }

            string fileName = null;

            try
            {
                var downloadUri = new Uri(descriptor.Location);
                fileName = downloadUri.Segments.Last();
                _fileSystem.Directory.CreateDirectory(downloadLocation);
                var filePath = Path.Combine(downloadLocation, fileName);

                //// The if condition below suggests that the exe was already downloaded in a previous run.
                //// File path alone cannot be used to avoid downloading because the same file can be overwritten in Azure Blob with different content.
                //// Validate file path, file version and file content to suggest that installation exe is already downloaded.
                //// Check the version of the file in System to that on Azure Blob
                if (_fileSystem.File.Exists(filePath))
                {
                    var localFileVersion = _fileSystem.FileVersion.GetFileVersion(filePath);
                    var hasSameVersion = string.Equals(localFileVersion, descriptor.ExpectedVersion, StringComparison.OrdinalIgnoreCase);

                    if (hasSameVersion)
                    {
                        // Check the Signature of the downloaded file
                        if (_authenticationManager.VerifyInstaller(filePath, new[] { descriptor.Signature }))
                        {
                            _logger.Log.Information($"{fileName} already downloaded.");

                            return new FileDownloadEntity(descriptor.Location, filePath)
                            {
                                Message = $"{fileName} already downloaded.",
                                Status = FileDownloadStatus.Succeeded
                            };
                        }

                        // A same-version file that fails the signature check is removed, and the
                        // method goes on to the NotStarted path so the file is fetched again.
                        _fileSystem.File.Delete(filePath);

                        _logger.Log.Information($"{fileName} Signature Validation Failed for the file present in local. Deleting and re-downloading the file from blob. Local and remote version of the file : " + descriptor.ExpectedVersion);
                    }
                    else
                    {
                        // On a version mismatch the old file is left in place, so the backup step
                        // below can copy it aside.
                        _logger.Log.Information($"{fileName} version check failed. Local version : {localFileVersion} and remote version : {descriptor.ExpectedVersion}");
                    }
                }

                // Runs for every entity that needs a download. After a failed signature the local
                // file is already gone, so this step then only removes any earlier backup of that
                // name.
                BackupPreviousPackageIfExist(downloadLocation, DefaultBackupLocation, fileName);

                // NotStarted with the target path is the only status DownloadEntitiesAsync acts
                // on.
                return new FileDownloadEntity(descriptor.Location, filePath)
                {
                    Status = FileDownloadStatus.NotStarted
                };
            }
            catch (Exception e)
            {
                // GetBaseException reduces a wrapped exception to its innermost one. Any failure
                // in the try, including one from the backup step, yields an Error entity instead
                // of propagating.
                e = e.GetBaseException();
                _logger.Log.Error($"Creation of download entity failed for {fileName} with message={e.Message}");

                return new FileDownloadEntity(descriptor.Location, null)
                {
                    Message = e.Message,
                    Status = FileDownloadStatus.Error
                };
            }
        }

        /// <summary>
        /// Returns the downloader's result for the pending entities, with Entities replaced by the
        /// full input list. An empty list, or one where nothing is NotStarted, succeeds at once
        /// without creating a downloader.
        /// </summary>
        public async Task<FileDownloadJob> DownloadEntitiesAsync(IList<FileDownloadEntity> entities, CancellationToken cancellationToken)
        {
            // Only entities that are NotStarted are downloaded. If none are pending, downloading
            // is skipped and Succeeded = true is reported.
            var pendingEntities = entities.Where(e => e.Status == FileDownloadStatus.NotStarted).ToList();
            if (pendingEntities.Count == 0)
            {
                return new FileDownloadJob
                {
                    Entities = entities,
                    Succeeded = true
                };
            }

            // When true, HttpClient is used alone; when false, BITS is tried first and HttpClient
            // is the fallback.
            var newDownloadDisabled = _configuration.NewDownloadDisabled;
            var filesDescription = string.Join(",", pendingEntities.Select(e => e.RemoteUrl));
            _logger.Log.Information(
                $"Starting download of files {filesDescription} using {(newDownloadDisabled ? "HttpClient" : "BITS")}");

            var fileDownloaderResult = await FileDownloaderFactory(newDownloadDisabled).DownloadAsync(pendingEntities, cancellationToken).ConfigureAwait(false);

            // In case it is the first attempt with BITS try to download it with another mechanism that could succeed
            if (!newDownloadDisabled && !fileDownloaderResult.Succeeded)
            {
                _logger.Log.Information($"Retrying Download of files {filesDescription} falling back to HttpClient, previous BITS operation failed, message={fileDownloaderResult.Message}");

                // The fallback re-sends every pending entity, not only those BITS missed. Its
                // result replaces the BITS result entirely, so the Elapsed logged below covers
                // only this second attempt.
                fileDownloaderResult = await FileDownloaderFactory(true).DownloadAsync(pendingEntities, cancellationToken).ConfigureAwait(false);
            }

            // The caller then sees every entry, including those skipped as not pending.
            fileDownloaderResult.Entities = entities;

            // Elapsed is truncated to whole seconds, so 59.9 s logs as 59.
            _logger.Log.Information($"Download of files {filesDescription} completed, result={fileDownloaderResult.Succeeded}, duration={(int)fileDownloaderResult.Elapsed.TotalSeconds} seconds");

            return fileDownloaderResult;
        }

        /// <summary>
        /// Deletes only .exe files directly in the default download folder, so the backup subfolder
        /// is untouched. A file that cannot be deleted is logged and the loop moves on; the method
        /// does not report which files remain.
        /// </summary>
        public void DeleteInstallationExes()
        {
            // Same folder as DefaultDownloadLocation; a custom location passed to
            // BuildDownloadEntity is not cleaned here.
            string installWorkingDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\InstallExes");

            if (_fileSystem.Directory.Exists(installWorkingDirectory))
            {
                foreach (string filePath in _fileSystem.Directory.EnumerateFiles(installWorkingDirectory, "*.exe", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        _fileSystem.File.Delete(filePath);
                    }
                    catch (Exception exception)
                    {
                        _logger.Log.Error($"Failed to delete '{filePath}'. The executable is likely still running. Error: {exception.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Makes a fresh downloader on each call, so the BITS attempt and the HttpClient fallback
        /// each get their own instance and progress subscription.
        /// </summary>
        private IFileDownloader FileDownloaderFactory(bool newDownloadDisabled)
        {
            IFileDownloader fileDownloader = newDownloadDisabled ?
                (IFileDownloader)new HttpFileDownloader(_httpMessageHandler) :
                new BitsFileDownloader(_bitsFactory, _configuration, _logger.Log);

            // Progress is only logged; N0 adds group separators, so 1048576 prints as 1,048,576
            // under an English culture.
            fileDownloader.Progress += (_, eventArgs) =>
                _logger.Log.Information($"Files {eventArgs.RemoteUrls} state {eventArgs.State}, " +
                                        $"bytes (total={eventArgs.BytesTotal:N0} - " +
                                        $"transferred={eventArgs.BytesTransferred:N0})");

            return fileDownloader;
        }

        // Backup the older package if the file exists
        private void BackupPreviousPackageIfExist(string sourceDirectory, string destinationDirectory, string fileName)
        {
            // Source and backup share the file name, so one backup is kept per installer name and
            // each new one replaces the last.
            string sourceFilePath = Path.Combine(sourceDirectory, fileName);
            string destinationFilePath = Path.Combine(destinationDirectory, fileName);

            if (!_fileSystem.Directory.Exists(destinationDirectory))
            {
                _fileSystem.Directory.CreateDirectory(destinationDirectory);
            }

            // Delete the previous Build backup file
            if (_fileSystem.File.Exists(destinationFilePath))
            {
                // The old backup is removed before the source is checked, so when no source file
                // exists the backup of that name simply disappears.
                _fileSystem.File.Delete(destinationFilePath);
            }

            // Copy the exe files to the configured backup location
            if (_fileSystem.File.Exists(sourceFilePath))
            {
                // Copy rather than move, so the original stays at the path returned in the
                // NotStarted entity.
                _fileSystem.File.Copy(sourceFilePath, destinationFilePath, true);
            }
        }
    }
}
