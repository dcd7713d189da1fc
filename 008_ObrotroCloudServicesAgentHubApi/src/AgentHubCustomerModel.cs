/*
 * Carries a customer's name, display name and list of service names, and Sample builds one fixed
 * example instance.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class AgentHubCustomerModel
    {
        /// <summary>
        /// RegularExpressionAttribute must match the whole string, so "acme" passes but "acme inc"
        /// fails; [Required] rejects null, empty and whitespace-only names.
        /// </summary>
        [Required]
        [RegularExpression("[^\\s]+")]
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string[] Services { get; set; }

        internal static AgentHubCustomerModel Sample
        {
            get
            {
                return new AgentHubCustomerModel { Name = "acme", DisplayName = "acme inc", Services = new string[] { "XenApp", "XenDesktop" } };
            }
        }
    }
}
