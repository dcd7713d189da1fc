/*
 * Body for creating a CIP client; it carries only issuer_fqdn.
 */
namespace Obrotro.IdentityManagement.Client.Models.CipClients
{
    public sealed class CreateCipClientModel
    {
        public string issuer_fqdn { get; set; }
    }
}
