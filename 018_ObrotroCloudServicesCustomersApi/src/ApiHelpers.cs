using System;
using System.Net.Http;
using System.Linq;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    /// <summary>
    /// Extension helpers for reading and writing the session consistency token, carried in a single
    /// HTTP header on both requests and responses.
    /// </summary>
    internal static class ConsistencyTokenHelpers
    {
        private const string ConsistencyTokenHeader = "Obrotro-ConsistencyToken";

        /// <summary>
        /// Adds the consistency token to the provided IServiceRequestBuilder, if the consistency token is not empty
        /// </summary>
        public static IServiceRequestBuilder WithConsistencyToken(this IServiceRequestBuilder builder, string value)
        {
            // Null and empty are treated alike, so a caller can pass through whatever token an
            // earlier response gave, including none.
            if (string.IsNullOrEmpty(value))
            {
                // If the value provided is null or empty, don't add the header to the request
                return builder;
            }

            return builder.WithHeader(ConsistencyTokenHeader, value);
        }

        /// <summary>
        /// Gets the ConsistencyToken header from the provided HttpResponseMessage, or null if it doesn't exist
        /// </summary>
        public static string GetFromHeaders(HttpResponseMessage response)
        {
            // The null-conditional chain makes a null response or null header collection yield
            // null instead of throwing; only the first value is used when the header repeats.
            return response?.Headers?.Contains(ConsistencyTokenHeader) == true
                ? response.Headers.GetValues(ConsistencyTokenHeader).FirstOrDefault()
                : null;
        }
    }



    /// <summary>
    /// Reason-phrase strings the service sends for its failures; ConvertReasonPhraseToMessage
    /// matches on them exactly, so they must stay in step with the service.
    /// </summary>
    internal class CustomerErrors
    {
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
