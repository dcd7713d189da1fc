namespace Obrotro.CloudServices.AgentHub.Api.Registry
{
    /// <summary>
    /// All registry operations (read, create and delete) will return this result.
    /// </summary>
    public enum RegistryOperationResult
    {
        /// <summary>
        /// Zero is success; the others are failures.
        /// </summary>
        Success = 0,
        KeyNotFound  = 1,
        ValueNotFound = 2,
        Error = 3,
    }
}
