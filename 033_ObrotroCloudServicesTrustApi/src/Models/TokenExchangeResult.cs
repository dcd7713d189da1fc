/*
 * Result shared by ExchangeSecret, ExchangeAuthorizationCode, ExchangeDsAuthToken and both refresh
 * calls: the token, its principal and subject, and OpenID data.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class TokenExchangeResult
    {
        public string Principal { get; set; }

        public string Locale { get; set; }

        public string Subject { get; set; }

        public string Token { get; set; }

        public string OpenIdToken { get; set; }

        public string OpenIdTokenHint { get; set; }

        public int ExpiresIn { get; set; }
    }
}
