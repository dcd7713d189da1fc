namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold registry operations
    /// </summary>
    public enum RegistryOperation
    {
        /// <summary>
        /// Get the value of a specific registry.
        /// </summary>
        GetValue,

        /// <summary>
        /// Set the value of a specific registry.
        /// </summary>
        SetValue,

        /// <summary>
        /// Delete the value of a specific registry value.
        /// </summary>
        DeleteValue,

        /// <summary>
        /// Delete the value of a specific registry key.
        /// </summary>
        DeleteKey,

        /// <summary>
        /// Get the subkeys under specific registry key.
        /// </summary>
        GetSubKeys
    }
}
