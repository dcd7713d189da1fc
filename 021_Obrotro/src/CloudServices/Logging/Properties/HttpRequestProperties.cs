/*
 * Carries per-request HTTP details for a log entry in ten string properties and, through the
 * LogProperties base, enumerates them as key/value pairs keyed by constant names that match the
 * properties. Values are read when iteration reaches them, so one instance can be filled in and
 * then enumerated repeatedly.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Logging.Properties
{
    public class HttpRequestProperties : LogProperties
    {
        /// <summary>
        /// These constants are the keys a consumer sees; changing one changes the emitted name
        /// without touching the property.
        /// </summary>
        private const string CustomerIdKey = "CustomerId";
        private const string CallerIpKey = "CallerIp";
        private const string ObrotroLocaleKey = "ObrotroLocale";
        private const string DomainKey = "Domain";
        private const string UriPathKey = "UriPath";
        private const string UriQueryKey = "UriQuery";
        private const string TransactionIdKey = "TransactionId";
        private const string RequestMethodKey = "RequestMethod";
        private const string RefererKey = "Referer";
        private const string AcceptLanguageKey = "AcceptLanguage";

        /// <summary>
        /// Empty-string defaults keep unset properties non-null during enumeration, though a setter
        /// can still assign null.
        /// </summary>
        public string CustomerId { get; set; } = string.Empty;
        public string CallerIp { get; set; } = string.Empty;
        public string ObrotroLocale { get; set; } = string.Empty;
        public string Domain { get; set; } = string.Empty;
        public string UriPath { get; set; } = string.Empty;
        public string UriQuery { get; set; } = string.Empty;
        public string TransactionId { get; set; } = string.Empty;
        public string RequestMethod { get; set; } = string.Empty;
        public string Referer { get; set; } = string.Empty;
        public string AcceptLanguage { get; set; } = string.Empty;

        /// <summary>
        /// Always yields all ten pairs in this order, empty ones included; a loop over the instance
        /// produces ten entries regardless of what was set.
        /// </summary>
        public override IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            yield return new KeyValuePair<string, string>(CustomerIdKey, CustomerId);
            yield return new KeyValuePair<string, string>(CallerIpKey, CallerIp);
            yield return new KeyValuePair<string, string>(ObrotroLocaleKey, ObrotroLocale);
            yield return new KeyValuePair<string, string>(DomainKey, Domain);
            yield return new KeyValuePair<string, string>(UriPathKey, UriPath);
            yield return new KeyValuePair<string, string>(UriQueryKey, UriQuery);
            yield return new KeyValuePair<string, string>(TransactionIdKey, TransactionId);
            yield return new KeyValuePair<string, string>(RequestMethodKey, RequestMethod);
            yield return new KeyValuePair<string, string>(RefererKey, Referer);
            yield return new KeyValuePair<string, string>(AcceptLanguageKey, AcceptLanguage);
        }
    }
}
