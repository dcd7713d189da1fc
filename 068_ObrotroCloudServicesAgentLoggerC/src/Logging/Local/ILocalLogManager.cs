using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// Owns the local log files and their upload queue.
    /// </summary>
    public interface ILocalLogManager : IDisposable
    {
        /// <summary>
        /// Only one file needs to be uploaded at a time per agent. 
        /// This function polls the real time log and returns the highest priority file.
        /// </summary>
        /// <returns>null if there were no valid files to process</returns>
        string GetUploadableLogFile();

        /// <summary>
        /// Callback for the cloud thread to specify a result for the log file being processed.
        /// </summary>
        void SetFileUploadResult(string logFile, FileUploadResult result);

        /// <summary>
        /// Will spawn the log file historical process loop.
        /// </summary>
        Task StartAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Writes the message to the log file stream
        /// </summary>
        void WriteLogMessageToBuffer(string logMessage);

        /// <summary>
        /// Initialize queue processors and DB
        /// </summary>
        void Initialize();
    }
}
