/*
 * Names the CWS command line parameters as string constants, each equal to its own member name, so
 * every parameter is looked up by one shared key instead of repeated literals.
 */
namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Represents standard CWS command line parameters.
    /// </summary>
    public static class CwsParameters
    {
        public const string ApplicationId = "ApplicationId";
        public const string CasToken = "CasToken";
        public const string CasRedirectUri = "CasRedirectUri";
        public const string CasClientId = "CasClientId";
        public const string ServiceAddressFormat = "ServiceAddressFormat";
        public const string CasClientSecret = "CasClientSecret";
        public const string CustomerName = "CustomerName";
        public const string CustomerEntitlements = "CustomerEntitlements";
        /// <summary>
        /// Reconfigure, Staging and DownloadUrl share their names with members of CwsDefaults,
        /// which holds their default values.
        /// </summary>
        public const string Reconfigure = "Reconfigure";
        public const string Staging = "Staging";
        public const string EdgeServerId = "EdgeServerId";
        public const string AuthenticationServiceKey = "AuthenticationServiceKey";
        public const string AuthenticationPrivateKey = "AuthenticationPrivateKey";
        public const string Quiet = "Quiet";
        public const string DownloadUrl = "DownloadUrl";
    }
}
