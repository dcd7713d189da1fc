namespace Obrotro.CloudServices.Trust.Api.Models
{
    /// <summary>
    /// Model class for rest api request and response for token exchange.
    /// </summary>
    public class OpenIdTokenModel
    {
        /// <summary>
        /// Gets or sets openId token.
        /// </summary>
        public string OpenIdToken { get; set; }

        /// <summary>
        /// Gets or sets customerId.
        /// </summary>
        public string CustomerId { get; set; }

    }
}
