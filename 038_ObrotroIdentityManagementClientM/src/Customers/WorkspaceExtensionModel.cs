/*
 * Workspace branding and sign-in options: colors, logos, storefront domain lists, sign-in policy
 * texts and flags, and a nested IdpClientConfiguration. Properties keep their camelCase names on
 * the wire, except idpClientConfiguration, which JsonProperty maps to idp_client_configuration.
 */
using System.Collections.Generic;
using Obrotro.IdentityManagement.Client.Models.Customers.Workspace.IdpClientConfiguration;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class WorkspaceExtensionModel
    {
        public string backgroundColor { get; set; }
        public string textColor { get; set; }
        public string linkColor { get; set; }
        public string headerLogo { get; set; }
        public string logonLogo { get; set; }
        public List<string> storeFrontDomains { get; set; }
        public List<string> storeFrontVanityDomains { get; set; }
        public bool promptLoginEnabled { get; set; }
        /// <summary>
        /// Nullable, unlike promptLoginEnabled, so an unset value stays null rather than becoming
        /// false.
        /// </summary>
        public bool? changePasswordEnabled { get; set; }
        public bool? customerSignInPolicyEnabled { get; set; }
        public string signInPolicyButtonText { get; set; }
        public string signInPolicyHeader { get; set; }
        public string signInPolicyText { get; set; }

        [JsonProperty("idp_client_configuration")]
        public IdpClientConfiguration idpClientConfiguration { get; set; }


    }
}
