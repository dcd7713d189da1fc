namespace Obrotro.IdentityManagement.Client.Models.OIDC
{
    /// <summary>
    /// The token endpoint's answer to a password grant; names match the JSON keys.
    /// </summary>
    public sealed class TokenResponseModel
    {
        public string access_token { get; set; }

        public string id_token { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        public int expires_in { get; set; }
    }
}
