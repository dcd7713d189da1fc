/*
 * Outcome of uploading one log file, reported to the local manager.
 */
namespace Obrotro.CloudServices.AgentLogger.Core
{
    public enum FileUploadResult
    {
        Succeded,
        Failed,
        FileNotFound
    }
}
