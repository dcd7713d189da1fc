/*
 * Carries a fixed set of tracing, locale, fault-injection and identity-environment headers from an
 * incoming request onto outgoing ones. CreateFromRequest reads each header from a request into a
 * new instance, and each property is stored as a header inside this collection. ApplyToRequest
 * later copies the non-empty values onto another request, replacing any values that request
 * already has. The transaction id falls back to a per-request GUID kept in the request's
 * Properties, so a request without a usable id still yields a stable one across calls.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    public class IncomingHeaders : HttpHeaders
    {
        public const string TransactionIdHeader = "X-Cws-TransactionId";
        public const string AcceptLanguageHeader = "Accept-Language";
        public const string CallerLocaleHeader = "X-CC-Locale";
        public const string LocalGeoHeader = "X-CC-LocalGeo";
        public const string FaultInjectionHeader = "X-CC-FaultInjection";
        public const string CorrelationKey = "MS_RequestId";
        public const string CwsIdpEnvironmentHeader = "X-Cws-Idp-Environment";

        public string TransactionId { get => GetHeaderValue(TransactionIdHeader); set => SetHeaderValue(TransactionIdHeader, value); }
        public string AcceptLanguage { get => GetHeaderValue(AcceptLanguageHeader); set => SetHeaderValue(AcceptLanguageHeader, value); }
        public string CallerLocale { get => GetHeaderValue(CallerLocaleHeader); set => SetHeaderValue(CallerLocaleHeader, value); }
        public string FaultInjectionExpression { get => GetHeaderValue(FaultInjectionHeader); set => SetHeaderValue(FaultInjectionHeader, value); }
        /// <summary>
        /// Unlike the FaultInjectionExpression property, this reads the raw request and returns all
        /// its non-empty values joined by ", ", or null when the header is absent.
        /// </summary>
        public static string GetFaultInjectionHeaderValue(HttpRequestMessage request) => GetHeader(request, FaultInjectionHeader);

        public string CwsIdpEnvironment { get => GetHeaderValue(CwsIdpEnvironmentHeader); set => SetHeaderValue(CwsIdpEnvironmentHeader, value); }

        public void ApplyToRequest(HttpRequestMessage request)
        {
            // Each header follows the same rule: a null or empty value leaves the request's header
            // untouched. Otherwise any existing values are removed first, so the request ends with
            // exactly this one value rather than an appended list.
            if (!string.IsNullOrEmpty(TransactionId))
            {
                if (request.Headers.Contains(TransactionIdHeader))
                {
                    request.Headers.Remove(TransactionIdHeader);
                }

                request.Headers.Add(TransactionIdHeader, TransactionId);
            }

            if (!string.IsNullOrEmpty(AcceptLanguage))
            {
                if (request.Headers.Contains(AcceptLanguageHeader))
                {
                    request.Headers.Remove(AcceptLanguageHeader);
                }

                request.Headers.Add(AcceptLanguageHeader, AcceptLanguage);
            }

            if (!string.IsNullOrEmpty(CallerLocale))
            {
                if (request.Headers.Contains(CallerLocaleHeader))
                {
                    request.Headers.Remove(CallerLocaleHeader);
                }

                request.Headers.Add(CallerLocaleHeader, CallerLocale);
            }

            if (!string.IsNullOrEmpty(FaultInjectionExpression))
            {
                if (request.Headers.Contains(FaultInjectionHeader))
                {
                    request.Headers.Remove(FaultInjectionHeader);
                }

                request.Headers.Add(FaultInjectionHeader, FaultInjectionExpression);
            }

            if (!string.IsNullOrEmpty(CwsIdpEnvironment))
            {
                if (request.Headers.Contains(CwsIdpEnvironmentHeader))
                {
                    request.Headers.Remove(CwsIdpEnvironmentHeader);
                }

                request.Headers.Add(CwsIdpEnvironmentHeader, CwsIdpEnvironment);
            }
        }

        public override string ToString()
        {
            // Missing values print as "<null>", and every pair, including the last, is followed by
            // a space.
            return TransactionIdHeader + "=" + (TransactionId ?? "<null>")
            + " " + AcceptLanguageHeader + "=" + (AcceptLanguage ?? "<null>")
            + " " + CallerLocaleHeader + "=" + (CallerLocale ?? "<null>")
            + " " + FaultInjectionHeader + "=" + (FaultInjectionExpression ?? "<null>")
            + " " + CwsIdpEnvironmentHeader + "=" + (CwsIdpEnvironment ?? "<null>")
            + " ";
        }

        public static IncomingHeaders CreateFromRequest(HttpRequestMessage message)
        {
            // GetTransactionId never returns null, so TransactionId is always set here, while the
            // other headers stay null when absent.
            var tx = GetTransactionId(message);
            var lan = GetHeader(message, AcceptLanguageHeader);
            var loc = GetHeader(message, CallerLocaleHeader);
            var fi = GetHeader(message, FaultInjectionHeader);
            var idpe = GetHeader(message, CwsIdpEnvironmentHeader);
            return new IncomingHeaders { TransactionId = tx, AcceptLanguage = lan, CallerLocale = loc, FaultInjectionExpression = fi, CwsIdpEnvironment = idpe };
        }

        private string GetHeaderValue(string name)
        {
            if (!TryGetValues(name, out var thes))
            {
                return null;
            }

            // Skips blank entries, so values " " and "abc" yield "abc"; a header holding only
            // blank values yields null.
            return thes.FirstOrDefault(id => !string.IsNullOrWhiteSpace(id));
        }

        private void SetHeaderValue(string name, string value)
        {
            // Removing first makes this a replace, and a null value simply clears the header.
            if (Contains(name))
            {
                Remove(name);
            }

            if (value != null)
            {
                Add(name, value);
            }
        }

        public static string GetTransactionId(HttpRequestMessage request)
        {
            // A header of "abc" fails to parse, so the id comes from the request's correlation id.
            // A valid GUID is returned in its default hyphenated form.
            if (Guid.TryParse(GetHeader(request, TransactionIdHeader), out var transactionId))
            {
                return transactionId.ToString();
            }

            if (transactionId == Guid.Empty)
            {
                transactionId = GetOrCreateCorrelationId(request);
            }

            return transactionId.ToString();
        }

        private static string GetHeader(HttpRequestMessage request, string headerName)
        {
            string rc = null;
            if (request.Headers.TryGetValues(headerName, out var values))
            {
                // Empty entries are dropped before joining, so values "a", "", "b" give "a, b". A
                // header present with only empty values gives an empty string, not null.
                rc = string.Join(", ", values.Where(i => !string.IsNullOrEmpty(i)));
            }

            return rc;
        }

        public static Guid GetOrCreateCorrelationId(HttpRequestMessage request)
        {
            // The id is cached in the request's Properties, so every call for the same request
            // returns the same GUID; the cast expects a Guid stored under this key.
            if (request.Properties.TryGetValue(CorrelationKey, out var value))
            {
                return (Guid)value;
            }

            var thing = Guid.NewGuid();
            request.Properties.Add(CorrelationKey, thing);
            return thing;
        }
    }
}
