using System;
using System.Linq;
using Obrotro.CloudServices.ServiceRuntime.Configuration;

namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    public sealed class ServiceRouting : IServiceRouting
    {
        public const string DefaultServicePattern = "[ctxwsservice]";
        /// <summary>
        /// Default parser type used by CreateParser. It must have a constructor taking a Uri.
        /// </summary>
        private static Type _serviceParserType = typeof (ServiceParser);

        private readonly bool _multiGeoIsEnabled;
        private readonly bool _globalTemplateIsEnabled;
        private readonly string _geoTemplate;
        private readonly string _template;
        private readonly string _globalTemplate;
        private readonly string _customer;

        /// <summary>
        /// <see cref="IServiceRouting"/>
        /// </summary>
        public static IServiceRouting Create(Uri uri)
        {
            return new ServiceRouting(ServiceConfiguration.Instance.Resolver, uri);
        }

        /// <summary>
        /// <see cref="IServiceRouting"/>
        /// </summary>
        public static IServiceRouting Create(IServiceConfiguration serviceConfiguration, Uri uri)
        {
            return new ServiceRouting(serviceConfiguration, uri);
        }

        /// <summary>
        /// Create an instance of <see cref="IServiceRouting"/> using the default <see cref="ServiceConfiguration.Resolver"/>.
        /// </summary>
        public static IServiceRouting Create(string customer)
        {
            return new ServiceRouting(ServiceConfiguration.Instance.Resolver, customer);
        }

        /// <summary>
        /// Create an instance of <see cref="IServiceRouting"/> using the specified
        /// <see cref="Configuration.IServiceConfiguration"/> instance.
        /// </summary>
        public static IServiceRouting Create(IServiceConfiguration serviceConfiguration, string customer)
        {
            return new ServiceRouting(serviceConfiguration, customer);
        }

        /// <summary>
        /// Create an instance of <see cref="IServiceRouting"/> from a Service Uri and a Customer.
        /// </summary>
        public static IServiceRouting Create(string route, string customer)
        {
            return new ServiceRouting(route, customer);
        }

        /// <summary>
        /// Only the customer, the first path segment, is taken from the URI.
        /// </summary>
        private ServiceRouting(IServiceConfiguration serviceConfiguration, Uri uri) : this(serviceConfiguration, new ServiceParser(uri).Customer)
        {
        }

        private ServiceRouting(IServiceConfiguration serviceConfiguration, string customer)
        {
            if (serviceConfiguration == null)
                throw new ArgumentNullException(nameof(serviceConfiguration));

            _template = serviceConfiguration.GetSetting("Obrotro.WorkspaceServices.ServiceUriTemplate");
            _globalTemplate = serviceConfiguration.GetSetting("Obrotro.WorkspaceServices.Global.ServiceUriTemplate");

            // A missing or unparsable value counts as false.
            _multiGeoIsEnabled = GetSettingAsBoolean(serviceConfiguration, "Obrotro.Geos.IsEnabled", false);
            _globalTemplateIsEnabled = GetSettingAsBoolean(serviceConfiguration, "Obrotro.Geos.IsGlobalTemplateEnabled", false);
            _geoTemplate = GetGeoServiceTemplate(serviceConfiguration);

            _customer = customer;
        }

        /// <summary>
        /// Only the template and customer are set. Multi-geo and the global template stay disabled,
        /// so canary routes fall back to trimming the template.
        /// </summary>
        private ServiceRouting(string template, string customer)
        {
            _template = template;
            _customer = customer;
        }

        private static string GetGeoServiceTemplate(IServiceConfiguration serviceConfiguration)
        {
            // With no local geo configured, the geo template is empty.
            var geoName = serviceConfiguration.GetSetting("Obrotro.Geos.Local");
            if (string.IsNullOrEmpty(geoName))
                return string.Empty;

            var settingName = string.Format("Obrotro.Geos.{0}.ServiceUriTemplate", geoName);
            return serviceConfiguration.GetSetting(settingName);
        }

        /// <summary>
        /// Provides the Uri for the service name and path.
        /// </summary>
        /// <param name="serviceName">The service name (i.e. Directory, or Cws)</param>
        /// <param name="path">The service path (i.e. "myorg/User/123/Attributes/Password")</param>
        /// <param name="customer">The service customer name. If not explicitly passed, then
        /// the customer passed in the ctor is used.</param>
        /// <returns>A URI in the form: http://internal/&lt;service&gt;/&lt;customer&gt;[path]</returns>
        public Uri GetRoute(string serviceName, string path = null, string customer = null)
        {
            // Plain route: the template is used as-is, with no canary or geo handling.
            return GetMultiGeoServiceUri(_template, serviceName, customer ?? _customer, path, false);
        }

        /// <summary>
        /// Provides the Uri for the Service Name using the service name and path provided. The route 
        /// employs the settings associated with the MultiGeo, so the service name must exist in the
        /// ctx-service namespace name pool.
        /// </summary>
        /// <param name="serviceName">The service name (i.e. Directory, or Cws)</param>
        /// <param name="path">The service path (i.e. "myorg/User/123/Attributes/Password")</param>
        /// <param name="customer">The service customer name. If not explicitly passed, then
        /// The customer passed in the ctor is used.</param>
        /// <returns>A URI in the form: http://&lt;service&gt;-&lt;customer&gt;.[ctxgeos].[domain]/&lt;customer&gt;/[path]</returns>
        public Uri GetMultiGeoServiceUri(string serviceName, string path = null, string customer = null)
        {
            // Uses the local geo template only when multi-geo is enabled. Otherwise it uses the
            // canary form of the base template.
            return GetMultiGeoServiceUri(_template, serviceName, customer ?? _customer, path, true);
        }

        /// <summary>
        /// Provides the Uri for the globalized Service Name using the service name and path provided. The route 
        /// employs the settings associated with the MultiGeo, but will return the non-MultiGeo Uri (i.e. raw).
        /// </summary>
        /// <param name="serviceName">The service name (i.e. Directory, or Cws)</param>
        /// <param name="path">The service path (i.e. "myorg/User/123/Attributes/Password")</param>
        /// <param name="customer">The service customer name. If not explicitly passed, then the customer passed in the ctor is used.</param>
        /// <returns>A URI in the form: http://&lt;service&gt;.[ctxgeos].[domain]/&lt;customer&gt;/[path]</returns>
        public Uri GetGlobalRoute(string serviceName, string path = null, string customer = null)
        {
            // Skips the geo template and uses the global template, or the trimmed base template
            // when the global template is disabled.
            return GetServiceUri(_template, serviceName, customer ?? _customer, path, true);
        }

        /// <summary>
        /// Create an instance of <see cref="IServiceParser"/> using the ServiceParserType;
        /// </summary>
        /// <remarks>This method is used as the default way to create a new parser, 
        /// but any method can be used as <see cref="IServiceParser"/> is a simple interface.</remarks>
        /// <param name="uri">The uri from which to extract customer and service.</param>
        /// <returns>An instance of IServiceParser.</returns>
        public static IServiceParser CreateParser(Uri uri)
        {
            // Returns null if the configured type is not an IServiceParser.
            return Activator.CreateInstance(ServiceParserType, uri) as IServiceParser;
        }

        /// <summary>
        /// The type of <see cref="IServiceParser"/> that is created by the <see cref="CreateParser"/> method.
        /// </summary>
        public static Type ServiceParserType
        {
            get { return _serviceParserType; }
            set
            {
                if (value != null && !value.GetInterfaces().Contains(typeof(IServiceParser)))
                    throw new ArgumentException("Type doesn't implements IServiceParser");
                _serviceParserType = value;
            }
        }

        /// <summary>
        /// Extract the CWS service name from the Uri.  Most services are in the form SERVICENAME-customer.url.com, but there are a few
        /// that are not.  A little special handling is required.
        /// </summary>
        /// <param name="uri">The uri to parse.</param>
        /// <returns>The service name.</returns>
        public static string GetServiceFromUri(Uri uri)
        {
            var host = uri.Host;

            var parts = host.Split('.');
            if (parts.Any())
            {
                // Example: "directory-acme.host.example" gives "directory", lowercased. A first
                // label without '-' is returned with its original case.
                if (parts[0].Contains("-"))
                {
                    var retValue = parts[0].Split('-');
                    if (retValue.Any()) return retValue[0].ToLower();
                }
                else return parts[0];
            }
            return host;
        }

        private Uri GetMultiGeoServiceUri(string template, string service, string customer, string path, bool canary)
        {
            return canary && _multiGeoIsEnabled ? GetServiceUri(_geoTemplate, service, customer, path, false) : GetServiceUri(template, service, customer, path, canary);
        }

        private Uri GetServiceUri(string template, string service, string customer, string path, bool canary)
        {
            if (canary)
            {
                if (_globalTemplateIsEnabled)
                    template = _globalTemplate;
                else
                {
                    // Remove the host segment that directly follows the service pattern (up to the next '.'),
                    // so that the service pattern becomes the first label of the remaining host.
                    int startIndex = template.IndexOf(DefaultServicePattern, StringComparison.Ordinal);
                    int endIndex = startIndex != -1 ? startIndex + DefaultServicePattern.Length : -1;
                    int removeTo = (endIndex != -1) ? template.IndexOf('.', endIndex) : -1;
                    if (endIndex >= 0 && endIndex < removeTo && removeTo < template.Length)
                    {
                        template = template.Remove(endIndex, removeTo - endIndex);
                    }
                }
            }
            // The ordinal, case-sensitive replace requires the exact "[ctxwsservice]" marker.
            // Without it the host is used verbatim.
            var host = template.Replace(DefaultServicePattern, service);
            var uriValues = new[] {host, customer, path}.Where(x => !String.IsNullOrEmpty(x)).Select(x => x.Trim('/'));
            string uriString = string.Join("/", uriValues);
            // The result must be an absolute URI, or the Uri constructor throws.
            return new Uri(uriString);
        }

        private static bool GetSettingAsBoolean(IServiceConfiguration serviceConfiguration, string name, bool defaultValue)
        {
            string value = serviceConfiguration.GetSetting(name);
            bool result;
            if (string.IsNullOrEmpty(value) || !bool.TryParse(value, out result))
                return defaultValue;

            return result;
        }
       
    }
}
