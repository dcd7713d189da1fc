using System;
using System.Runtime.InteropServices;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Shares its signature with both imports below, so a caller can bind whichever library matches
    /// the process bitness. privileges points to a caller-owned buffer of arraySize entries.
    /// </summary>
    internal delegate int IsUserObrotroAdminDelegate(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges);

    internal static class UnsafeNativeMethods32
    {
        /// <summary>
        /// The 32-bit build of the native client library. It is only found if the DLL sits on the
        /// loader's search path.
        /// </summary>
        [DllImport("ImaRaClient", CharSet = CharSet.Unicode)]
        internal static extern int IMA_IsUserObrotroAdmin_V2(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges);
    }

#if !IMA_CLIENT_STAND_IN
    internal static class UnsafeNativeMethods64
    {
        /// <summary>
        /// Same entry point as the 32-bit import, loaded from the 64-bit library.
        /// </summary>
        [DllImport("ImaRaClient64", CharSet = CharSet.Unicode)]
        internal static extern int IMA_IsUserObrotroAdmin_V2(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges);
    }
#endif

}
