/*
 * Names the object types a change event can refer to, as string constants whose values equal their
 * member names.
 */
namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    /// This is a static class of const strings rather than an enum, so values are compared as text.
    /// Because they are const, code in other assemblies compiles the value in, and a changed value
    /// reaches that code only after it is rebuilt.
    /// </summary>
    public static class ChangeEventsObjectType
    {
        /// <summary>
        /// Unknown only shares its spelling with ChangeEventsChangeType.Unknown; nothing in the
        /// code links the two.
        /// </summary>
        public const string Unknown = "Unknown";
        public const string Administrator = "Administrator";
        public const string ClientAdministrator = "ClientAdministrator";
        public const string AdministratorGroup = "AdministratorGroup";
        public const string ServicePrincipal = "ServicePrincipal";
        public const string Workspaces = "Workspaces";
        public const string Customer = "Customer";
        public const string ResourceLocation = "ResourceLocation";
        public const string EdgeServers = "EdgeServers";
        public const string Notifications = "Notifications";
        public const string Forests = "Forests";
        public const string Domains = "Domains";
        public const string Entitlement = "Entitlement";
        public const string Subscriptions = "Subscriptions";
        public const string Webhooks = "Webhooks";
        public const string TemplateLibrary = "TemplateLibrary";
        public const string ResourceLocationManagement = "ResourceLocationManagement";
        public const string PublicKey = "PublicKey";
        public const string PartnerConnection = "PartnerConnection";
        public const string TrialRequest = "TrialRequest";
        public const string ServiceProfile = "ServiceProfile";
        public const string RolloutSummary = "RolloutSummary";
        public const string RolloutDetails = "RolloutDetails";
        public const string AppClient = "AppClient";
        public const string Authentication = "Authentication";
        public const string Connector = "Connector";
        public const string DeleteCustomerServiceData = "DeleteCustomerServiceData";
    }
}
