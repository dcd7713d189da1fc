namespace Obrotro.CloudServices.AgentHub.Api.HealthData.RegistryEventModels
{
    public enum ChangeEventsChangeType
    {
        Unknown = 0,
        /// <summary>
        /// Explicit values keep stored records stable.
        /// </summary>
        Create = 1,     // this is used to distinguish whether a health data record is related to the creation of an object
        Update = 2,     // this is used to distinguish whether a health data record is related to the update of an object
        Delete = 3,     // this is used to distinguish whether a health data record is related to the deletion of an object
        HealthDataRequest = 4,  // this is used to distinguish whether a health data record is being sent in response to a health data request
        /// <summary>
        /// Treated the same as HealthDataRequest.
        /// </summary>
        HealthDataResponse = 5  // this is used to distinguish whether a health data record is being sent in response to a health data request (duplicate till everything is deployed)
    }


    public static class ChangeEventsObjectType
    {
        /// <summary>
        /// String constants rather than an enum, so new object types need no renumbering.
        /// </summary>
        public const string
            Unknown = "Unknown",
            Customer = "Customer",
            ResourceLocation = "ResourceLocation",
            EdgeServers = "EdgeServers";
    }
}
