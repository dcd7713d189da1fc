/*
 * Builds and parses the value of a CWSAuth authorization header: a scheme word followed by
 * comma-separated key="value" pairs for a bearer and a service. Parse strips and checks the scheme
 * through RemoveScheme, and ParseParameter splits the rest into pairs. The protected constructor
 * both rebuilds the Parameters string and picks out Bearer and Service. ToString puts the scheme
 * back in front, so a descriptor built from "t" and "s" prints as CWSAuth bearer="t", service="s".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal class CwsAuthorizationHeaderDescriptor
    {
        public const string CwsAuthScheme = "CWSAuth";

        public CwsAuthorizationHeaderDescriptor(
               string bearer,
               string service)
            : this(new KeyValuePair<string, string>(Attributes.Bearer, bearer),
                   new KeyValuePair<string, string>(Attributes.Service, service))
        {
        }

        public CwsAuthorizationHeaderDescriptor(string parameters)
            : this(ParseParameter(parameters, Attributes.All).ToArray())
        {
        }

        protected CwsAuthorizationHeaderDescriptor(params KeyValuePair<string, string>[] attrs)
        {
            // Parameters is rebuilt from the pairs, not copied from the input. Spacing and quoting
            // are therefore normalised, and pairs with an empty key or value are dropped.
            Parameters = CreateParameter(attrs);

            // This filter keeps a pair if either side is set, whereas CreateParameter needs both.
            // When a key repeats, the later pair overwrites the earlier one in the switch.
            var pairs = from attr in attrs
                        where !string.IsNullOrEmpty(attr.Key) || !string.IsNullOrEmpty(attr.Value)
                        select attr;

            foreach (var pair in pairs)
            {
                switch (pair.Key)
                {
                    case Attributes.Bearer:
                        Bearer = pair.Value;
                        break;
                    case Attributes.Service:
                        Service = pair.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        public string Bearer { get; }

        public string Service { get; }

        public string Parameters { get; }

        public override string ToString()
        {
            return $"{CwsAuthScheme} {Parameters}";
        }

        public static void CheckScheme(string scheme)
        {
            if (string.IsNullOrEmpty(scheme) ||
                !scheme.Equals(CwsAuthScheme, StringComparison.OrdinalIgnoreCase))
            {
                throw new FormatException("Invalid CWSAuth header format.");
            }
        }

        public virtual void EnsureValidFormat()
        {
            // Only one of Bearer and Service has to be present for the format to pass.
            if (string.IsNullOrEmpty(Bearer)
                && string.IsNullOrEmpty(Service))
            {
                throw new FormatException("Invalid CWSAuth header format.");
            }
        }

        private static string CreateParameter(IEnumerable<KeyValuePair<string, string>> attrs)
        {
            StringBuilder sb = new StringBuilder();
            var pairs = from pair in attrs
                        where (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                        select pair;

            foreach (var pair in pairs)
            {
                // The ", " separator goes before every pair except the first, decided by whether
                // the builder is still empty.
                sb.AppendFormat("{0}{1}=\"{2}\"", (sb.Length > 0) ? ", " : "", pair.Key, pair.Value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Being an iterator, this runs its checks only as the caller enumerates. The constructor's
        /// ToArray forces them, so format errors surface inside Parse.
        /// </summary>
        protected static IEnumerable<KeyValuePair<string, string>> ParseParameter(string parameter, params string[] attributes)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                yield break;
            }

            // Empty segments from doubled or trailing commas are dropped, and values cannot
            // contain a comma.
            var segments = parameter.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var s in segments)
            {
                var kvSeperatorindex = s.IndexOf('=');
                // A segment with no '=', or one starting with '=', has no key and rejects the
                // whole header.
                if (kvSeperatorindex <= 0)
                {
                    throw new FormatException("Invalid CWSAuth header format.");
                }

                // Keys are trimmed and lower-cased before the whitelist check, so "Bearer"
                // matches. Values lose surrounding double quotes first, then single quotes.
                var key = s.Substring(0, kvSeperatorindex).Trim().ToLower();
                var value = s.Substring(kvSeperatorindex + 1).Trim().Trim('\"').Trim('\'');

                if (!attributes.Contains(key))
                {
                    throw new FormatException("Invalid CWSAuth header format.");
                }

                // An empty value becomes null, so bearer="" is read as an absent bearer.
                yield return new KeyValuePair<string, string>(key, (!string.IsNullOrEmpty(value) ? value : null));
            }

        }
        protected static string RemoveScheme(string auth)
        {
            if (auth == null)
            {
                throw new ArgumentNullException(nameof(auth));
            }

            auth = auth.Trim();

            // Leading spaces are already trimmed, so the index is either positive or -1. With no
            // space the scheme is null and CheckScheme throws, which rejects a bare "CWSAuth".
            var schemeIndex = auth.IndexOf(' ');
            string scheme = schemeIndex > 0 ? auth.Substring(0, schemeIndex) : null;

            CheckScheme(scheme);

            // Everything after the first space is the parameter text: "CWSAuth bearer=t" leaves
            // "bearer=t".
            return auth.Substring(schemeIndex + 1);
        }

        /// <summary>
        /// Parse does not call EnsureValidFormat, so a header whose values are all empty still
        /// parses; callers must run that check separately.
        /// </summary>
        public static CwsAuthorizationHeaderDescriptor Parse(string auth)
        {
            return new CwsAuthorizationHeaderDescriptor(RemoveScheme(auth));
        }

        /// <summary>
        /// Any exception from parsing, including format and null-argument errors, becomes a false
        /// result with a null value.
        /// </summary>
        public static bool TryParse(string auth, out CwsAuthorizationHeaderDescriptor value)
        {
            try
            {
                value = Parse(auth);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        protected static class Attributes
        {
            public const string Bearer = "bearer";
            public const string Service = "service";

            /// <summary>
            /// This is the whitelist ParseParameter checks keys against. The entries are lower case
            /// because parsed keys are lower-cased first.
            /// </summary>
            public static readonly string[] All = { Bearer, Service };
        }
    }
}
