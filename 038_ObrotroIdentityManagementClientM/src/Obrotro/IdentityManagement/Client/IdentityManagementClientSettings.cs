/*
 * Plain settings holding the service URL, the client id and the client secret.
 */
namespace Obrotro.IdentityManagement.Client
{
    public sealed class IdentityManagementClientSettings : IIdentityManagementClientSettings
    {
        public string ClientId { get; set; }

        public string ServiceUrl { get; set; }

        public string ClientSecret { get; set; }
    }
}
