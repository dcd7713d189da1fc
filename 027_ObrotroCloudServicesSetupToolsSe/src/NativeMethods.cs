using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Declarations for wininet.dll.
    /// </summary>
    internal static class NativeMethods
    {
        private const int ERROR_SUCCESS = 0;
        private const int URLZONE_INTERNET = 3;
        private const int PRIVACY_TYPE_FIRST_PARTY = 0;
        private const int PRIVACY_TEMPLATE_NO_COOKIES = 0;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, EntryPoint = "PrivacyGetZonePreferenceW")]
        private static extern int PrivacyGetZonePreference(int dwZone, int dwType, out int pdwTemplate, [Out] char[] pszBuffer, ref int pdwBufferLength);

        /// <summary>
        /// Whether the Internet zone's privacy setting lets sites store first-party cookies, which the sign-in page needs.
        /// Throws <see cref="Win32Exception"/> when the setting cannot be read.
        /// </summary>
        public static bool AreCookiesAllowed()
        {
            int bufferLength = 0;
            int result = PrivacyGetZonePreference(URLZONE_INTERNET, PRIVACY_TYPE_FIRST_PARTY, out int template, null, ref bufferLength);

            if (result != ERROR_SUCCESS)
            {
                throw new Win32Exception(result);
            }

            return template != PRIVACY_TEMPLATE_NO_COOKIES;
        }
    }
}
