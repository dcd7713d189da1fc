/*
 * Sends event hits to the Google Analytics collect endpoint as form-encoded POST requests. The
 * constructor fixes the tracking id, client id and debug flag, and uses AnalyticsConfiguration
 * when an argument is blank. TrackEvent builds the fields from its arguments and the settable
 * properties. Reading OrgId along the way may create a resolver from the static OrgIdResolverType.
 * Send failures are logged through Log and rethrown only in debug mode.
 */
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime.Context;
using Obrotro.CloudServices.ServiceRuntime.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;


namespace Obrotro.CloudServices.ServiceRuntime.Analytics
{
    /// <summary>
    /// Google Analytics
    /// </summary>
    public sealed class GoogleAnalytics : IAnalytics
    {
        /// <summary>
        /// Shared by every instance; an instance that has already built its resolver keeps it even
        /// if this value changes later.
        /// </summary>
        private static Type _orgIdResolverType;

        private IOrgIdResolver _resolver;

        private readonly string _reseller;
        private readonly string _customer;
        private readonly string _trackingId;
        private readonly string _clientId;
        private readonly bool _debug;

        /// <summary>
        /// Set only on the resolver path; the root-customer value and null results are recomputed
        /// on every OrgId read.
        /// </summary>
        private string _orgId;

        public GoogleAnalytics(string reseller, string customer, string trackingId = null, string clientId = null, bool debug = false)
        {
            _reseller = reseller;
            _customer = customer;
            _trackingId = !string.IsNullOrEmpty(trackingId) ? trackingId : AnalyticsConfiguration.TrackingId;
            _clientId = !string.IsNullOrEmpty(clientId) ? clientId : AnalyticsConfiguration.ClientId;
            // Configuration can turn debug on when the argument is false, but cannot turn it off.
            _debug = debug || AnalyticsConfiguration.Debug;
        }

        public string UserId { get; set; }

        public ILogger Log { get; set; }

        public string CasId { get; set; }

        public string OrgId => _orgId ?? InitOrgId();

        public string ServiceProfile { get; set; }

        public static Type OrgIdResolverType
        {
            get
            {
                return _orgIdResolverType;
            }
            set
            {
                // Null clears the type; anything else must implement IOrgIdResolver, directly or
                // through an inherited interface.
                if (value != null && !value.GetInterfaces().Contains(typeof(IOrgIdResolver)))
                {
                    throw new ArgumentException("Type doesn't implements IOrgIdResolver");
                }
                _orgIdResolverType = value;
            }
        }

        private IOrgIdResolver Resolver => _resolver ?? InitOrgIdResolver();

        public void TrackEvent(string category, string action, string label, int? value = default(int?))
        {
            // A blank category, action, tracking id or client id makes the call a silent no-op: no
            // request is sent and nothing is logged.
            if (string.IsNullOrWhiteSpace(category))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(action))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_trackingId))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_clientId))
            {
                return;
            }

            var request = (HttpWebRequest)WebRequest.Create(_debug ? "https://www.google-analytics.com/debug/collect" : "https://www.google-analytics.com/collect");

            request.Method = "POST";

            var data = new Dictionary<string, string>
            {
                { "v", "1" },
                { "tid", _trackingId },
                { "aip", "1" },
                { "cid", _clientId },
                { "t", "event" },
                { "ec", category },
                { "ea", action },
            };

            if (!string.IsNullOrWhiteSpace(UserId))
            {
                data.Add("uid", UserId);
            }
            if (!string.IsNullOrWhiteSpace(label))
            {
                data.Add("el", label);
            }

            if (value != null)
            {
                data.Add("ev", value.ToString());
            }

            // These custom fields are always sent, and a missing value goes out as the literal
            // text (null). Reading OrgId here may create the resolver and run a lookup.
            data.Add("cd1", CasId ?? "(null)");
            data.Add("cd2", OrgId ?? "(null)");
            // A single UTC reading feeds both cd3 and cm1, so the timestamp and the tick count
            // describe the same instant.
            var currentDateTime = DateTime.UtcNow;
            data.Add("cd3", currentDateTime.ToString("O", CultureInfo.InvariantCulture));
            data.Add("cm1", currentDateTime.Ticks.ToString(CultureInfo.InvariantCulture));
            data.Add("cd4", ServiceProfile ?? "(null)");

            // Each pair is appended as &key=value, with only the value URL-encoded, and then the
            // leading & is trimmed. For example, v=1 and t=event give v=1&t=event, and a label of
            // a b is sent as el=a+b.
            var postData = data.Aggregate(string.Empty, (current, next) => current + ("&" + next.Key + "=" + HttpUtility.UrlEncode(next.Value))).TrimStart('&');

            // The length is counted in UTF-8 bytes, the encoding StreamWriter writes by default,
            // so it matches the body even for non-ASCII labels.
            request.ContentLength = Encoding.UTF8.GetByteCount(postData);

            try
            {
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(postData);
                }

                // Outside debug mode the response status is ignored.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (_debug && response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new HttpException((int)response.StatusCode, Resources.GoogleAnalyticsError);
                    }
                }
            }
            catch (Exception exception)
            {
                Log?.Write(exception.ToString(), LoggingLevel.Error, LoggingType.SystemUsage);

                if (_debug)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor. The new resolver is
        /// kept in _resolver and gets Log as it is at this moment, so later Log changes do not
        /// reach it.
        /// </summary>
        private IOrgIdResolver InitOrgIdResolver()
        {
            if (OrgIdResolverType == null)
            {
                return null;
            }

            _resolver = Activator.CreateInstance(OrgIdResolverType) as IOrgIdResolver;

            if (_resolver == null)
            {
                return null;
            }

            _resolver.Log = Log;

            return _resolver;
        }

        private string InitOrgId()
        {
            if (string.IsNullOrWhiteSpace(_reseller))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(_customer))
            {
                return null;
            }

            // The customer must be 1 to 12 ASCII letters or digits: Acme01 passes, while acme-01
            // or a 13-character code yields null without a lookup.
            if (!Regex.IsMatch(_customer, @"^[a-zA-Z0-9]{1,12}$"))
            {
                return null;
            }

            // Root customers get a fixed value before any resolver is created.
            if (ContextHelper.CheckRootCustomer(_customer))
            {
                return "3";
            }

            if (Resolver == null)
            {
                return null;
            }

            // An exception from Resolve is swallowed and reported as null, and the next OrgId read
            // tries again.
            try
            {
                _orgId = Resolver.Resolve(_reseller, _customer);
                return _orgId;
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
