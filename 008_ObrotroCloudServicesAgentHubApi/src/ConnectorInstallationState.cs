/*
 * Reports the minimum supported connector version and a version state string bound to the
 * VersionState enum's member names.
 */
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorInstallationState
    {
        public string MinimumSupportedVersion { get; set; }

        [CustomEnum(typeof(VersionState))]
        public string VersionState { get; set; }

        internal static ConnectorInstallationState Sample
        {
            get
            {
                // Api.VersionState names the enum, because the bare name VersionState inside this
                // class resolves to the string property.
                return new ConnectorInstallationState
                {
                    VersionState = Api.VersionState.Normal.ToString(),
                    MinimumSupportedVersion = "5.0.0"
                };
            }
        }
    }
}
