/*
 * Declares the Windows Installer (msi.dll) P/Invoke entry points, the Win32 result codes and enums
 * used with them, and the buffer length needed to receive a braced GUID string. Callers compare
 * the native return values against these constants to tell success, end of enumeration, a
 * too-small buffer and an unknown property apart.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Obrotro.CloudServices.SetupTools
{
    internal static class NativeMethods
    {
        #region Win32 Error Codes

        public const int ERROR_SUCCESS = 0;
        /// <summary>
        /// GetProductInformation expects this code from its first MsiGetProductInfo call, which
        /// probes only the value's length.
        /// </summary>
        public const int ERROR_MORE_DATA = 234;
        public const int ERROR_NO_MORE_ITEMS = 259;
        /// <summary>
        /// GetProductInformation can turn this code into an empty string instead of an exception
        /// when the caller allows it.
        /// </summary>
        public const int ERROR_UNKNOWN_PROPERTY = 1608;

        #endregion

        #region COM HRESULT Success Codes

        public const int S_OK = 0;

        #endregion



        /// <summary>
        /// Several members share a value, such as ADVERTISED and REMOVED both being 1, so turning 1
        /// back into a name cannot tell them apart.
        /// </summary>
        public enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,  // component disabled
            INSTALLSTATE_BADCONFIG = -6,          // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,
            INSTALLSTATE_SOURCEABSENT = -4,       // source absent, installed invalid
            INSTALLSTATE_MOREDATA = -3,           // supplied buffer too small
            INSTALLSTATE_INVALIDARG = -2,         // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,            // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,              // broken
            INSTALLSTATE_ADVERTISED = 1,          // advertised feature
            INSTALLSTATE_REMOVED = 1,             // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,          // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,               // installed on local drive
            INSTALLSTATE_SOURCE = 4,              // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,             // use default, local or source
        }

        /// <summary>
        /// ALL is 7, the sum of USERMANAGED (1), USERUNMANAGED (2) and MACHINE (4); FIRSTVISIBLE
        /// and NONE are both 0.
        /// </summary>
        public enum MSIINSTALLCONTEXT
        {
            MSIINSTALLCONTEXT_FIRSTVISIBLE = 0,
            MSIINSTALLCONTEXT_NONE = 0,
            MSIINSTALLCONTEXT_USERMANAGED = 1,
            MSIINSTALLCONTEXT_USERUNMANAGED = 2,
            MSIINSTALLCONTEXT_MACHINE = 4,
            MSIINSTALLCONTEXT_ALL = 7,
            MSIINSTALLCONTEXT_ALLUSERMANAGED = 8,
        }



        #region Shell Constants



        public const int MAX_PATH = 260;



        #endregion



        /// <summary>
        /// No buffer length is passed here, so the StringBuilder's capacity must already hold a
        /// braced GUID plus its terminator, which is why callers size it with GuidBufferLength.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiEnumRelatedProducts")]
        public static extern int MsiEnumRelatedProducts(

            [MarshalAs(UnmanagedType.LPWStr)] string lpUpgradeCode,

            [MarshalAs(UnmanagedType.U4)] int dwReserved,

            [MarshalAs(UnmanagedType.U4)] int iProductIndex,

            [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder lpProductBuf
        );



        /// <summary>
        /// pcchValueBuf is read as the buffer's capacity in characters and written back as the
        /// value's length; the caller first passes a null buffer with 0 to learn that length.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfo")]
        public static extern int MsiGetProductInfo(

            [MarshalAs(UnmanagedType.LPWStr)] string szProduct,

            [MarshalAs(UnmanagedType.LPWStr)] string szProperty,

            [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder lpValueBuf,

            [MarshalAs(UnmanagedType.I4)] ref int pcchValueBuf
        );



        public static readonly int GuidBufferLength;



        static NativeMethods()
        {
            Guid emptyGuid = Guid.Empty;
            // A braced GUID such as Guid.Empty in "B" format is 38 characters, and one more is
            // added for the native null terminator, giving 39.
            GuidBufferLength = emptyGuid.ToString("B").Length + 1;
        }
    }
}
