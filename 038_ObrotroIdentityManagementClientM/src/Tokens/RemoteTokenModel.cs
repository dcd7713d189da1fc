/*
 * A token record: its subject, its client id and its contents as a raw JSON string.
 */
namespace Obrotro.IdentityManagement.Client.Models.Tokens
{
    public sealed class RemoteTokenModel
    {
        public string Subject { get; set; }

        public string ClientId { get; set; }

        public string Json { get; set; }
    }
}
