namespace Obrotro.CloudServices.ServiceRuntime.Environment
{
    /// <summary>
    /// Some well known constants for Azure clouds.
    /// </summary>
    public static class EnvironmentNames
    {
        /// <summary>
        /// The China cloud environment name. It is one of the values listed for the
        /// AzureEnvironmentName setting.
        /// </summary>
        public const string AzureChinaCloud = "AzureChinaCloud";
        /// <summary>
        /// The public cloud environment name, matched exactly as text.
        /// </summary>
        public const string AzureCloud = "AzureCloud";
        /// <summary>
        /// The German cloud environment name.
        /// </summary>
        public const string AzureGermanCloud = "AzureGermanCloud";
        /// <summary>
        /// The US Government cloud environment name.
        /// </summary>
        public const string AzureUSGovernment = "AzureUSGovernment";
    }
}
