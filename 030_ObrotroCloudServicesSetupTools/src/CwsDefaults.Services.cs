using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Service addresses and deployment defaults shared by the setup bundle, its UI and the custom actions.
    /// </summary>
    public static partial class CwsDefaults
    {
        /// <summary>
        /// A connector whose clock differs from the cloud's by this much or more cannot authenticate.
        /// </summary>
        public static readonly TimeSpan AllowedTimeDifferenceFromUtc = TimeSpan.FromMinutes(5);

        public const string GeoServiceUri = "https://service.{0}.workspaces-api.example/";
        public const string StagingGeoServiceUri = "https://service.{0}.staging-workspaces-api.example/";
        public const string AuthorizeScope = "openid";
        public const string AuthorizeUri = CasRedirectUri + "authorize";
        public const string StagingAuthorizeUri = "https://secure.staging-workspaces-api.example/authorize";
        public const string TestAuthorizeUri = "https://secure.test-workspaces-api.example/authorize";

        /// <summary>
        /// Returns the endpoints of the given deployment location.
        /// </summary>
        public static GalnozoDeploymentParameters GetDeploymentParameters(DeploymentLocation deploymentLocation)
        {
            switch (deploymentLocation)
            {
                case DeploymentLocation.Commercial:
                    return new GalnozoDeploymentParameters
                    {
                        CwsServiceUri = CwsServiceUri,
                        GeoServiceUri = GeoServiceUri,
                        DownloadUrl = DownloadUrl,
                        AthenaClientId = CasClientId,
                        AthenaAuthorizeScope = AuthorizeScope,
                        AthenaAuthorizeUri = AuthorizeUri,
                        StagingCwsServiceUri = StagingCwsServiceUri,
                        StagingGeoServiceUri = StagingGeoServiceUri,
                        StagingDownloadUrl = StagingDownloadUrl,
                        StagingAthenaClientId = CasClientId,
                        StagingAthenaAuthorizeUri = StagingAuthorizeUri,
                        TestAthenaClientId = CasClientId,
                        TestAthenaAuthorizeUri = TestAuthorizeUri
                    };
                default:
                    throw new ArgumentOutOfRangeException(nameof(deploymentLocation), deploymentLocation, "Unknown deployment location.");
            }
        }

        /// <summary>
        /// Builds the address of a service for a customer: "https://service" in the format becomes "https://&lt;service&gt;"
        /// and the path is the customer, or "root" without one. A service listed in BranchIntegrationServices is addressed
        /// through BranchIntegrationServiceAddressFormat instead.
        /// </summary>
        public static Uri GenerateServiceUri(string format, string service, string customer = null, IDictionary<string, string> properties = null)
        {
            if (properties != null && properties.TryGetValue("BranchIntegrationServiceAddressFormat", out string branchIntegration) &&
                !string.IsNullOrWhiteSpace(branchIntegration) && properties.TryGetValue("BranchIntegrationServices", out string branchIntegrationServices) &&
                !string.IsNullOrWhiteSpace(branchIntegrationServices) && branchIntegrationServices.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Any(s => s.Equals(service, StringComparison.OrdinalIgnoreCase)))
            {
                format = branchIntegration;
            }

            return new UriBuilder(format.Replace("https://service", "https://" + service))
            {
                Path = string.IsNullOrEmpty(customer) ? "root" : customer
            }.Uri;
        }

        /// <summary>
        /// Returns the service address format of a customer's geo: GeoServiceAddressFormat with the geo in place of {0}. Without
        /// a geo or a geo format, ServiceAddressFormat is returned.
        /// </summary>
        public static string GetGeoServiceTemplate(string geo, IDictionary<string, string> properties)
        {
            properties.TryGetValue("ServiceAddressFormat", out string serviceAddressFormat);

            if (string.IsNullOrWhiteSpace(geo) ||
                !properties.TryGetValue("GeoServiceAddressFormat", out string geoServiceAddressFormat) ||
                string.IsNullOrWhiteSpace(geoServiceAddressFormat))
            {
                return serviceAddressFormat;
            }

            return string.Format(CultureInfo.InvariantCulture, geoServiceAddressFormat, geo.Trim().ToLowerInvariant());
        }
    }
}
