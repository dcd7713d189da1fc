/*
 * Pairs a client id with its secret, the same pair ExchangeSecret takes as separate arguments.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ClientCredentials
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
