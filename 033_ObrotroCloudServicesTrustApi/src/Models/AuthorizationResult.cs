/*
 * Answer from Authorize: IsAuthorized with an AuthorizationCode for the outcome, plus the
 * customer, user, service and instance it reports.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AuthorizationResult
    {
        /// <summary>
        /// Stays Unknown unless the response sets it.
        /// </summary>
        public AuthorizationCode AuthorizationCode { get; set; }

        public string CustomerId { get; set; }

        public string InstanceId { get; set; }

        public bool IsAuthorized { get; set; }

        public bool IsMultiTenantServiceKey { get; set; }

        public string ServiceName { get; set; }

        public bool SignatureVerificationFailed { get; set; }

        public string UserId { get; set; }

        public string UserPrincipal { get; set; }
    }
}
