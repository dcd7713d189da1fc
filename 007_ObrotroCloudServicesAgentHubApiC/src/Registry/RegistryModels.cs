using System.Text.Json.Serialization;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.AgentHub.ApiClient.Registry
{
    /// <summary>
    /// Result of a registry operation
    /// </summary>
    public enum RegistryOperationResult
    {
        /// <summary>
        /// Values are explicit, so each stays fixed if members are reordered or inserted.
        /// </summary>
        Success = 0,
        KeyNotFound = 1,
        ValueNotFound = 2,
        Error = 3,
    }

    /// <summary>
    /// Registry operations that can be performed
    /// </summary>
    public enum RegistryOperation
    {
        /// <summary>
        /// Explicit numbers: reordering these members leaves each value unchanged.
        /// </summary>
        GetValue = 0,
        SetValue = 1,
        DeleteValue = 2,
        DeleteKey = 3,
        GetSubKeys = 4,
    }
}
