namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Defines the operation result.
    /// </summary>
    public enum RegistryOperationResult
    {
        /// <summary>
        /// Operation was sucessfully
        /// </summary>
        Success,

        /// <summary>
        /// Registry key not found
        /// </summary>
        KeyNotFound,

        /// <summary>
        /// Registry value not found
        /// </summary>
        ValueNotFound,

        /// <summary>
        /// Operation responsed with error.
        /// </summary>
        Error
    }
}
