/*
 * Pairs a version string with a package string, with no checks.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRestorePackageBundleModel
    {
        public string Version { get; set; }
        public string Package { get; set; }
    }
}
