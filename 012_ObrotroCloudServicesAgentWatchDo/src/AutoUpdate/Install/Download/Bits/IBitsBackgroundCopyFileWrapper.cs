/*
 * Per-file BITS view returning remote URL and byte progress through out parameters.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public interface IBitsBackgroundCopyFileWrapper
    {
        void GetRemoteName(out string value);
        void GetProgress(out BITSReference1_5._BG_FILE_PROGRESS progress);
    }
}
