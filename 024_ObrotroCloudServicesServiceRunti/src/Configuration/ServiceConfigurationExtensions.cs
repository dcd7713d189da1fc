using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Obrotro.CloudServices.ServiceRuntime.Routing;
using Obrotro.CloudServices.ServiceRuntime.Strings;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Extensions to enable concise configuration access.
    /// </summary>
    public static class ServiceConfigurationExtensions
    {

        /// <summary>
        /// Placeholders are matched case-insensitively, so "$Property$" and "$TYPE$" are replaced
        /// too.
        /// </summary>
        private const string PropertyPlaceholderToken = "$property$";
        private const string TypePlaceholderToken = "$type$";
        /// <summary>
        /// Default key pattern. For type RetryOptions and property Count it resolves to
        /// "Obrotro.WorkspaceServices.RetryOptions.Count".
        /// </summary>
        private const string DefaultSettingsObjectTemplate = "Obrotro.WorkspaceServices.$type$.$property$";

        /// <summary>
        /// Parses the setting as a TimeSpan and returns whole seconds, so "00:05:00" gives 300 and
        /// "00:00:01.9" gives 1 because the cast truncates. A missing, unparsable or negative value
        /// gives -1.
        /// </summary>
        public static int GetPublicKeysCacheTtlSeconds(this IServiceConfiguration configuration)
        {
            var settingValue = configuration.GetSetting("Obrotro.WorkspaceServices.Security.PublicKeysCacheTtl", null);
            // A zero TimeSpan passes this check and yields 0, so callers must treat 0 and -1
            // differently.
            if (!string.IsNullOrEmpty(settingValue) && TimeSpan.TryParse(settingValue, out var ttlSeconds) && ttlSeconds >= TimeSpan.Zero)
            {
                return (int)ttlSeconds.TotalSeconds;
            }

            return -1;
        }

        /// <summary>
        /// Gets the access policies cache ttl seconds.
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Security.AccessControl.AccessPoliciesCacheTtl
        /// and returns its value in seconds. If the value looks up fails or is invalid, -1 is returned.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>Time to live in seconds</returns>
        public static int GetAccessPoliciesCacheTtlSeconds(this IServiceConfiguration configuration)
        {
            var settingValue = configuration.GetSetting("Obrotro.WorkspaceServices.Security.AccessControl.AccessPoliciesCacheTtl", null);
            if (!string.IsNullOrEmpty(settingValue) && TimeSpan.TryParse(settingValue, out var ttlSeconds) && ttlSeconds >= TimeSpan.Zero)
            {
                return (int)ttlSeconds.TotalSeconds;
            }

            return -1;
        }

        /// <summary>
        /// Returns null rather than a sentinel when the setting is missing, unparsable or negative.
        /// A zero lifetime is returned as zero.
        /// </summary>
        public static TimeSpan? GetServiceKeyLifetime(this IServiceConfiguration configuration)
        {
            var settingValue = configuration.GetSetting("Obrotro.WorkspaceServices.Security.ServiceKeyRequirement.Lifetime", null);
            if (!string.IsNullOrEmpty(settingValue) && TimeSpan.TryParse(settingValue, out var lifetime) && lifetime >= TimeSpan.Zero)
            {
                return lifetime;
            }

            return null;
        }
        
        public static bool ShouldRefreshPublicKeysOnSignatureFailure(this IServiceConfiguration configuration)
        {
            // A value that is not a valid boolean falls back to false through the default value.
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Security.RefreshPublicKeysOnSignatureFailure", false);
        }

        public static string GetAccessControlLoggingLevel(this IServiceConfiguration configuration, string defaultValue = null)
        {
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Security.AccessControl.LoggingLevel", defaultValue);
        }

        /// <summary>
        /// Fills, validates, and returns an instance of T. This instance is all setters populated by keys in appsettings.
        /// It uses template to find a key in configuration
        /// </summary>
        /// <typeparam name="T">Type of creation object.</typeparam>
        /// <param name="configuration">Configuration to use to source values.</param>
        /// <param name="template">Template to find a key in configuration</param>
        /// <param name="defaultValue">Optional default value to use for properties not specified. If supplied this supercedes any constructor behavior.
        /// Must be of the same type as the object you're creating.</param>
        /// <param name="configurationSection"></param>
        /// <returns>An instance of T.</returns>
        /// <exception cref="ArgumentException">If the template has no property placeholder.</exception>
        public static T Create<T>(this IServiceConfiguration configuration, string template = null, T defaultValue = default(T), string configurationSection = null) where T : new()
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            if (string.IsNullOrEmpty(template)) //Not supplied, use default template
                template = DefaultSettingsObjectTemplate;

            // Rejects a template without the property placeholder, because every property would
            // then map to the same key.
            if (template.IndexOf(PropertyPlaceholderToken, StringComparison.OrdinalIgnoreCase) == -1) //Has a $property$ token? Considered valid.
                throw new ArgumentException(nameof(template));

            var result = new T();

            return Fill(configuration, result, template, defaultValue, configurationSection);
        }

        /// <summary>
        /// Fills, validates, and returns an instance of T. It uses template to find a key in configuration.
        /// </summary>
        /// <typeparam name="T">Type of destination object.</typeparam>
        /// <param name="config">Configuration to use to source values.</param>
        /// <param name="destination">Object to populate with configuration values.</param>
        /// <param name="template">Template to find a key in configuration.</param>
        /// <param name="defaultValue">Optional default value to use for properties not specified. If supplied this supercedes any constructor behavior.
        /// Must be of the same type as the object you are creating.</param>
        /// <param name="configurationSection"></param>
        /// <returns>The destination instance.</returns>
        /// <exception cref="ArgumentException">If the template has no property placeholder.</exception>
        public static T Fill<T>(this IServiceConfiguration config, T destination, string template = null, T defaultValue = default(T), string configurationSection = null)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            if (string.IsNullOrEmpty(template)) //Not supplied, use default template
                template = DefaultSettingsObjectTemplate;

            if (template.IndexOf(PropertyPlaceholderToken, StringComparison.OrdinalIgnoreCase) == -1) //Has a $property$ token? Considered valid.
                throw new ArgumentException(nameof(template));

            // The type placeholder uses the short type name with no namespace or generic
            // arguments, so two types with the same short name read the same keys.
            template = template.ReplaceEx(TypePlaceholderToken, typeof(T).Name, StringComparison.OrdinalIgnoreCase);

            var type = typeof(T);
            //Get all public properties that can be set and aren't indexers.
            var props = type.GetProperties(System.Reflection.BindingFlags.Instance |
                                           System.Reflection.BindingFlags.Public)
                .Where(prop => prop.CanWrite && prop.CanRead && !prop.IsSpecialName
                               && !prop.GetIndexParameters().Any());

            foreach (var prop in props)
            {
                FillProperty(config, destination, prop, template, defaultValue, configurationSection);
            }

            return destination;
        }

        /// <summary>
        /// Returns the value of a single setting converted to T.
        /// </summary>
        /// <param name="configuration">Configuration to use to source values.</param>
        /// <param name="settingName">The name of the setting to retrieve.</param> 
        /// <param name="defaultValue">Value to return if the setting is missing or cannot be converted.</param>
        /// <returns>An instance of T.</returns>
        /// <exception cref="NotSupportedException">If the value cannot be converted and no default value is given.</exception>
        public static T GetSetting<T>(this IServiceConfiguration configuration, string settingName, T defaultValue = default)
        {
            return (T)GetSettingsImpl(typeof(T), configuration, settingName, defaultValue);
        }

        /// <summary>
        /// Fills a property with a serialized value from configuration.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="dest"></param>
        /// <param name="prop"></param>
        /// <param name="template"></param>
        /// <param name="defaultValue"></param>
        /// <param name="configurationSection"></param>
        private static void FillProperty(IServiceConfiguration config, object dest, System.Reflection.PropertyInfo prop, string template, object defaultValue = null, string configurationSection = null)
        {
            //Local function to fill a default value - to avoid duplicate code sequences
            void FillDefault()
            {
                if (defaultValue != null)
                    prop.SetValue(dest, prop.GetValue(defaultValue));
            }

            var settingName = template.ReplaceEx(PropertyPlaceholderToken, prop.Name, StringComparison.OrdinalIgnoreCase);
            // For this lookup the configuration section is passed as the second argument. The
            // single-setting path below passes null there.
            var value = config.GetSetting(settingName, configurationSection);

            // Whitespace-only values count as missing here, even for string properties.
            // GetSettingsImpl treats them differently.
            if (string.IsNullOrWhiteSpace(value)) //Not found, fill default.
            {
                FillDefault();
                return;
            }

            if (TryConvert(value, prop.PropertyType, out var result))
            {
                prop.SetValue(dest, result);
            }
            else
            {
                try
                {
                    // Complex property types such as lists or nested objects are read as JSON.
                    // Only JsonException is caught, so other exceptions from the setter or the
                    // deserializer propagate.
                    prop.SetValue(dest, Newtonsoft.Json.JsonConvert.DeserializeObject(value, prop.PropertyType));
                }
                catch (Newtonsoft.Json.JsonException) //Wasn't valid for any approach above to set its value - see if there's a default.
                {
                    FillDefault();
                }
            }
        }

        /// <summary>
        /// Returns an instance of type with its value populated from configuration.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="configuration">Configuration to use to retrieve the setting.</param>
        /// <param name="settingName">The name of the setting to retrieve.</param> 
        /// <param name="defaultValue">Default value to use if the setting is missing or cannot be converted.</param>
        /// <returns>An instance of type </returns>
        /// <exception cref="NotSupportedException">If type is not a supported type.</exception>
        private static dynamic GetSettingsImpl(Type type, IServiceConfiguration configuration, string settingName, dynamic defaultValue)
        {
            var value = configuration.GetSetting(settingName, null);

            //There are two early return cases - we want to just get out.
            //1. No setting - evenIf string is empty, we have a value - the value is "", and presumably that's what they want.
            //2. We have a value, and it can't be set as the same type as the default value.
            if (value == null || (type != typeof(string) && string.IsNullOrWhiteSpace(value)))
                return defaultValue;

            if (TryConvert(value, type, out var result))
                return result;

            // A value that fails conversion falls back to the default. It only throws when the
            // default is null, which for value types cannot happen because default(T) is boxed as
            // non-null.
            if (defaultValue != null)
                return defaultValue;

            throw new NotSupportedException($"Type not supported: {type}");
        }

        /// <summary>
        /// Converts a raw string value to the requested type, using the applicable heuristics to get there.
        /// </summary>
        /// <param name="content">Actual setting value.</param>
        /// <param name="type">Target type.</param>
        /// <param name="result">Converted value, if supported.</param>
        /// <returns>True if conversion succeeded.</returns>
        private static bool TryConvert(string content, Type type, out object result)
        {
            // Strings pass through untouched, which preserves whitespace and case.
            if (type == typeof(string) && content != null)
            {
                result = content;
                return true;
            }

            // Nullable targets convert to their underlying type, so "5" fills an int? property
            // with 5.
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;

            if (type.IsEnum)
            {
                try
                {
                    // Enum names are matched ignoring case. Enum.Parse also accepts numeric
                    // strings, so "7" succeeds even when 7 is not a defined member.
                    result = Enum.Parse(type, content, true);
                    return true;
                }
                catch (ArgumentException)
                {
                    //Just fail it
                    result = null;
                    return false;
                }
            }

            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                try
                {
                    // Uses the invariant culture, so "1.5" parses as 1.5 whatever the server
                    // culture is. Overflow, for example "300" for a byte, returns false instead of
                    // throwing.
                    result = Convert.ChangeType(content, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    //Just fail it
                    result = null;
                    return false;
                }
            }

            // Handles types such as TimeSpan, Guid and Uri that are not IConvertible through their
            // TypeDescriptor converter, for example "00:01:30" to 90 seconds.
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
            {
                try
                {
                    result = converter.ConvertFromInvariantString(content);
                    return true;
                }
                catch (Exception ex) when (ex is NotSupportedException || ex is FormatException || ex is OverflowException)
                {
                    //Just fail it
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Returns the break duration for fail-over services
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.BreakDuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">The default value to use if setting is not present, default to one minute</param>
        /// <returns>A time duration  </returns>
        public static TimeSpan GetResiliencyBreakDuration(this IServiceConfiguration configuration, TimeSpan? defaultValue = null)
        {
            // Default is one minute when the caller gives none. A configured value is parsed
            // through the TimeSpan converter.
            var breakDuration = defaultValue ?? TimeSpan.FromMinutes(1);
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.BreakDuration", breakDuration);
        }

        /// <summary>
        /// Returns a list of services which need the failover service
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.FailoverEnabledServices
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">Default list of services to use if setting is not present, default to Delegated Admin and Trust</param>
        /// <returns>A list of services including all in lower case. E.g. DelegatedAdministration,Trust  </returns>
        public static IList<string> GetResiliencyFailoverEnabledServices(this IServiceConfiguration configuration, IEnumerable<string> defaultValue = null)
        {
            var setting = configuration.GetSetting("Obrotro.WorkspaceServices.Resiliency.FailoverEnabledServices", null);
            if(string.IsNullOrEmpty(setting))
            {
                // The caller's default list is returned as given, with no lowercasing. Only the
                // built-in default and configured values are lowercased.
                IList<string> provided = defaultValue?.ToList();
                return provided ?? new[] { "DelegatedAdministration".ToLowerInvariant(), "Trust".ToLowerInvariant() };
            }

            // "Trust, DelegatedAdministration,," becomes ["trust", "delegatedadministration"].
            // Empty entries are dropped, but entries made only of spaces survive as "".
            return setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(service => service.Trim().ToLowerInvariant()).ToList();
        }

        /// <summary>
        /// Returns a list of failover status codes
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.FailoverStatusCodes
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">Default list of status codes to use if setting is not present, default to 400 ( Bad Request), 500 (Internal Server Error) and 503 (Service Unavailable)</param>
        /// <returns>A list of strings status codes </returns>
        public static IList<System.Net.HttpStatusCode> GetResiliencyFailoverStatusCodes(this IServiceConfiguration configuration, IEnumerable<System.Net.HttpStatusCode> defaultValue = null)
        {
            var setting = configuration.GetSetting("Obrotro.WorkspaceServices.Resiliency.FailoverStatusCodes", null);
            if(string.IsNullOrEmpty(setting))
            {
                IList<System.Net.HttpStatusCode> provided = defaultValue?.ToList();
                return provided ?? new[] { System.Net.HttpStatusCode.BadRequest, System.Net.HttpStatusCode.InternalServerError, System.Net.HttpStatusCode.ServiceUnavailable };
            }

            return  setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(code => int.TryParse(code.Trim(), out var statusCode)? statusCode : -1)
                .Where(code => code > -1 && Enum.IsDefined(typeof(System.Net.HttpStatusCode), code))
                .Select(code => (System.Net.HttpStatusCode)code)
                .ToList();
        }

        /// <summary>
        /// Returns the failure threshold of status codes specified under FailoverStatusCodes
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.FailureThreshold
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">Default threshold value to use if setting does not exist. Default is 60% i.e. 0.6</param>
        /// <returns>A double representing the percentage as 0.6 for 60%</returns>
        public static double GetResiliencyFailureThreshold(this IServiceConfiguration configuration, double? defaultValue = null)
        {
            // Expressed as a fraction: 0.6 means 60 percent.
            var threshold = defaultValue ?? 0.6;
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.FailureThreshold", threshold);
        }

        /// <summary>
        /// Returns a list of fail-over service uris
        /// Looks up the value of global and geo specific settings name: Obrotro.WorkspaceServices.Global.ServiceUriTemplate, Obrotro.Geos.{geo}.ServiceUriTemplate
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="serviceName"></param>
        /// <returns>An list of string containing the service uri templates</returns>
        public static IEnumerable<Uri> GetResiliencyFallbackUris(this IServiceConfiguration configuration, string serviceName)
        {
            return GetResiliencyFallbackUriTemplates(configuration)
                    .Select(uriTemplate=> new Uri($"{uriTemplate.Replace("[ctxwsservice]", serviceName)}"));
        }

        /// <summary>
        /// Returns a list of fail-over service uri templates which will be used to created fully qualified fallback uris
        /// Looks up the value of global and geo specific settings name: Obrotro.WorkspaceServices.Global.ServiceUriTemplate, Obrotro.Geos.{geo}.ServiceUriTemplate
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns>An list of strings containing the service uri templates with empty values removed</returns>
        public static IList<string> GetResiliencyFallbackUriTemplates(this IServiceConfiguration configuration)
        {
            IEnumerable<string> GetUris()
            {
                if (!GetSetting(configuration, "Obrotro.Geos.IsEnabled", false))
                {
                    //Geos disabled: derive a single template from the routing of a placeholder service.
                    IServiceRouting routing = ServiceRouting.Create(configuration.GetSetting("Obrotro.WorkspaceServices.ServiceUriTemplate", null), null);
                    // A unique marker is routed as if it were a service name, and the marker is
                    // then swapped back to "[ctxwsservice]" in the result. TickCount keeps it from
                    // colliding with text already in the template.
                    var placeholder = string.Format("svc-placeholder{0}", System.Environment.TickCount);
                    var serviceUri = routing.GetMultiGeoServiceUri(placeholder, null, null);
                    // A null routed URI yields null, which the filter at the end removes, so the
                    // list can be empty.
                    yield return serviceUri?.AbsoluteUri.Replace(placeholder, "[ctxwsservice]");
                    yield break;
                }

                // Order is global first, then the local geo, then the other supported geos in the
                // order they are listed.
                yield return configuration.GetSetting("Obrotro.WorkspaceServices.Global.ServiceUriTemplate", null);

                var localGeo = configuration.GetSetting("Obrotro.Geos.Local", null);
                yield return configuration.GetSetting(string.Format("Obrotro.Geos.{0}.ServiceUriTemplate", localGeo), null);

                var otherGeos = (configuration.GetSetting("Obrotro.Geos.SupportedList", null) ?? string.Empty)
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(geo => !geo.Equals(localGeo, StringComparison.OrdinalIgnoreCase))
                    .Distinct(StringComparer.OrdinalIgnoreCase);

                foreach (var geo in otherGeos)
                {
                    yield return configuration.GetSetting(string.Format("Obrotro.Geos.{0}.ServiceUriTemplate", geo), null);
                }
            }

           // Empty and missing templates are removed, so the list can be empty when nothing is
           // configured.
           return GetUris().Where(template => !string.IsNullOrEmpty(template)).ToList();
        }

        /// <summary>
        /// Returns the minimum throughput needed to decide on the circuit state
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.MinimumThroughput
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">Default minimum throughput to use if setting is not present</param>
        /// <returns>An integer value for decision throughput</returns>
        public static int GetResiliencyMinimumThroughput(this IServiceConfiguration configuration, int? defaultValue = null)
        {
            // Default is 100 requests when the caller gives none.
            var minimumThoughput = defaultValue ?? 100;
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.MinimumThroughput", minimumThoughput);
        }

        /// <summary>
        /// Returns the duration to sample the failures for opening a closed circuit
        /// Looks up the value of the setting name: Obrotro.WorkspaceServices.Resiliency.SampleDuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="defaultValue">Default sample duration to use if setting is not present, default to one minute</param>
        /// <returns>TimeSpan indicating the sample duration</returns>
        public static TimeSpan GetResiliencySampleDuration(this IServiceConfiguration configuration, TimeSpan? defaultValue = null)
        {
            var sampleDuration = defaultValue ?? TimeSpan.FromMinutes(1);
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.SampleDuration", sampleDuration);
        }

        /// <summary>
        /// Returns if the resiliency functionality is enabled
        /// Lookup the value of setting name: Obrotro.WorkspaceServices.Resiliency.Enabled
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns>True if enable, false otherwise</returns>
        public static bool IsResiliencyEnabled(this IServiceConfiguration configuration)
        {
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.Enabled", false);
        }

        /// <summary>
        /// Returns if resiliency failover should be performed even if the request method is not GET or PUT
        /// Lookup the value of setting name: Obrotro.WorkspaceServices.Resiliency.FailoverOverrideEnabled
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns>True if failover should be enforced, false otherwise</returns>
        public static bool IsResiliencyFailoverOverrideEnabled(this IServiceConfiguration configuration)
        {
            return GetSetting(configuration, "Obrotro.WorkspaceServices.Resiliency.FailoverOverrideEnabled", false);
        }
     }
}
