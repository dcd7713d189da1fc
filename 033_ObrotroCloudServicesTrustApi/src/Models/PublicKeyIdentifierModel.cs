/*
 * Selects by service and instance the key that DisablePublicKey or EnablePublicKey acts on.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public sealed class PublicKeyIdentifierModel
    {
        public string Service { get; set; }

        public string Instance { get; set; }
    }
}
