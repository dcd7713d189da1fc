/*
 * Holds the identity, client and request details of one call, plus a map from collection name to
 * session token, and renders them as a space-separated key=value line through Message. The
 * constructor fills in missing transaction and session ids with new GUIDs and derives a region
 * session id from the local region when none is given. Tokens enter one at a time through
 * SetSessionToken or in bulk by assigning ObrotroConsistencyToken, which MergeToConsistencyStore
 * parses; reading that property writes the map back in the same "name=token;name=token" form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.IdentityManagement.Logging;

namespace Obrotro.IdentityManagement.Context
{
    [Serializable]
    public sealed class ObrotroRequestContext: IRequestContext, ISafeLog
	{
		/// <summary>
		/// Maps each collection name to its session token; it is serialized into
		/// ObrotroConsistencyToken.
		/// </summary>
		private IDictionary<string, string> _consistencyStore;

        /// <summary>
        /// Omitted Guid arguments arrive as Guid.Empty and are replaced. RegionSessionId is
        /// computed once here, so later changes to SessionId do not update it.
        /// </summary>
        public ObrotroRequestContext(Guid transactionId = default(Guid), Guid sessionId = default(Guid), string regionSessionId = null, string localRegion = null)
		{
            TransactionId = transactionId == Guid.Empty ? Guid.NewGuid() : transactionId;
            SessionId = sessionId == Guid.Empty ? Guid.NewGuid() : sessionId;
            // With no regionSessionId and a blank localRegion, RegionSessionId ends up null.
            RegionSessionId = (string.IsNullOrWhiteSpace(regionSessionId)) ? BuildRegionSessionId(localRegion, SessionId) : regionSessionId;
			_consistencyStore = new Dictionary<string, string>();
		}

        public Guid TransactionId { get; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientPermissions { get; set; }
        public string RequestUri { get; set; }
        public string CallerIp { get; set; }
        [Obsolete]
        public string ApiKey { get; set; }

        public string ObrotroConsistencyToken
        {
            get
            {
                // Entries appear in dictionary enumeration order, and an empty store gives an
                // empty string.
                return String.Join(";", _consistencyStore.Select(kvp => $"{kvp.Key}={kvp.Value}"));
            }
            set
            {
                // Assigning merges rather than replaces, so existing entries stay unless the same
                // collection name comes in again.
                MergeToConsistencyStore(value);
            }
        }
        public string UserName { get; set; }
        public string Locale { get; set; }
        public Guid SessionId { get; set; }
        public string RegionSessionId { get; set; }
        public string HttpMethod { get; set; }
        public RequestType? RequestType { get; set; }
        public string IdpType { get; set; }
        public string AuthDomainName { get; set; }

        public string Message
        {
            get { return string.Join(" ", GetProperties()); }
        }

        public void SetSessionToken(string collection, string sessionToken)
        {
            // A null or empty collection or token is ignored without error; a known collection has
            // its token overwritten.
            if ((string.IsNullOrEmpty(collection)) || (string.IsNullOrEmpty(sessionToken)))
            {
                return;
            }
            _consistencyStore[collection] = sessionToken;
        }

        public string GetSessionToken(string collection)
        {
            // Returns null both for a blank name and for a collection that has no token.
            if (string.IsNullOrEmpty(collection))
            {
                return null;
            }
            string value;
            if (_consistencyStore.TryGetValue(collection, out value))
            {
                return value;
            }
            return null;
        }

        public void MergeToConsistencyStore(string obrotroConsistencyToken)
        {
            if (string.IsNullOrWhiteSpace(obrotroConsistencyToken))
            {
                return;
            }
            // Empty segments are dropped, so "a=1;;b=2" yields two pairs.
            var array = obrotroConsistencyToken.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in array)
            {
                // A count of 2 splits only at the first '=', so "b=x=y" stores "x=y" for b. "a="
                // or "=1" leave a single part and reach the throw.
                var kv = pair.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (kv.Length == 2)
                {
                    SetSessionToken(kv[0], kv[1]);
                }
                else
                {
                    // Pairs parsed before the malformed one stay stored when this throws.
                    throw new ArgumentException("Invalid format for parameter obrotroConsistencyToken");
                }
            }
        }

        private IEnumerable<string> GetProperties()
        {
            // These three entries are always present, so a null RegionSessionId still prints as
            // "RegionSessionId=".
            var items = new List<string>
            {
                $"{nameof(TransactionId)}={TransactionId}",
                $"{nameof(SessionId)}={SessionId}",
                $"RegionSessionId={RegionSessionId}"
            };
            if (ClientId != null)
            {
                items.Add($"ClientId={ClientId}");
            }
            if (ClientName != null)
            {
                items.Add($"ClientName={ClientName}");
            }
            // Only ClientPermissions is also skipped when it is empty or whitespace; the other
            // optional fields are skipped only when null.
            if (!string.IsNullOrWhiteSpace(ClientPermissions))
            {
                items.Add($"ClientPermissions={ClientPermissions}");
            }
            if (RequestUri != null)
            {
                items.Add($"RequestUri={RequestUri}");
            }
            if (CallerIp != null)
            {
                items.Add($"CallerIp={CallerIp}");
            }
            if (UserName != null)
            {
                items.Add($"UserName={UserName}");
            }
            if (Locale != null)
            {
                items.Add($"Locale={Locale}");
            }
            if (HttpMethod != null)
            {
                items.Add($"HttpMethod={HttpMethod}");
            }
            if (this.RequestType != null)
            {
                items.Add($"{nameof(RequestType)}={this.RequestType}");
            }
            if (IdpType != null)
            {
                items.Add($"IdpType={IdpType}");
            }
            if (AuthDomainName != null)
            {
                items.Add($"AuthDomainName={AuthDomainName}");
            }
            // The token entry is added only when at least one collection is stored; ApiKey is
            // never logged.
            if (_consistencyStore.Any())
            {
                items.Add($"ObrotroConsistencyToken={ObrotroConsistencyToken}");
            }

            return items;
        }

        private string BuildRegionSessionId(string region, Guid sessionId)
        {
            // Example: region "West US" with a session id gives "westus:" followed by the id,
            // lower-cased.
            return (!string.IsNullOrWhiteSpace(region)) ? $"{FormatRegionValue(region)}:{sessionId}".ToLowerInvariant() : null;
        }

        private string FormatRegionValue(string region)
        {
            // Removes every whitespace run entirely, so "West  US" becomes "WestUS".
            Regex singleSpace = new Regex(@"\s+");
            return singleSpace.Replace(region, string.Empty);
        }
    }
    public enum RequestType
    {
        PreLogin,
        PostLogin,
        ResourceOwner,
        Authenticated,
        Refresh,
        Logout,
        Api
    }
}
