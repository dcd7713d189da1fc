/*
 * Enumerator over a job's files: GetCount gives the total, Next fetches celt entries, Reset
 * rewinds.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public interface IBitsEnumBackgroundCopyFilesWrapper
    {
        void GetCount(out uint count);

        void Reset();

        void Next(uint celt, out IBitsBackgroundCopyFileWrapper file, ref uint fetched);

    }
}
