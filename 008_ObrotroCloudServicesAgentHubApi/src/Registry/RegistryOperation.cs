namespace Obrotro.CloudServices.AgentHub.Api.Registry
{
    /// <summary>
    /// All possible registry operations.
    /// </summary>
    public enum RegistryOperation
    {
        /// <summary>
        /// GetValue is 0 and the rest follow.
        /// </summary>
        GetValue = 0,
        SetValue,
        DeleteValue,
        DeleteKey,
        GetSubKeys
    }
}
