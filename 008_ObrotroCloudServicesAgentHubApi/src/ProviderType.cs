namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// One can either be in shared mode or in a dedicated mode.
    /// System is New for distinguishing services that are considered to be "system" critical. They still show up in the same category as Provider in the REST API (in case old connectors running without thi fix connect and upload their services to the new CC API)
    /// </summary>
    public enum ProviderType
    {
        /// <summary>
        /// Implicit values; System was added after Shared.
        /// </summary>
        Provider,
        Shared,
        System,
        /// <summary>
        /// Sentinel at maximum.
        /// </summary>
        Undefined = int.MaxValue
    }
}
