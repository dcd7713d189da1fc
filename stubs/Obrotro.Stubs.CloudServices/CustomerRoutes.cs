// Stands in for the customer records of the Core, Customers and Identity Management services, and Identity
// Management's cache.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// A created customer is kept at "customers/{id}" under the base path, where the id is the one given
    /// ("id" or "cust_id"), else its name, and is written back under both names; the look-ups read the
    /// stored customers. The current customers are those named by the caller's Trust token. A cache
    /// item is kept at its own route "cache/{collection}/{key}".
    /// </summary>
    internal static class CustomerRoutes
    {
        public static readonly ComputedRoute[] Routes =
        {
            new ComputedRoute(HttpMethods.Post, "customers", Create),
            new ComputedRoute(HttpMethods.Get, "customers/current", Current),
            new ComputedRoute(HttpMethods.Get, "customers/orgId=(?<orgId>[^/]+)", ByOrgId),
            new ComputedRoute(HttpMethods.Get, "customers/all", All),
            new ComputedRoute(HttpMethods.Post, "cache/(?<collection>[^/]+)/(?<key>[^/]+)", SetCacheItem)
        };

        private static string Id(JsonObject customer) => new[] { "id", "cust_id", "name" }.Select(n => Call.Text(customer, n)).FirstOrDefault(v => !string.IsNullOrEmpty(v));

        private static Answer Create(Call call)
        {
            if (call.Json is not JsonObject customer || Id(customer) is not string id)
            {
                return Answer.Fail(StatusCodes.Status400BadRequest, "InvalidRequest", "The customer has no name.");
            }

            customer["id"] = id;
            customer["cust_id"] = id;
            customer["createdDate"] = DateTime.UtcNow;
            return call.Store.TryAdd(call.Under("customers/" + id), customer.ToJsonString())
                ? new Answer(StatusCodes.Status201Created, customer.ToJsonString())
                : Answer.Fail(StatusCodes.Status409Conflict, "Conflict", $"The customer '{id}' already exists.");
        }

        private static Answer Current(Call call)
        {
            var claims = call.Trust.Verify(TrustRoutes.HeaderPart(call, "bearer"));
            if (claims == null)
            {
                return Answer.Fail(StatusCodes.Status401Unauthorized, "InvalidBearerToken", "The request carries no valid Trust token.");
            }

            var customers = (claims["customers"] as JsonArray ?? new JsonArray()).Select(c => (JsonNode)call.Read(call.Under("customers/" + c))).Where(c => c != null).ToArray();
            return Answer.Ok(new JsonObject { ["items"] = new JsonArray(customers), ["count"] = customers.Length });
        }

        private static Answer ByOrgId(Call call)
        {
            var customer = call.ReadChildren(call.Under("customers")).FirstOrDefault(c => string.Equals(Call.Text(c, "orgId"), call["orgId"], StringComparison.OrdinalIgnoreCase));
            return customer == null
                ? Answer.Fail(StatusCodes.Status404NotFound, "NotFound", $"No customer has the org id '{call["orgId"]}'.")
                : Answer.Ok(customer);
        }

        /// <summary>The customers in id order, from cust_id if given, after nextToken, take at a time.</summary>
        private static Answer All(Call call)
        {
            var only = call.Query("cust_id");
            var after = call.Query("nextToken");
            var take = int.TryParse(call.Query("take"), out var count) && count > 0 ? count : int.MaxValue;
            var customers = call.ReadChildren(call.Under("customers"))
                .Where(c => only.Length == 0 || Id(c) == only)
                .OrderBy(Id, StringComparer.Ordinal)
                .SkipWhile(c => after.Length > 0 && string.CompareOrdinal(Id(c), after) <= 0)
                .ToList();
            var page = customers.Take(take).ToList();
            return Answer.Ok(new JsonObject
            {
                ["customers"] = new JsonArray(page.Select(c => (JsonNode)c).ToArray()),
                ["nextToken"] = customers.Count > page.Count ? Id(page.Last()) : null
            });
        }

        private static Answer SetCacheItem(Call call)
        {
            var data = Call.Text(call.Json, "data");
            var item = new JsonObject
            {
                ["collection"] = call["collection"],
                ["key"] = call["key"],
                ["data"] = data,
                ["etag"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data ?? string.Empty)), 0, 8)
            };
            call.Store.Put(call.Under($"cache/{call["collection"]}/{call["key"]}"), item.ToJsonString());
            return Answer.Ok(item);
        }
    }
}
