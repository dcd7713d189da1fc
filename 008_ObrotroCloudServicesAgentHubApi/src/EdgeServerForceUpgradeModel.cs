/*
 * Targets one edge server of one customer for a forced upgrade. Both ids must be non-blank, and
 * the edge server id must be in GUID form.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerForceUpgradeModel
    {
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        [Sanitize]
        [GuidDataType]
        [Required(AllowEmptyStrings = false)]
        public string EdgeServerId { get; set; }

        internal static EdgeServerForceUpgradeModel Sample
        {
            get
            {
                return new EdgeServerForceUpgradeModel
                {
                    CustomerId = "acme",
                    EdgeServerId = Guid.NewGuid().ToString()
                };
            }
        }
    }
}
