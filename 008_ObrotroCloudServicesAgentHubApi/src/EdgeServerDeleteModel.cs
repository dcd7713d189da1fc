/*
 * Identifies an edge server to delete by GUID id and FQDN, with an optional location and version.
 * Unlike most models here, it has no Sample.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerDeleteModel
    {
        [Sanitize]
        [GuidDataType]
        [Required(AllowEmptyStrings = false)]
        public string Id { get; set; }

        /// <summary>
        /// Required but not sanitized, unlike Id.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string Fqdn { get; set; }

        public string Location { get; set; }

        [Sanitize]
        [VersionType]
        public string CurrentVersion { get; set; }
    }
}
