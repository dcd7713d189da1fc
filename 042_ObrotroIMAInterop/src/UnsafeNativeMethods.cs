/*
 * Routes the native admin check to the 32-bit or 64-bit binding according to the bitness of the
 * running process, so callers use a single entry point.
 */
using System;
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.IMA.Interop
{
    internal static class UnsafeNativeMethods
    {
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", Justification = "Only accessing numberic data read-only")]
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Only accessing numberic data read-only")]
        public static int IMA_IsUserObrotroAdmin_V2(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges)
        {
            if (Is32Bit)
            {
                return UnsafeNativeMethods32.IMA_IsUserObrotroAdmin_V2(out userType, arraySize, out privilegeCount, privileges);
            }
            else
            {
                return UnsafeNativeMethods64.IMA_IsUserObrotroAdmin_V2(out userType, arraySize, out privilegeCount, privileges);
            }
        }

        /// <summary>
        /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; the value is computed once,
        /// during type initialization.
        /// </summary>
        private static readonly bool Is32Bit = (IntPtr.Size == 4);
    }
}
