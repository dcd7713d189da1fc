/*
 * Holds internal error-code strings, each value equal to its constant's name.
 */
namespace Obrotro.CloudServices.Registry.Api
{
    internal static class RegistryErrors
    {
        public const string InvalidRequest = "InvalidRequest";
        public const string ServiceUnavailable = "ServiceUnavailable";
    }
}
