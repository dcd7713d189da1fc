/*
 * Holds a signing key and a serialized settings string, both readable and writable.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public interface ISecureSettings
    {
        string AuthenticationSigningKey { get; set; }

        string SerializedSettings { get; set; }
    }
}
