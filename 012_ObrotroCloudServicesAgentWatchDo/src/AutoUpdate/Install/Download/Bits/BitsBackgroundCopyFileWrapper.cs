/*
 * Adapts one BITS file COM object to IBitsBackgroundCopyFileWrapper by forwarding each call
 * unchanged. BitsFileDownloader uses it to read a file's remote URL and byte progress through an
 * interface.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    using BITSReference1_5;

    public sealed class BitsBackgroundCopyFileWrapper : IBitsBackgroundCopyFileWrapper
    {
        private readonly IBackgroundCopyFile _file;

        public BitsBackgroundCopyFileWrapper(IBackgroundCopyFile file)
        {
            _file = file;
        }

        public void GetRemoteName(out string value)
        {
            _file.GetRemoteName(out value);
        }

        public void GetProgress(out _BG_FILE_PROGRESS progress)
        {
            _file.GetProgress(out progress);
        }
    }
}
