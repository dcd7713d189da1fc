/*
 * Stage of one file download; NotStarted is the zero default value.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download
{
    public enum FileDownloadStatus
    {
        NotStarted,
        Started,
        Succeeded,
        Error
    }
}
