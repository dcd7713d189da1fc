/*
 * Internal string constants for error reason codes; each value is the same text as its constant's
 * name.
 */
namespace Obrotro.CloudServices.Core.ApiClient
{
    // ReSharper disable once InconsistentNaming
    internal class CoreErrors
    {
        /// <summary>
        /// References go through the constant name, but the literal text is what ends up in a
        /// string, so editing a value changes the run-time code while every reference still
        /// compiles.
        /// </summary>
        public const string ReservedId = "ReservedId";
        public const string CustomerIdInUse = "CustomerIdInUse";
        public const string CustomerNotFound = "CustomerNotFound";
        public const string SaveFailed = "SaveFailed";
        public const string PlatformNotificationFailed = "PlatformNotificationFailed";
        public const string InvalidRequest = "InvalidRequest";
        public const string OnboardingNotFound = "OnboardingNotFound";
        public const string OnboardingDataMissing = "OnboardingDataMissing";
        public const string OrgIdInUse = "OrgIdInUse";
        public const string StorageFailed = "StorageFailed";
        public const string MailFailed = "MailFailed";
        public const string ServiceUnavailable = "ServiceUnavailable";
    }
}
