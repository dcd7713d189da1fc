/*
 * Request body that sets the canary state of one manifest. ManifestId and CanaryStateInfo are
 * marked Required for data-annotation validation; PreviousManifestId is optional. Sample fills
 * both ids with separate random GUIDs.
 */
using System.ComponentModel.DataAnnotations;
using http = System.Net.Http;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ManifestCanaryStateUpdateModel
    {
        [Required]
        public string ManifestId { get; set; }

        [Required]
        public CanaryStateInfo CanaryStateInfo { get; set; }

        public string PreviousManifestId { get; set; }

        internal static ManifestCanaryStateUpdateModel Sample => new ManifestCanaryStateUpdateModel
        {
            ManifestId = System.Guid.NewGuid().ToString(),
            CanaryStateInfo = CanaryStateInfo.Sample,
            PreviousManifestId = System.Guid.NewGuid().ToString()
        };
    }
}
