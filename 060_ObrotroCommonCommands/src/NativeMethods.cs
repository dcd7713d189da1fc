/*
 * Declares the ole32 CoSetProxyBlanket import, which sets the authentication and impersonation
 * settings a COM proxy uses. It returns an HRESULT as an int.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        #region ole32.dll
        /// <summary>
        /// SetLastError is false because failures are reported through the returned HRESULT.
        /// </summary>
        [DllImport("ole32.dll", SetLastError = false)]
        public static extern int CoSetProxyBlanket(
            IntPtr pProxy,
            int dwAuthnSvc,
            int dwAuthzSvc,
            IntPtr pServerPrincName,
            int pAuthnLevel,
            int pImpLevel,
            IntPtr pAuthInfo,
            int capabilities
            );
        #endregion
    }
}
