namespace Obrotro.CloudServices.AgentFoundation.Common
{
    /// <summary>
    /// A wrapper class for features
    /// </summary>
    public static class FeatureNames
    {
        /// <summary>
        /// define the feature name
        /// </summary>
        public const string EnableGlobalMessagingUrl = "enableglobalmessagingurl";
    }
}
