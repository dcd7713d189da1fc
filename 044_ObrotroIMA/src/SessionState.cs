/*
 * Gives session states unsigned codes that use each value from zero to nine once; members are
 * listed by name, not by number.
 */
namespace Obrotro.IMA
{
    public enum SessionState : uint
    {
        WtsActive = 0,
        WtsConnected = 1,
        WtsConnectQuery = 2,
        WtsDisconnected = 4,
        WtsDown = 8,
        WtsIdle = 5,
        WtsInit = 9,
        WtsListen = 6,
        WtsReset = 7,
        WtsShadow = 3
    }
}
