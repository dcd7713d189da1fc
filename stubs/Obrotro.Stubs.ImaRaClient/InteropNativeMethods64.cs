// Stand-in for the 64-bit native IMA remote access client library (ImaRaClient64) as the IMA
// interop assembly imports it: its one entry point, IMA_IsUserObrotroAdmin_V2, is answered by the
// in-process farm (ImaFarm.cs) from the administrators it holds, in the same way the remote access
// client's entry points are (see UnsafeNativeMethods64.cs). The interop assembly builds without
// its own DllImport class (IMA_CLIENT_STAND_IN) and binds to this one.
using System;
using Obrotro.Stubs.ImaRaClient;

namespace Obrotro.IMA.Interop
{
    public static class UnsafeNativeMethods64
    {
        public static int IMA_IsUserObrotroAdmin_V2(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges)
        {
            return ImaFarm.Current.IsUserAdmin(out userType, arraySize, out privilegeCount, privileges);
        }
    }
}
