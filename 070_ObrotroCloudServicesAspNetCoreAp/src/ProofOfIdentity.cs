/*
 * Shape of a service's proof of identity as read from JSON; the client reads Expiration as seconds
 * since 1970.
 */
namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  internal class ProofOfIdentity
  {
    public string Service { get; set; }
    public string InstanceId { get; set; }
    public string ServiceProfile { get; set; }
    public PublicKeyCollection PublicKeys { get; set; }
    public ulong Expiration { get; set; }
    public string Thumbprint { get; set; }
    public string Signature { get; set; }
  }
}
