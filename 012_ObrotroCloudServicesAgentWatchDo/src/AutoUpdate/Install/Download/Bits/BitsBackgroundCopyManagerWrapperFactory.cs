/*
 * Builds a new BitsBackgroundCopyManagerWrapper on every Create call.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    public sealed class BitsBackgroundCopyManagerWrapperFactory : IBitsBackgroundCopyManagerWrapperFactory
    {
        public IBitsBackgroundCopyManagerWrapper Create()
        {
            return new BitsBackgroundCopyManagerWrapper();
        }
    }
}
