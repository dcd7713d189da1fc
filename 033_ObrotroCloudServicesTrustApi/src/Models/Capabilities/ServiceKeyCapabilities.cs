/*
 * Returned by GetServiceKeyCapabilities: minimum and maximum signing algorithm names and a
 * Signature string.
 */
namespace Obrotro.CloudServices.Trust.Api.Models.Capabilities
{
    public class ServiceKeyCapabilities
    {
        public string MaxSigningAlgorithm { get; set; }
        public string MinSigningAlgorithm { get; set; }
        public string Signature { get; set; }
    }
}
