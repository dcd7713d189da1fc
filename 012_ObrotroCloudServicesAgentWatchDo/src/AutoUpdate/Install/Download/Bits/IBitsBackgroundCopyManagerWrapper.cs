/*
 * Entry point that creates new BITS jobs through the wrapper layer.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public interface IBitsBackgroundCopyManagerWrapper
    {
        IBitsBackgroundCopyJobWrapper CreateJob();
    }
}
