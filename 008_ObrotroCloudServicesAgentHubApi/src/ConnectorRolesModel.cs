/*
 * Wraps connector roles for a request or response and requires a non-null Roles sequence. Sample
 * holds the single role sample.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorRolesModel
    {
        /// <summary>
        /// Required by itself rejects only null, not an empty sequence.
        /// </summary>
        [Required]
        [Collection]
        public IEnumerable<ConnectorRoleModel> Roles { get; set; }

        internal static ConnectorRolesModel Sample
        {
            get
            {
                return new ConnectorRolesModel
                {
                    Roles = new ConnectorRoleModel[] { ConnectorRoleModel.Sample }
                };
            }
        }
    }
}
