using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Defines a number of methods for consuming SecureString instances.
    /// </summary>
    public static class SecureStringExtensions
    {
        /// <summary>
        /// Gets the clear text representation of the secure string. This method is insecure.
        /// </summary>
        public static string GetClearText(this SecureString secureString)
        {
            // Initialize the native pointer to an invalid value.

            IntPtr pointer = IntPtr.Zero;

            // The pointer starts at zero so the finally block can tell whether the allocation
            // succeeded.
            try
            {
                // Get a native pointer mapping to the secure string value.

                pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);

                // Create the clear text string from native memory.

                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // Clean up the native pointer if necessary.

                if (pointer != IntPtr.Zero)
                {
                    // The memory is zeroed before it is freed so the plain text does not stay in
                    // unmanaged memory; the returned managed string is not cleared.
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
        }
    }
}
