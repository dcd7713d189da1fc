using System;
using System.IO;
namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// Processes historical log files and passes uploadable ones to the real time queue.
    /// </summary>
    public interface IHistoricalQueueProcessor
    {
        /// <summary>Sets all initial values, such as DirectoryInfo and starting point to compare for the file name.</summary>
        void Initialize(DirectoryInfo directoryInfo, DateTime realimeStartingPoint);

        /// <summary>
        /// Process historical files for the queue.
        /// Will move Archived files into the archived folder.
        /// Files that are uploadable will be put on the upload queue.
        /// </summary>
        void ProcessChunk(uint chunk);

        /// <summary>
        /// Moves file to Archive folder
        /// </summary>
        /// <returns>false when not able to move the file</returns>
        bool MoveFileToArchive(string fileName);
    }
}
