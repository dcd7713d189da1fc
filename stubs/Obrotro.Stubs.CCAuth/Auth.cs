// Stand-in for the native CCAuth SDK library (sdk_impl_<platform>): the work behind its entry points. Nothing is
// fetched from the cloud; keys come from the handle's settings:
// - Keys are JWKs (RSA "n","e" and for private keys "d","p","q","dp","dq","qi", base64url), or base64 of the RSA XML
//   form that the connector registers with the trust service. TrustPublicKeys is a JWK or a JWK set {"keys":[...]}.
// - Authorization header: CWSAuth bearer="<token>", service="<service key>" (either part may be left out).
// - Service key: base64 of "CC-RSA-SHA256-2;<unix time>;<nonce>;<signature>;<service>[;<instance>]" with the
//   signature over "<url>\n<time>\n<nonce>" (CC-RSA-SHA512-2 for RS512), or the older "<signature>;<service>[;<instance>]"
//   over the url; signed with the SigningKey setting or the host's sign callback, checked with the trust key whose
//   "kid" is the service name.
// - Bearer token: an RS256/RS512 JWT checked with the trust key named by its "kid" (any trust key without one).
//   Claims read: sub, oid, sid, upn, email, name, amr, customers, admin ("full"/"readonly"), custom_admin, forest,
//   domain, idp, tid, groups, admin_groups, and for access checks permissions and scopes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Obrotro.Stubs.CCAuth
{
    /// <summary>Result codes (064's CCAuthErrorCode), authorization codes and options, by value.</summary>
    internal static class Codes
    {
        public const int Success = 0, Error = 1, InvalidArgument = 2, AsyncCanceled = 3;
        public const int AuthOk = 1, InvalidServiceKey = 3, InvalidCustomer = 4, InvalidBearerToken = 5, InvalidUser = 6;
        public const int OptionServiceName = 2, OptionServiceInstanceId = 3, OptionSigningKey = 5, OptionTrustPublicKeys = 6,
            OptionSigningAlgorithm = 8, OptionAllowCustomAdministrators = 16;
        public const int LogDebug = 0, LogWarning = 2;
    }

    /// <summary>A native handle: its settings and the host's callbacks. A clone shares its source's settings.</summary>
    internal sealed class HandleState
    {
        public IntPtr Source;
        public Dictionary<int, string> Strings = new Dictionary<int, string>();
        public Dictionary<int, int> Numbers = new Dictionary<int, int>();
        public string BearerAlgorithm;
        public int RequireExpiration = -1, TokenClockSkew = -1, KeyLifetime = -1, KeyClockSkew = -1;
        public IntPtr RequestCallback, AsyncRequestCallback, SignCallback, VerifyCallback, RandCallback, LogCallback;
        public int LogLevel = 4;

        public string String(int option) => Strings.TryGetValue(option, out var value) ? value : null;

        public int Number(int option, int fallback) => Numbers.TryGetValue(option, out var value) ? value : fallback;

        public HandleState Clone(IntPtr source) => new HandleState
        {
            Source = source, Strings = Strings, Numbers = Numbers, BearerAlgorithm = BearerAlgorithm,
            RequireExpiration = RequireExpiration, TokenClockSkew = TokenClockSkew, KeyLifetime = KeyLifetime, KeyClockSkew = KeyClockSkew,
            RequestCallback = RequestCallback, AsyncRequestCallback = AsyncRequestCallback, SignCallback = SignCallback,
            VerifyCallback = VerifyCallback, RandCallback = RandCallback, LogCallback = LogCallback, LogLevel = LogLevel
        };
    }

    /// <summary>What a validation found; written out as an Identity block.</summary>
    internal sealed class IdentityResult
    {
        public int Code;
        public string Customer, UserId, UserPrincipal, UserName, Sub, BearerToken, ServiceKey, ServiceName, ServiceInstance;
        public List<string> Amr = new List<string>(), UserGroups, AdminGroups, Customers;
        public int AdminType;
        public string Oid, Sid, Upn, Email, Forest, Domain, IdentityProvider, Tenant;
        public bool UserClaims, DirectoryClaims;
    }

    /// <summary>The context fields a validation reads, copied out of native memory.</summary>
    internal sealed class ValidationInput
    {
        public string Header, Url, Customer, CallerServiceName;
        public int AllowCustomAdmins = -1, UserMode;
        public bool FetchUserClaims, FetchDirectoryClaims, FetchAdminClaims, FetchUserGroups;
    }

    internal static class Auth
    {
        private static readonly TimeSpan DefaultSkew = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan DefaultKeyLifetime = TimeSpan.FromMinutes(5);

        public static string CreateHeader(string bearer, string serviceKey, bool quoted)
        {
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(bearer))
                parts.Add(quoted ? $"bearer=\"{bearer}\"" : "bearer=" + bearer);
            if (!string.IsNullOrWhiteSpace(serviceKey))
                parts.Add(quoted ? $"service=\"{serviceKey}\"" : "service=" + serviceKey);
            return parts.Count == 0 ? null : "CWSAuth " + string.Join(", ", parts);
        }

        /// <summary>False when the header is not a CWSAuth header or carries neither part.</summary>
        public static bool ParseHeader(string header, out string bearer, out string serviceKey)
        {
            bearer = serviceKey = null;
            const string scheme = "CWSAuth ";
            if (header == null || !header.TrimStart().StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            foreach (var part in header.TrimStart().Substring(scheme.Length).Split(','))
            {
                var separator = part.IndexOf('=');
                if (separator <= 0)
                    continue;
                var name = part.Substring(0, separator).Trim();
                var value = part.Substring(separator + 1).Trim().Trim('"');
                if (name.Equals("bearer", StringComparison.OrdinalIgnoreCase))
                    bearer = value;
                else if (name.Equals("service", StringComparison.OrdinalIgnoreCase))
                    serviceKey = value;
            }

            return !string.IsNullOrEmpty(bearer) || !string.IsNullOrEmpty(serviceKey);
        }

        public static RSAParameters DecodeKey(string encoded)
        {
            var text = encoded.Trim();
            if (!text.StartsWith("{"))
            {
                var xml = Encoding.UTF8.GetString(Convert.FromBase64String(text));
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(xml);
                    return rsa.ExportParameters(xml.Contains("<D>"));
                }
            }

            using (var document = JsonDocument.Parse(text))
                return FromJwk(document.RootElement);
        }

        public static string EncodeKey(RSAParameters key)
        {
            var jwk = new Dictionary<string, string> { ["kty"] = "RSA", ["n"] = B64Url(key.Modulus), ["e"] = B64Url(key.Exponent) };
            if (key.D != null)
            {
                jwk["d"] = B64Url(key.D);
                jwk["p"] = B64Url(key.P);
                jwk["q"] = B64Url(key.Q);
                jwk["dp"] = B64Url(key.DP);
                jwk["dq"] = B64Url(key.DQ);
                jwk["qi"] = B64Url(key.InverseQ);
            }

            return JsonSerializer.Serialize(jwk);
        }

        /// <summary>The trust keys of the TrustPublicKeys setting, by "kid" (unnamed keys under "").</summary>
        public static List<KeyValuePair<string, RSAParameters>> TrustKeys(HandleState handle)
        {
            var keys = new List<KeyValuePair<string, RSAParameters>>();
            var text = handle.String(Codes.OptionTrustPublicKeys);
            if (string.IsNullOrWhiteSpace(text))
                return keys;

            using (var document = JsonDocument.Parse(text))
            {
                var root = document.RootElement;
                var items = root.TryGetProperty("keys", out var set) ? set.EnumerateArray().ToList() : new List<JsonElement> { root };
                foreach (var item in items)
                    keys.Add(new KeyValuePair<string, RSAParameters>(item.TryGetProperty("kid", out var kid) ? kid.GetString() : string.Empty, FromJwk(item)));
            }

            return keys;
        }

        /// <summary>
        /// Makes a service key for <paramref name="url"/> as the handle's service; <paramref name="sign"/> signs with
        /// the host's callback when no signing key is set. Null when the handle has no service name or nothing to
        /// sign with.
        /// </summary>
        public static string CreateServiceKey(HandleState handle, int algorithm, string url, Func<byte[], byte[]> sign, Func<int, byte[]> random)
        {
            var service = handle.String(Codes.OptionServiceName);
            if (string.IsNullOrEmpty(service) || string.IsNullOrEmpty(url))
                return null;

            if (algorithm == 0)
                algorithm = handle.Number(Codes.OptionSigningAlgorithm, 1);
            var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            var nonce = Convert.ToHexString(random(16)).ToLowerInvariant();
            var message = Encoding.UTF8.GetBytes(url + "\n" + timestamp + "\n" + nonce);

            byte[] signature;
            var signingKey = handle.String(Codes.OptionSigningKey);
            if (!string.IsNullOrEmpty(signingKey))
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportParameters(DecodeKey(signingKey));
                    signature = rsa.SignData(message, Hash(algorithm), RSASignaturePadding.Pkcs1);
                }
            }
            else
            {
                signature = sign(message);
            }

            if (signature == null || signature.Length == 0)
                return null;

            var instance = handle.String(Codes.OptionServiceInstanceId);
            var key = string.Join(";", AlgorithmName(algorithm), timestamp, nonce, Convert.ToBase64String(signature), service)
                      + (string.IsNullOrEmpty(instance) ? string.Empty : ";" + instance);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        /// <summary>
        /// Splits a service key into algorithm (1 RS256, 2 RS512), service, instance, signature, time and nonce.
        /// False when it is not one.
        /// </summary>
        public static bool DecodeServiceKey(string key, out int algorithm, out string service, out string instance, out string signature, out long timestamp, out string nonce)
        {
            algorithm = 1;
            service = instance = signature = nonce = null;
            timestamp = 0;
            string[] fields;
            try
            {
                fields = Encoding.UTF8.GetString(Convert.FromBase64String(key)).Split(';');
            }
            catch (FormatException)
            {
                return false;
            }

            if (fields.Length >= 5 && fields.Length <= 6 && fields[0].StartsWith("CC-RSA-", StringComparison.OrdinalIgnoreCase))
            {
                algorithm = fields[0].StartsWith("CC-RSA-SHA512", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
                if (!long.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out timestamp))
                    return false;
                nonce = fields[2];
                signature = fields[3];
                service = fields[4];
                instance = fields.Length == 6 ? fields[5] : null;
            }
            else if (fields.Length >= 2 && fields.Length <= 3)
            {
                signature = fields[0];
                service = fields[1];
                instance = fields.Length == 3 ? fields[2] : null;
            }
            else
            {
                return false;
            }

            return !string.IsNullOrEmpty(signature) && !string.IsNullOrEmpty(service);
        }

        public static IdentityResult Validate(HandleState handle, ValidationInput input, Action<int, string> log)
        {
            var result = new IdentityResult { Code = Codes.AuthOk };
            if (!ParseHeader(input.Header, out var bearer, out var serviceKey))
            {
                log(Codes.LogWarning, "validate_identity: the authorization header is not a CWSAuth header.");
                result.Code = Codes.InvalidBearerToken;
                return result;
            }

            result.BearerToken = bearer;
            result.ServiceKey = serviceKey;
            result.Customer = input.Customer;
            if (!string.IsNullOrEmpty(serviceKey))
            {
                var error = ValidateServiceKey(handle, serviceKey, input, result);
                if (error != null)
                {
                    log(Codes.LogWarning, "validate_identity: " + error);
                    result.Code = Codes.InvalidServiceKey;
                    return result;
                }
            }

            if (!string.IsNullOrEmpty(bearer))
            {
                var claims = VerifyToken(handle, bearer, out var error);
                if (claims == null)
                {
                    log(Codes.LogWarning, "validate_identity: " + error);
                    result.Code = Codes.InvalidBearerToken;
                    return result;
                }

                result.Code = FillUser(handle, claims.Value, input, result);
            }

            return result;
        }

        /// <summary>Granted when the bearer token of the context is valid for its customer and its permissions and
        /// scopes claims hold every permission and scope of every required policy.</summary>
        public static bool CheckAccess(HandleState handle, List<KeyValuePair<List<string>, List<string>>> policies, string customer, string bearer, Action<int, string> log)
        {
            if (string.IsNullOrEmpty(bearer) || policies.Count == 0)
                return false;

            var claims = VerifyToken(handle, bearer, out var error);
            if (claims == null)
            {
                log(Codes.LogWarning, "check_access: " + error);
                return false;
            }

            if (!string.IsNullOrEmpty(customer) && !List(claims.Value, "customers").Contains(customer, StringComparer.OrdinalIgnoreCase))
                return false;

            var permissions = List(claims.Value, "permissions");
            var scopes = List(claims.Value, "scopes");
            return policies.All(p => p.Key.All(x => permissions.Contains(x, StringComparer.OrdinalIgnoreCase))
                                     && p.Value.All(x => scopes.Contains(x, StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>The template with "{customer}", "{service}" and "{profile}" filled in.</summary>
        public static List<string> Fill(List<string> template, string customer, string service, string profile)
        {
            return template.Select(t => t.Replace("{customer}", customer ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                                         .Replace("{service}", service ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                                         .Replace("{profile}", profile ?? string.Empty, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static string ValidateServiceKey(HandleState handle, string serviceKey, ValidationInput input, IdentityResult result)
        {
            if (!DecodeServiceKey(serviceKey, out var algorithm, out var service, out var instance, out var signature, out var timestamp, out var nonce))
                return "the service key cannot be decoded.";
            if (string.IsNullOrEmpty(input.Url))
                return "no request URL to check the service key against.";
            if (!string.IsNullOrEmpty(input.CallerServiceName) && !input.CallerServiceName.Equals(service, StringComparison.OrdinalIgnoreCase))
                return $"the service key is of '{service}', not '{input.CallerServiceName}'.";

            var signed = nonce == null ? input.Url : input.Url + "\n" + timestamp.ToString(CultureInfo.InvariantCulture) + "\n" + nonce;
            if (nonce != null)
            {
                var skew = Seconds(handle.KeyClockSkew, DefaultSkew);
                var age = DateTimeOffset.UtcNow - DateTimeOffset.FromUnixTimeSeconds(timestamp);
                if (age > Seconds(handle.KeyLifetime, DefaultKeyLifetime) + skew || age < -skew)
                    return "the service key has expired.";
            }

            var keys = TrustKeys(handle).Where(k => string.Equals(k.Key, service, StringComparison.OrdinalIgnoreCase)).ToList();
            if (keys.Count == 0)
                return $"no trust key for the service '{service}'.";
            if (!keys.Any(k => Verify(k.Value, Encoding.UTF8.GetBytes(signed), signature, Hash(algorithm))))
                return "the service key signature does not match.";

            result.ServiceName = service;
            result.ServiceInstance = instance;
            return null;
        }

        private static int FillUser(HandleState handle, JsonElement claims, ValidationInput input, IdentityResult result)
        {
            result.Customers = List(claims, "customers");
            if (!string.IsNullOrEmpty(input.Customer) && !result.Customers.Contains(input.Customer, StringComparer.OrdinalIgnoreCase))
                return Codes.InvalidCustomer;

            result.Customer = input.Customer ?? result.Customers.FirstOrDefault();
            result.Sub = Text(claims, "sub");
            result.Oid = Text(claims, "oid");
            result.Sid = Text(claims, "sid");
            result.Upn = Text(claims, "upn");
            result.Email = Text(claims, "email");
            result.UserId = result.Oid ?? result.Sid ?? result.Sub;
            result.UserPrincipal = result.Upn;
            result.UserName = Text(claims, "name");
            result.Amr = List(claims, "amr");
            var admin = Text(claims, "admin");
            result.AdminType = "full".Equals(admin, StringComparison.OrdinalIgnoreCase) ? 1 : "readonly".Equals(admin, StringComparison.OrdinalIgnoreCase) ? 2 : 0;

            if ((input.UserMode == 1 && result.AdminType != 0) || (input.UserMode == 2 && result.AdminType == 0))
                return Codes.InvalidUser;
            var allowCustom = input.AllowCustomAdmins == -1 ? handle.Number(Codes.OptionAllowCustomAdministrators, 0) == 1 : input.AllowCustomAdmins == 1;
            if (claims.TryGetProperty("custom_admin", out var custom) && custom.ValueKind == JsonValueKind.True && !allowCustom)
                return Codes.InvalidUser;

            result.UserClaims = input.FetchUserClaims;
            result.DirectoryClaims = input.FetchDirectoryClaims;
            if (input.FetchDirectoryClaims)
            {
                result.Forest = Text(claims, "forest");
                result.Domain = Text(claims, "domain");
                result.IdentityProvider = Text(claims, "idp");
                result.Tenant = Text(claims, "tid");
            }

            result.UserGroups = input.FetchUserGroups ? List(claims, "groups") : null;
            result.AdminGroups = input.FetchAdminClaims ? List(claims, "admin_groups") : null;
            return Codes.AuthOk;
        }

        /// <summary>The claims of a valid JWT, or null with the reason.</summary>
        private static JsonElement? VerifyToken(HandleState handle, string token, out string error)
        {
            error = null;
            var parts = token.Split('.');
            if (parts.Length != 3)
            {
                error = "the bearer token is not a JWT.";
                return null;
            }

            JsonElement header, claims;
            try
            {
                header = JsonDocument.Parse(FromB64Url(parts[0])).RootElement;
                claims = JsonDocument.Parse(FromB64Url(parts[1])).RootElement;
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                error = "the bearer token cannot be read.";
                return null;
            }

            var alg = Text(header, "alg");
            if (alg != "RS256" && alg != "RS512" || (handle.BearerAlgorithm != null && !handle.BearerAlgorithm.Equals(alg, StringComparison.OrdinalIgnoreCase)))
            {
                error = $"the bearer token algorithm '{alg}' is not accepted.";
                return null;
            }

            var kid = Text(header, "kid");
            var keys = TrustKeys(handle).Where(k => kid == null || string.Equals(k.Key, kid, StringComparison.Ordinal)).ToList();
            var signed = Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]);
            var hash = alg == "RS512" ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;
            if (!keys.Any(k => Verify(k.Value, signed, Convert.ToBase64String(FromB64Url(parts[2])), hash)))
            {
                error = "the bearer token signature does not match a trust key.";
                return null;
            }

            var hasExpiry = claims.TryGetProperty("exp", out var exp) && exp.ValueKind == JsonValueKind.Number;
            if (!hasExpiry && handle.RequireExpiration != 0)
            {
                error = "the bearer token has no expiry.";
                return null;
            }

            if (hasExpiry && DateTimeOffset.FromUnixTimeSeconds(exp.GetInt64()) + Seconds(handle.TokenClockSkew, DefaultSkew) < DateTimeOffset.UtcNow)
            {
                error = "the bearer token has expired.";
                return null;
            }

            return claims;
        }

        private static bool Verify(RSAParameters key, byte[] data, string signature, HashAlgorithmName hash)
        {
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = key.Modulus, Exponent = key.Exponent });
                    return rsa.VerifyData(data, Convert.FromBase64String(signature), hash, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return false;
            }
        }

        private static RSAParameters FromJwk(JsonElement jwk)
        {
            byte[] Field(string name) => jwk.TryGetProperty(name, out var value) ? FromB64Url(value.GetString()) : null;
            return new RSAParameters
            {
                Modulus = Field("n"), Exponent = Field("e"), D = Field("d"), P = Field("p"), Q = Field("q"),
                DP = Field("dp"), DQ = Field("dq"), InverseQ = Field("qi")
            };
        }

        public static HashAlgorithmName Hash(int algorithm) => algorithm == 2 ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;

        private static string AlgorithmName(int algorithm) => algorithm == 2 ? "CC-RSA-SHA512-2" : "CC-RSA-SHA256-2";

        private static TimeSpan Seconds(int value, TimeSpan fallback) => value >= 0 ? TimeSpan.FromSeconds(value) : fallback;

        private static string Text(JsonElement item, string name) =>
            item.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        private static List<string> List(JsonElement item, string name)
        {
            if (!item.TryGetProperty(name, out var value))
                return new List<string>();
            return value.ValueKind == JsonValueKind.Array
                ? value.EnumerateArray().Select(v => v.ToString()).ToList()
                : new List<string> { value.ToString() };
        }

        private static string B64Url(byte[] data) => data == null ? null : Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] FromB64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }
}
