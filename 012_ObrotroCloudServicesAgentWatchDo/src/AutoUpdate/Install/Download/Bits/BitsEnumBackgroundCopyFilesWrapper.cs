/*
 * Adapts a BITS file enumerator so callers step through a job's files and receive each one as an
 * IBitsBackgroundCopyFileWrapper. BitsFileDownloader reads the count, resets, then calls Next once
 * per file.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    using BITSReference1_5;

    public sealed class BitsEnumBackgroundCopyFilesWrapper : IBitsEnumBackgroundCopyFilesWrapper
    {
        private readonly IEnumBackgroundCopyFiles _files;

        public BitsEnumBackgroundCopyFilesWrapper(IEnumBackgroundCopyFiles files)
        {
            _files = files;
        }

        public void GetCount(out uint count)
        {
            _files.GetCount(out count);
        }

        public void Reset()
        {
            _files.Reset();
        }

        /// <summary>
        /// The returned file is wrapped whatever fetched reports, so callers bound their calls by
        /// GetCount.
        /// </summary>
        public void Next(uint celt, out IBitsBackgroundCopyFileWrapper file, ref uint fetched)
        {
            _files.Next(celt, out var newFile, ref fetched);
            file = new BitsBackgroundCopyFileWrapper(newFile);
        }
    }
}
