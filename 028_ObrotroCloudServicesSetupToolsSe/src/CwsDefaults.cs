/*
 * Holds compile-time defaults for the CWS command line parameters: the production and staging
 * service and download addresses, the CAS redirect address and client id, and the Reconfigure and
 * Staging switches.
 */
namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Represents default values for the standard CWS command line parameters.
    /// </summary>
    public static partial class CwsDefaults
    {
        public const string CwsServiceUri = "https://service.workspaces-api.example/";
        public const string CasRedirectUri = "https://secure.workspaces-api.example/";
        public const string CasClientId = "YOUR_CAS_CLIENT_ID";
        public const string DownloadUrl = "https://downloads.workspaces-api.example/downloads/";
        public const string StagingCwsServiceUri = "https://service.staging-workspaces-api.example/";
        public const string StagingDownloadUrl = "https://downloads.staging-workspaces-api.example/downloads/";
        /// <summary>
        /// Both switches default to off, so production addresses apply unless Staging is set.
        /// </summary>
        public const bool Reconfigure = false;
        public const bool Staging = false;
    }
}
