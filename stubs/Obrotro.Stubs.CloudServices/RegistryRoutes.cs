// Stands in for the Registry service: the customer's agreement to the terms of service, its edge-proxy
// endpoints and the canary features enabled for each customer.
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// The terms to agree to, which the customer also reads as its master terms, are the "mastertermsofservice"
    /// document under the customer's base path, else under the root customer's ("root" in place of the customer);
    /// an agreement is kept per reseller, and the customer's terms answer the master terms while an agreement to their version is missing, else nothing (an empty 200). Edge-proxy endpoints
    /// are kept per base path, one per path. A customer's feature is kept at
    /// "featurecustomer/{customer}/{feature}" for the whole service; one never set is disabled.
    /// </summary>
    internal static class RegistryRoutes
    {
        public static readonly ComputedRoute[] Routes =
        {
            new ComputedRoute(HttpMethods.Get, "customertermsofservice", PendingTerms),
            new ComputedRoute(HttpMethods.Get, "mastertermsofservice", call => MasterTerms(call) is { } master ? Answer.Ok(master) : null),
            new ComputedRoute(HttpMethods.Put, "customertermsofservice", Agree),
            new ComputedRoute(HttpMethods.Post, "customertermsofservice", Agree),
            new ComputedRoute(HttpMethods.Post, "edgeproxy", SetEdgeProxy),
            new ComputedRoute(HttpMethods.Get, "edgeproxy", GetEdgeProxy),
            new ComputedRoute(HttpMethods.Delete, "edgeproxy", DeleteEdgeProxy),
            new ComputedRoute(HttpMethods.Put, "featurecustomer/(?<feature>[^/]+)/(?<customer>[^/]+)", SetFeatureCustomer),
            new ComputedRoute(HttpMethods.Post, "featurecustomer/(?<feature>[^/]+)/(?<customer>[^/]+)", SetFeatureCustomer),
            new ComputedRoute(HttpMethods.Get, "(?<customer>[^/]+)/featurecustomer/enabled", EnabledFeatures),
            new ComputedRoute(HttpMethods.Get, "(?<customer>[^/]+)/featurecustomer/(?<feature>[^/]+)", call => Answer.Ok(FeatureCustomer(call)))
        };

        private static JsonObject MasterTerms(Call call) =>
            call.Read(call.Under("mastertermsofservice")) ?? call.Read(call.Prefix.Substring(0, call.Prefix.Length - call.Customer.Length) + "root/mastertermsofservice");

        private static Answer PendingTerms(Call call)
        {
            var master = MasterTerms(call);
            var agreement = call.Read(call.Under("customertermsofservice/" + WebUtility.UrlDecode(call.Query("reseller"))));
            return master == null || Call.Text(agreement, "version") == Call.Text(master, "version")
                ? new Answer(StatusCodes.Status200OK, string.Empty)
                : Answer.Ok(master);
        }

        private static Answer Agree(Call call)
        {
            var agreement = call.Json as JsonObject;
            if (string.IsNullOrEmpty(Call.Text(agreement, "version")))
            {
                return Answer.Fail(StatusCodes.Status400BadRequest, "InvalidRequest", "The agreement names no version.");
            }

            call.Store.Put(call.Under("customertermsofservice/" + (Call.Text(agreement, "resellerId") ?? "root")), call.Body);
            return Answer.Ok(agreement);
        }

        private static JsonArray EdgeProxy(Call call) => call.Store.TryGet(call.Under("edgeproxy"), out var json) ? Call.Parse(json) as JsonArray : null;

        private static Answer SetEdgeProxy(Call call)
        {
            if (call.Json is not JsonArray endpoints)
            {
                return Answer.Fail(StatusCodes.Status400BadRequest, "InvalidRequest", "The body is not a list of endpoints.");
            }

            lock (call.Store)
            {
                var stored = EdgeProxy(call) ?? new JsonArray();
                foreach (var endpoint in endpoints)
                {
                    foreach (var replaced in stored.Where(e => Call.Text(e, "path") == Call.Text(endpoint, "path")).ToList())
                    {
                        stored.Remove(replaced);
                    }

                    stored.Add(endpoint?.DeepClone());
                }

                call.Store.Put(call.Under("edgeproxy"), stored.ToJsonString());
                return Answer.Ok(stored);
            }
        }

        private static Answer GetEdgeProxy(Call call)
        {
            return EdgeProxy(call) is { } endpoints
                ? Answer.Ok(new JsonObject { ["edgeProxyConfiguration"] = endpoints, ["httpStatusCode"] = StatusCodes.Status200OK })
                : Answer.Fail(StatusCodes.Status404NotFound, "NotFound", "No edge proxy is configured.");
        }

        private static Answer DeleteEdgeProxy(Call call)
        {
            lock (call.Store)
            {
                var path = call.Query("path");
                var stored = EdgeProxy(call);
                var removed = stored?.Where(e => path.Length == 0 || Call.Text(e, "path") == path).ToList();
                if (removed == null || removed.Count == 0)
                {
                    return Answer.Fail(StatusCodes.Status404NotFound, "NotFound", "No such edge proxy endpoint.");
                }

                removed.ForEach(e => stored.Remove(e));
                call.Store.Put(call.Under("edgeproxy"), stored.ToJsonString());
                return Answer.Ok(true);
            }
        }

        private static JsonObject FeatureCustomer(Call call)
        {
            return call.Read($"featurecustomer/{call["customer"]}/{call["feature"]}")
                   ?? new JsonObject { ["feature"] = call["feature"], ["customer"] = call["customer"], ["option"] = null, ["enabled"] = false };
        }

        /// <summary>A create or upsert sets the option and enabled flag it gives.</summary>
        private static Answer SetFeatureCustomer(Call call)
        {
            lock (call.Store)
            {
                var record = FeatureCustomer(call);
                foreach (var name in new[] { "option", "enabled" })
                {
                    if ((call.Json as JsonObject)?[name] is { } value)
                    {
                        record[name] = value.DeepClone();
                    }
                }

                call.Store.Put($"featurecustomer/{call["customer"]}/{call["feature"]}", record.ToJsonString());
                return Answer.Ok(record);
            }
        }

        private static Answer EnabledFeatures(Call call)
        {
            var features = call.ReadChildren("featurecustomer/" + call["customer"]).Where(f => Call.Text(f, "enabled") == "true").Select(f => (JsonNode)Call.Text(f, "feature"));
            return Answer.Ok(new JsonObject { ["features"] = new JsonArray(features.ToArray()) });
        }
    }
}
