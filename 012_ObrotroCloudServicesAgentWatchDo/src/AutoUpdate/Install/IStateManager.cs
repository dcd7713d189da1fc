/*
 * Saves and loads one state object of reference type T.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    interface IStateManager<T> where T : class
    {
        bool SaveState(T state);

        T LoadState();
    }
}
