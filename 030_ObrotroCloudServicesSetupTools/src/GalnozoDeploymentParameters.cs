/*
 * A plain settable bag of endpoint strings with no defaults or checks, so any property left unset
 * stays null.
 */
namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// The service, download and sign-in endpoints of one deployment location, for production, staging and test.
    /// </summary>
    public sealed class GalnozoDeploymentParameters
    {
        /// <summary>
        /// Unprefixed properties hold the production values, and the Staging and Test prefixes mark
        /// the other environments.
        /// </summary>
        public string CwsServiceUri { get; set; }

        public string GeoServiceUri { get; set; }

        public string DownloadUrl { get; set; }

        public string AthenaClientId { get; set; }

        public string AthenaAuthorizeScope { get; set; }

        public string AthenaAuthorizeUri { get; set; }

        public string StagingCwsServiceUri { get; set; }

        public string StagingGeoServiceUri { get; set; }

        public string StagingDownloadUrl { get; set; }

        public string StagingAthenaClientId { get; set; }

        public string StagingAthenaAuthorizeUri { get; set; }

        /// <summary>
        /// Test has only a client id and an authorize URI, and neither staging nor test has a scope
        /// property.
        /// </summary>
        public string TestAthenaClientId { get; set; }

        public string TestAthenaAuthorizeUri { get; set; }
    }
}
