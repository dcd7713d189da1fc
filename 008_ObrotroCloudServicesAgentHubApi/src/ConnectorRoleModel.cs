/*
 * Defines a connector role: an optional GUID id, a required short role name, a long description, a
 * parent name and the required array of provider manifests that make up the role. Every field
 * except ParentName carries validation or sanitize attributes, so ParentName accepts any string.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorRoleModel
    {
        /// <summary>
        /// Not marked Required, so a new role can leave the id out, as Sample does.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        public string Id { get; set; }
        
        [Required]
        [Sanitize]
        [ShortString]
        public string RoleName { get; set; }
        
        [Sanitize]
        [LongString]
        public string Description { get; set; }

        public string ParentName { get; set; }

        /// <summary>
        /// Required by itself only rejects a null array.
        /// </summary>
        [Required]
        [Collection]
        public ProviderManifest[] Manifests { get; set; }

        internal static ConnectorRoleModel Sample
        {
            get
            {
                return new ConnectorRoleModel
                {
                    RoleName = "Netscaler Gateway",
                    Description = "Everything needed for ngs, and nothing more",
                    Manifests = new ProviderManifest[] { new ProviderManifest { Name = "core-platform" }, new ProviderManifest { Name = "edge-service" }, new ProviderManifest { Name = "forward-proxy-service" }, new ProviderManifest { Name = "logger-service" }, new ProviderManifest { Name = "ngs-provider" }, new ProviderManifest { Name = "platform-service" }, new ProviderManifest { Name = "push-messages-service" }, new ProviderManifest { Name = "reverse-proxy-service" }, new ProviderManifest { Name = "status-report-service" }, new ProviderManifest { Name = "ui-service" } }
                };
            }
        }
    }
}
