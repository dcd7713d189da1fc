/*
 * Holds authentication details for a log entry in eight string properties and enumerates them,
 * through the LogProperties base, as key/value pairs keyed by names that match the properties.
 * Values are read lazily during iteration, so changes made before iterating are reflected.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Logging.Properties
{
    public class AuthenticationProperties : LogProperties
    {
        /// <summary>
        /// These constants are the emitted keys; renaming one changes the output name without
        /// touching the property.
        /// </summary>
        private const string AuthDomainKey = "AuthDomain";
        private const string CallerServiceNameKey = "CallerServiceName";
        private const string CallerServiceInstanceIdKey = "CallerServiceInstanceId";
        private const string ServiceProfileKey = "ServiceProfile";
        private const string UCOidKey = "UCOid";
        private const string UCEmailKey = "UCEmail";
        private const string UserIdKey = "UserId";
        private const string UserPrincipalKey = "UserPrincipal";

        /// <summary>
        /// Empty defaults keep unset properties non-null when enumerated, though a setter can still
        /// assign null.
        /// </summary>
        public string AuthDomain { get; set; } = string.Empty;
        public string CallerServiceName { get; set; } = string.Empty;
        public string CallerServiceInstanceId { get; set; } = string.Empty;
        public string ServiceProfile { get; set; } = string.Empty;
        public string UCOid { get; set; } = string.Empty;
        public string UCEmail { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;
        public string UserPrincipal { get; set; } = string.Empty;

        /// <summary>
        /// Yields all eight pairs in this fixed order, empty ones included, so every iteration
        /// produces exactly eight entries.
        /// </summary>
        public override IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            yield return new KeyValuePair<string, string>(AuthDomainKey, AuthDomain);
            yield return new KeyValuePair<string, string>(CallerServiceNameKey, CallerServiceName);
            yield return new KeyValuePair<string, string>(CallerServiceInstanceIdKey, CallerServiceInstanceId);
            yield return new KeyValuePair<string, string>(ServiceProfileKey, ServiceProfile);
            yield return new KeyValuePair<string, string>(UCOidKey, UCOid);
            yield return new KeyValuePair<string, string>(UCEmailKey, UCEmail);
            yield return new KeyValuePair<string, string>(UserIdKey, UserId);
            yield return new KeyValuePair<string, string>(UserPrincipalKey, UserPrincipal);
        }
    }
}
