/*
 * Carries one required customer id; null, empty and whitespace-only values fail validation.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerForceUpgradeAllModel
    {
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        internal static EdgeServerForceUpgradeAllModel Sample
        {
            get
            {
                return new EdgeServerForceUpgradeAllModel
                {
                    CustomerId = "acme"
                };
            }
        }
    }
}
