/*
 * Lists three session actions with explicit numeric values from zero to two.
 */
namespace Obrotro.XenApp.Service
{
    internal enum SessionOperations
    {
        Disconnect = 0,
        Logoff = 1,
        SendMessage = 2,
    }
}
