/*
 * Holds two template name constants, and each string is identical to its member name.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.EmailTemplate
{
    public static class EmailTemplateNames
    {
        public const string EntitlementFulfillment = "EntitlementFulfillment";
        public const string EntitlementTrialEnd = "EntitlementTrialEnd";
    }
}
