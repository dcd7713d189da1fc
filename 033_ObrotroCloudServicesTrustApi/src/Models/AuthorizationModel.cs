/*
 * Input to Authorize, pairing the caller's identity, customer and Header with a Mode that picks
 * bearer token, service key, both or either.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AuthorizationModel
    {
        public IEnumerable<AuthorizationScope> AuthorizationScopes { get; set; }

        public bool? AuthorizeCustomAdministrators { get; set; }

        public string CallerInstanceId { get; set; }

        public string CallerServiceName { get; set; }

        public string Customer { get; set; }

        public string Header { get; set; }

        /// <summary>
        /// Defaults to BearerToken, the zero value, when not set.
        /// </summary>
        public AuthorizationMode Mode { get; set; }
        
        public bool? MultiTenantServiceKeyOnly { get; set; }

        public bool? RootCustomerOnly { get; set; }

        public string TargetUrl { get; set; }
    }
}
