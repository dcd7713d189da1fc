/*
 * Declares one call, Ping, as event 0 with no routing given.
 */
namespace Obrotro.IMA.SubSystems {

    [SubSystemInterface(SubSystemId.DotNetManager, 1)] 
    public interface IDotNetManager {
        [EventHandler(0x0000)]
        void Ping();
    }
}
