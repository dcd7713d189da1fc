using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Cleans up the local log: files rolled from the log file are kept up to MaximumArchivedFiles, the oldest
    /// beyond that are deleted, once at start and then every CleanupInterval.
    /// </summary>
    public class EtwLogManager : IEtwLogManager
    {
        public const int MaximumArchivedFiles = 20;

        public static readonly TimeSpan CleanupInterval = TimeSpan.FromMinutes(10);

        private readonly IEtwLogConfiguration _configuration;
        private readonly ILogContext _logContext;

        public EtwLogManager(IEtwLogConfiguration configuration, ILogContext logContext)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                CleanUp();

                try
                {
                    await Task.Delay(CleanupInterval, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private void CleanUp()
        {
            try
            {
                var directory = Path.GetDirectoryName(_configuration.FilePath);
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                {
                    return;
                }

                // Rolled files carry the log file's name with a suffix before the extension, e.g. "x.log" rolls to
                // "x20240131.log".
                var name = Path.GetFileNameWithoutExtension(_configuration.FilePath);
                var extension = Path.GetExtension(_configuration.FilePath);
                var rolledFiles = new DirectoryInfo(directory).GetFiles(name + "*" + extension)
                    .Where(f => !string.Equals(f.FullName, Path.GetFullPath(_configuration.FilePath), StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .Skip(MaximumArchivedFiles);

                foreach (var file in rolledFiles)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (IOException ex)
                    {
                        // The file being written is held open; it goes in a later round.
                        _logContext.Log.Warning($"EtwLogManager : Could not delete {file.FullName} : {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"EtwLogManager : Local log cleanup failed : {ex}");
            }
        }
    }
}
