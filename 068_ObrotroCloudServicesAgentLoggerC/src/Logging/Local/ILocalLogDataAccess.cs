using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// Stores and looks up the metadata of each log file.
    /// </summary>
    public interface ILocalLogDataAccess
    {
        /// <summary>
        /// This method attempts to Get the log file specified by the path. If no record exists it will insert the information and return back the LogFileMetaData object
        /// </summary>
        Task<LogFileMetaData> GetLogFileRecordByPath(string path);
    }
}
