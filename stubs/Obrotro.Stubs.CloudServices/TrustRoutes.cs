// Stands in for the Trust service: token exchanges, the services' registered public keys, authorization of a
// CWSAuth header and the proof of identity of a calling service.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// The Trust service's own key and clients. Tokens are RS256 JWTs ("kid" trust; claims sub,
    /// customers, iat, exp) signed with the RSA key of the Trust:SigningKey setting (base64 of its XML
    /// form, as the project's keys are written), else with a key made at start; <see cref="PublicKeys"/>
    /// is its JWK set, the form CCAuth's TrustPublicKeys setting takes. A client's secret is the
    /// Trust:Clients:{clientId} setting.
    /// </summary>
    internal sealed class TrustAuthority
    {
        private const int Lifetime = 3600;
        private readonly RSA _key = RSA.Create(2048);
        private readonly IConfiguration _settings;

        public TrustAuthority(IConfiguration settings)
        {
            _settings = settings;
            var configured = settings["Trust:SigningKey"];
            if (!string.IsNullOrEmpty(configured))
            {
                _key.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(configured)));
            }
        }

        public string PublicKeys
        {
            get
            {
                var key = _key.ExportParameters(false);
                return new JsonObject { ["keys"] = new JsonArray(new JsonObject { ["kty"] = "RSA", ["kid"] = "trust", ["n"] = B64Url(key.Modulus), ["e"] = B64Url(key.Exponent) }) }.ToJsonString();
            }
        }

        public string Secret(string clientId) => string.IsNullOrEmpty(clientId) ? null : _settings["Trust:Clients:" + clientId];

        /// <summary>A token exchange result for a new token of the subject and customers.</summary>
        public JsonObject Issue(string subject, JsonNode customers)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var content = B64Url(Encoding.UTF8.GetBytes("{\"alg\":\"RS256\",\"typ\":\"JWT\",\"kid\":\"trust\"}")) + "."
                          + B64Url(Encoding.UTF8.GetBytes(new JsonObject { ["sub"] = subject, ["customers"] = customers?.DeepClone(), ["iat"] = now, ["exp"] = now + Lifetime }.ToJsonString()));
            var token = content + "." + B64Url(_key.SignData(Encoding.ASCII.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            return new JsonObject { ["principal"] = subject, ["subject"] = subject, ["token"] = token, ["expiresIn"] = Lifetime };
        }

        /// <summary>The claims of a token this service issued that has not expired, else null.</summary>
        public JsonObject Verify(string token)
        {
            var parts = token?.Split('.');
            if (parts?.Length != 3)
            {
                return null;
            }

            try
            {
                if (!_key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromB64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return null;
                }

                var claims = JsonNode.Parse(FromB64Url(parts[1])) as JsonObject;
                return long.TryParse(Call.Text(claims, "exp"), out var exp) && exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                return null;
            }
        }

        public string Sign(string text) => Convert.ToBase64String(_key.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

        /// <summary>A secret of this service for <paramref name="purpose"/>, the same on every call.</summary>
        public string Derive(string purpose) => Convert.ToBase64String(HMACSHA256.HashData(_key.ExportRSAPrivateKey(), Encoding.UTF8.GetBytes(purpose)));

        private static string B64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] FromB64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }

    /// <summary>
    /// Registered keys: a registration (POST "publicKeys") joins the key lists read at
    /// "publicKeys/{service}" (every instance) and "publicKeys/{service}/{instance}"; unregistering an
    /// instance takes its keys out of both. A service key (CWSAuth service="...") is the caller's when its
    /// signature of the request URL verifies with a key registered for its service and instance.
    /// </summary>
    internal static class TrustRoutes
    {
        public static readonly ComputedRoute[] Routes =
        {
            new ComputedRoute(HttpMethods.Post, "tokens/clients", ExchangeSecret),
            new ComputedRoute(HttpMethods.Post, "tokens(?<via>/refresh|/dsauth)?", Reissue),
            new ComputedRoute(HttpMethods.Post, "publicKeys", Register),
            new ComputedRoute(HttpMethods.Delete, "publicKeys/(?<service>[^/]+)/(?<instance>[^/]+)", Unregister),
            new ComputedRoute(HttpMethods.Get, "publicKeys/proof", Proof),
            new ComputedRoute(HttpMethods.Post, "authorization", Authorize)
        };

        private sealed record Caller(string Service, string Instance, JsonObject Keys, string Key);

        /// <summary>A client's secret for a token of the customer the request is addressed to.</summary>
        private static Answer ExchangeSecret(Call call)
        {
            var clientId = Call.Text(call.Json, "clientId");
            var secret = call.Trust.Secret(clientId);
            if (secret == null || secret != Call.Text(call.Json, "clientSecret"))
            {
                return Answer.Fail(StatusCodes.Status401Unauthorized, "invalid_client", "The client id or secret is wrong.");
            }

            return Answer.Ok(call.Trust.Issue(clientId, new JsonArray(call.Customer)));
        }

        /// <summary>
        /// A new token for the principal of a token this service issued: a refresh sends it in the
        /// Authorization header, a refresh by root as the body, a DsAuth exchange in the body's dsAuthToken.
        /// An authorization code is refused, as no sign-in here issues one.
        /// </summary>
        private static Answer Reissue(Call call)
        {
            var via = call["via"].ToLowerInvariant();
            var token = via == "/refresh" ? (call.Json as JsonValue)?.ToString()
                : via == "/dsauth" ? Call.Text(call.Json, "dsAuthToken")
                : HeaderPart(call, "bearer");
            var claims = call.Trust.Verify(token);
            return claims == null
                ? Answer.Fail(StatusCodes.Status401Unauthorized, "InvalidBearerToken", "The token was not issued here or has expired.")
                : Answer.Ok(call.Trust.Issue(Call.Text(claims, "sub"), claims["customers"]));
        }

        private static Answer Register(Call call)
        {
            var registration = call.Json as JsonObject;
            var service = Call.Text(registration, "service");
            var instance = Call.Text(registration, "instance");
            var key = Call.Text(registration, "publicKey");
            if (string.IsNullOrEmpty(service) || string.IsNullOrEmpty(key))
            {
                return null;
            }

            var lists = string.IsNullOrEmpty(instance) ? new[] { $"publicKeys/{service}" } : new[] { $"publicKeys/{service}", $"publicKeys/{service}/{instance}" };
            lock (call.Store)
            {
                foreach (var list in lists.Select(call.Under))
                {
                    var keys = call.Read(list) ?? new JsonObject { ["isMultiTenantService"] = false, ["serviceProfile"] = Call.Text(registration, "serviceProfile"), ["items"] = new JsonArray() };
                    var items = keys["items"] as JsonArray ?? new JsonArray();
                    if (!items.Any(i => i?.ToString() == key))
                    {
                        items.Add(key);
                    }

                    keys["items"] = items;
                    call.Store.Put(list, keys.ToJsonString());
                }
            }

            return new Answer(StatusCodes.Status201Created, call.Body);
        }

        private static Answer Unregister(Call call)
        {
            lock (call.Store)
            {
                var instanceList = call.Under($"publicKeys/{call["service"]}/{call["instance"]}");
                var removed = (call.Read(instanceList)?["items"] as JsonArray)?.Select(k => k?.ToString()).ToList();
                if (removed == null)
                {
                    return null;
                }

                var serviceList = call.Under($"publicKeys/{call["service"]}");
                if (call.Read(serviceList) is { } keys && keys["items"] is JsonArray items)
                {
                    foreach (var key in items.Where(k => removed.Contains(k?.ToString())).ToList())
                    {
                        items.Remove(key);
                    }

                    call.Store.Put(serviceList, keys.ToJsonString());
                }

                call.Store.RemoveTree(instanceList);
                return Answer.Ok(true);
            }
        }

        /// <summary>
        /// The calling service's proof of identity: its registration, valid for an hour, signed by this
        /// service over "service\ninstance\nexpiration\nthumbprint" (the thumbprint is the SHA-256 of the
        /// caller's key).
        /// </summary>
        private static Answer Proof(Call call)
        {
            var caller = Identify(call, HeaderPart(call, "service"), call.Url, out _);
            if (caller == null)
            {
                return Answer.Fail(StatusCodes.Status401Unauthorized, "InvalidServiceKey", "The request is not signed with a key registered for its service.");
            }

            var expiration = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
            var thumbprint = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(caller.Key)));
            return Answer.Ok(new JsonObject
            {
                ["service"] = caller.Service,
                ["instanceId"] = caller.Instance,
                ["serviceProfile"] = Call.Text(caller.Keys, "serviceProfile"),
                ["publicKeys"] = caller.Keys.DeepClone(),
                ["expiration"] = expiration,
                ["thumbprint"] = thumbprint,
                ["signature"] = call.Trust.Sign($"{caller.Service}\n{caller.Instance}\n{expiration}\n{thumbprint}")
            });
        }

        /// <summary>
        /// Checks the model's CWSAuth header as its mode asks (0 bearer token, 1 service key signed for
        /// TargetUrl, 2 both, 3 either); then the token must cover the customer, and its claims every
        /// value of each scope (the claim named by ScopeType).
        /// </summary>
        private static Answer Authorize(Call call)
        {
            var model = call.Json as JsonObject;
            var header = Call.Text(model, "header") ?? string.Empty;
            var bearer = HeaderPart(header, "bearer");
            var serviceKey = HeaderPart(header, "service");
            var claims = call.Trust.Verify(bearer);
            var signatureFailed = false;
            var caller = serviceKey == null ? null : Identify(call, serviceKey, Call.Text(model, "targetUrl"), out signatureFailed);
            var expected = Call.Text(model, "callerServiceName");
            if (caller != null && !string.IsNullOrEmpty(expected) && !expected.Equals(caller.Service, StringComparison.OrdinalIgnoreCase))
            {
                caller = null;
            }

            const int ok = 1, invalidServiceKey = 3, invalidCustomer = 4, invalidBearerToken = 5, invalidUser = 6;
            var code = (Call.Text(model, "mode") ?? "0") switch
            {
                "1" => caller != null ? ok : invalidServiceKey,
                "2" => caller == null ? invalidServiceKey : claims == null ? invalidBearerToken : ok,
                "3" => caller != null || claims != null ? ok : serviceKey != null ? invalidServiceKey : invalidBearerToken,
                _ => claims != null ? ok : invalidBearerToken
            };

            var customers = (claims?["customers"] as JsonArray)?.Select(c => c?.ToString()).ToList();
            var customer = Call.Text(model, "customer");
            if (code == ok && claims != null && !string.IsNullOrEmpty(customer) && customers?.Contains(customer, StringComparer.OrdinalIgnoreCase) != true)
            {
                code = invalidCustomer;
            }

            if (code == ok && (model?["authorizationScopes"] as JsonArray ?? new JsonArray()).Any(scope =>
                    (scope?["values"] as JsonArray ?? new JsonArray()).Any(v => !ClaimValues(claims, Call.Text(scope, "scopeType")).Contains(v?.ToString()))))
            {
                code = invalidUser;
            }

            return Answer.Ok(new JsonObject
            {
                ["authorizationCode"] = code,
                ["isAuthorized"] = code == ok,
                ["customerId"] = string.IsNullOrEmpty(customer) ? customers?.FirstOrDefault() : customer,
                ["userId"] = Call.Text(claims, "sub"),
                ["userPrincipal"] = Call.Text(claims, "sub"),
                ["serviceName"] = caller?.Service,
                ["instanceId"] = caller?.Instance,
                ["isMultiTenantServiceKey"] = caller != null && Call.Text(caller.Keys, "isMultiTenantService") == "true",
                ["signatureVerificationFailed"] = signatureFailed
            });
        }

        private static string[] ClaimValues(JsonObject claims, string name) =>
            claims?[name ?? string.Empty] is JsonArray values ? values.Select(v => v?.ToString()).ToArray()
            : Call.Text(claims, name ?? string.Empty) is string value ? new[] { value } : Array.Empty<string>();

        /// <summary>
        /// The service key's caller: base64 of "CC-RSA-SHA256-2;time;nonce;signature;service[;instance]"
        /// signing "url\ntime\nnonce" (SHA512 for CC-RSA-SHA512-2), or of "signature;service[;instance]"
        /// signing the url, checked with the keys registered under this base path.
        /// </summary>
        private static Caller Identify(Call call, string serviceKey, string url, out bool signatureFailed)
        {
            signatureFailed = false;
            string[] fields;
            try
            {
                fields = Encoding.UTF8.GetString(Convert.FromBase64String(serviceKey ?? string.Empty)).Split(';');
            }
            catch (FormatException)
            {
                return null;
            }

            var v2 = fields[0].StartsWith("CC-RSA-", StringComparison.OrdinalIgnoreCase);
            if (url == null || (v2 ? fields.Length < 5 || fields.Length > 6 : fields.Length < 2 || fields.Length > 3))
            {
                return null;
            }

            var signed = v2 ? url + "\n" + fields[1] + "\n" + fields[2] : url;
            var signature = v2 ? fields[3] : fields[0];
            var named = fields.Skip(v2 ? 4 : 1).ToArray();
            var instance = named.ElementAtOrDefault(1);
            var keys = call.Read(call.Under($"publicKeys/{named[0]}" + (instance == null ? string.Empty : "/" + instance)));
            var hash = fields[0].StartsWith("CC-RSA-SHA512", StringComparison.OrdinalIgnoreCase) ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;
            var key = (keys?["items"] as JsonArray)?.Select(k => k?.ToString()).FirstOrDefault(k => Verifies(k, signed, signature, hash));
            signatureFailed = keys != null && key == null;
            return key == null ? null : new Caller(named[0], instance, keys, key);
        }

        private static bool Verifies(string publicKey, string signed, string signature, HashAlgorithmName hash)
        {
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(publicKey)));
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(signed), Convert.FromBase64String(signature), hash, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return false;
            }
        }

        internal static string HeaderPart(Call call, string name) => HeaderPart(call.Context.Request.Headers.Authorization.ToString(), name);

        /// <summary>The bearer or service part of a "CWSAuth bearer=..., service=..." header, or null.</summary>
        private static string HeaderPart(string header, string name)
        {
            const string scheme = "CWSAuth ";
            if (!header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return header.Substring(scheme.Length).Split(',').Select(p => p.Split('=', 2))
                .Where(p => p.Length == 2 && p[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                .Select(p => p[1].Trim().Trim('"')).FirstOrDefault();
        }
    }
}
