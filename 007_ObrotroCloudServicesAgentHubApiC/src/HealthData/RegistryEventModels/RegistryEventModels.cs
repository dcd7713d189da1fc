/*
 * Change types for change events as an enum, and change event object types as string constants.
 */
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData.RegistryEventModels
{
    public enum ChangeEventsChangeType
    {
        Unknown,
        Create,
        Update,
        Delete,
        HealthDataRequest,
        HealthDataResponse
    }

    /// <summary>
    /// Plain string constants, so object types are compared as strings, not enum values.
    /// </summary>
    public static class ChangeEventsObjectType
    {
        public const string Unknown = "Unknown";
        public const string Customer = "Customer";
        public const string ResourceLocation = "ResourceLocation";
        public const string EdgeServers = "EdgeServers";
    }
}
