using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.Registry
{
    /// <summary>
    /// Result of registry value getting
    /// </summary>
    public sealed class RegistryResult
    {
        /// <summary>
        /// Holds whatever was read, typed as dynamic because registry kinds differ.
        /// </summary>
        public dynamic Value { get; set; }
        public RegistryOperationResult OperationResult { get; set; }
    }

    /// <summary>
    /// Result of registry sub key getting
    /// </summary>
    public sealed class RegistrySubKeysResult
    {
        /// <summary>
        /// Free text that goes with OperationResult, for example on failure.
        /// </summary>
        public string OperationMessage { get; set; }

        public RegistryOperationResult OperationResult { get; set; }
        public List<EdgeServerRegistrySubKeyResultModel> Value { get; set; }
    }
}
