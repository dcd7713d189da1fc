namespace Obrotro.CloudServices.AgentHub.Api
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    /// <summary>
    /// Identifies the release to delete by customer and release name.
    /// </summary>
    public sealed class DeleteConnectorReleaseModel
    {
        /// <summary>
        /// The customer for whom the release is being deleted.
        /// </summary>    
        public string CustomerName { get; set; }

        /// <summary>
        /// The friendly unique name for the connector release.
        /// </summary>
        public string ReleaseName { get; set; }

        /// <summary>
        /// Only ReleaseName is set, so CustomerName stays null in the sample.
        /// </summary>
        internal static DeleteConnectorReleaseModel Sample =>
            new DeleteConnectorReleaseModel
            {
                ReleaseName = "release-a",
            };
    }
}
