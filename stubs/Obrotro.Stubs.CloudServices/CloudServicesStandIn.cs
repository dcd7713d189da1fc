// Stands in for the cloud REST services (AgentHub, Core, Customers, Registry, Trust, Identity Management,
// connect-url, log shipping) on 127.0.0.1: PUT and POST store, GET returns, DELETE removes.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// Every service sits under its own base path (e.g. "/trust/root", "/customers"), so they share
    /// one store. Answers:
    /// <list type="bullet">
    /// <item>PUT stores the body at the route (query included) and answers it back; no body stores true.</item>
    /// <item>POST adds the body as a new child of the route, under its "id" (given, or a new one written
    /// into it), and answers it with 201; an id already there is 409.</item>
    /// <item>GET answers the document at the route with its query, else without it, else the route's
    /// children as {"items":[...],"count":n}, else 404.</item>
    /// <item>DELETE removes the route, with any query, and everything below it, and answers true, or 404.</item>
    /// </list>
    /// Computed only where the caller needs an answer that nobody stores: "ping" answers true, the
    /// Trust token exchanges ("tokens", "tokens/clients", "tokens/dsauth", "tokens/refresh") issue a
    /// new token, a Trust key registration (POST "publicKeys") joins the service's key lists, and an
    /// AgentHub message poll (POST "edgeservers/messages") records the status the connector reports
    /// and answers its next queued message (with none queued it is stored like any POST). Failures
    /// carry {"error","detail"}.
    /// </summary>
    public static class CloudServicesStandIn
    {
        private static readonly Regex TokenRoute = new Regex(@"(^|/)tokens(/clients|/dsauth|/refresh)?$", RegexOptions.IgnoreCase);
        private static readonly Regex KeyRegistrationRoute = new Regex(@"(^|/)publicKeys$", RegexOptions.IgnoreCase);
        private static readonly Regex MessagePollRoute = new Regex(@"(^|/)edgeservers/messages$", RegexOptions.IgnoreCase);

        public static WebApplication Build(string[] args, RouteStore store = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(store ?? new RouteStore());

            var app = builder.Build();
            var routes = app.Services.GetRequiredService<RouteStore>();
            app.Run(context => HandleAsync(context, routes));
            return app;
        }

        /// <summary>
        /// Starts the stand-in on <paramref name="url"/> (port 0 picks a free port) and returns it
        /// running; <see cref="BaseAddress"/> tells where.
        /// </summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0")
        {
            var app = Build(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static Uri BaseAddress(WebApplication app)
        {
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Uri(address.TrimEnd('/') + "/");
        }

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        private static async Task HandleAsync(HttpContext context, RouteStore store)
        {
            var request = context.Request;
            var route = Uri.UnescapeDataString(request.Path.Value ?? string.Empty).Trim('/');
            var routeWithQuery = route + request.QueryString.Value;
            string body;
            using (var reader = new StreamReader(request.Body))
            {
                body = await reader.ReadToEndAsync();
            }

            if (HttpMethods.IsGet(request.Method))
            {
                if (route.Equals("ping", StringComparison.OrdinalIgnoreCase) || route.EndsWith("/ping", StringComparison.OrdinalIgnoreCase))
                {
                    await Answer(context, StatusCodes.Status200OK, "true");
                }
                else if (store.TryGet(routeWithQuery, out var json) || store.TryGet(route, out json))
                {
                    await Answer(context, StatusCodes.Status200OK, json);
                }
                else if (store.Children(route) is { Count: > 0 } children)
                {
                    await Answer(context, StatusCodes.Status200OK, $"{{\"items\":[{string.Join(",", children)}],\"count\":{children.Count}}}");
                }
                else
                {
                    await Fail(context, StatusCodes.Status404NotFound, "NotFound", $"Nothing is stored at '{route}'.");
                }
            }
            else if (HttpMethods.IsPut(request.Method))
            {
                var json = string.IsNullOrWhiteSpace(body) ? "true" : body;
                if (!IsJson(json))
                {
                    await Fail(context, StatusCodes.Status400BadRequest, "InvalidRequest", "The body is not JSON.");
                    return;
                }

                store.Put(routeWithQuery, json);
                await Answer(context, StatusCodes.Status200OK, json);
            }
            else if (HttpMethods.IsPost(request.Method))
            {
                if (TokenRoute.IsMatch(route))
                {
                    await Answer(context, StatusCodes.Status200OK, IssueToken(body));
                    return;
                }

                if (KeyRegistrationRoute.IsMatch(route) && IsJson(body) && JsonNode.Parse(body) is JsonObject registration
                    && !string.IsNullOrEmpty(Property(registration, "service")) && !string.IsNullOrEmpty(Property(registration, "publicKey")))
                {
                    RegisterKey(store, route, registration);
                    await Answer(context, StatusCodes.Status201Created, body);
                    return;
                }

                if (MessagePollRoute.IsMatch(route) && IsJson(body) && JsonNode.Parse(body) is JsonObject poll
                    && !string.IsNullOrEmpty(Property(poll, "edgeServerId")) && NextMessage(store, route, poll) is string next)
                {
                    await Answer(context, StatusCodes.Status200OK, next);
                    return;
                }

                JsonNode node;
                try
                {
                    node = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body);
                }
                catch (JsonException)
                {
                    await Fail(context, StatusCodes.Status400BadRequest, "InvalidRequest", "The body is not JSON.");
                    return;
                }

                var id = Guid.NewGuid().ToString("N");
                if (node is JsonObject item)
                {
                    var given = item.FirstOrDefault(p => p.Key.Equals("id", StringComparison.OrdinalIgnoreCase));
                    if (given.Value is JsonValue value && value.TryGetValue<string>(out var text) && !string.IsNullOrEmpty(text))
                    {
                        id = text;
                    }
                    else
                    {
                        if (given.Key != null)
                        {
                            item.Remove(given.Key);
                        }

                        item["id"] = id;
                    }
                }

                var json = node?.ToJsonString() ?? "null";
                if (!store.TryAdd($"{route}/{id}", json))
                {
                    await Fail(context, StatusCodes.Status409Conflict, "Conflict", $"'{route}/{id}' already exists.");
                    return;
                }

                context.Response.Headers.Location = $"/{route}/{Uri.EscapeDataString(id)}";
                await Answer(context, StatusCodes.Status201Created, json);
            }
            else if (HttpMethods.IsDelete(request.Method))
            {
                var removed = store.RemoveTree(route);

                if (removed)
                {
                    await Answer(context, StatusCodes.Status200OK, "true");
                }
                else
                {
                    await Fail(context, StatusCodes.Status404NotFound, "NotFound", $"Nothing is stored at '{route}'.");
                }
            }
            else
            {
                await Fail(context, StatusCodes.Status405MethodNotAllowed, "MethodNotAllowed", request.Method);
            }
        }

        /// <summary>
        /// A Trust key registration: the key joins the key lists read at "publicKeys/{service}" (every
        /// instance) and "publicKeys/{service}/{instance}".
        /// </summary>
        private static void RegisterKey(RouteStore store, string route, JsonObject registration)
        {
            var service = Property(registration, "service");
            var instance = Property(registration, "instance");
            var lists = string.IsNullOrEmpty(instance)
                ? new[] { $"{route}/{service}" }
                : new[] { $"{route}/{service}", $"{route}/{service}/{instance}" };

            lock (store)
            {
                foreach (var list in lists)
                {
                    var keys = store.TryGet(list, out var json) && JsonNode.Parse(json) is JsonObject existing
                        ? existing
                        : new JsonObject { ["isMultiTenantService"] = false, ["serviceProfile"] = Property(registration, "serviceProfile"), ["items"] = new JsonArray() };
                    var items = keys["items"] as JsonArray ?? new JsonArray();
                    var key = Property(registration, "publicKey");
                    if (!items.Any(i => i?.ToString() == key))
                    {
                        items.Add(key);
                    }

                    keys["items"] = items;
                    store.Put(list, keys.ToJsonString());
                }
            }
        }

        /// <summary>
        /// An AgentHub message poll. The connector's messages are the documents under
        /// "edgeservers/{edgeServerId}/messages" (each with its "messageId", "type" and "information"); a
        /// poll that reports on one ("messageId" and "status") is stored as that message's "report", and a
        /// report with a final status (0 failed, 1 succeeded) takes the message out of the queue. The
        /// answer is the first message still queued, or null when none is.
        /// </summary>
        private static string NextMessage(RouteStore store, string route, JsonObject poll)
        {
            var queue = route.Substring(0, route.Length - "messages".Length) + Property(poll, "edgeServerId") + "/messages";
            lock (store)
            {
                var messages = store.Children(queue).Select(m => JsonNode.Parse(m) as JsonObject).Where(m => m != null).ToList();
                var reported = Property(poll, "messageId");
                var reportedMessage = messages.FirstOrDefault(m => !string.IsNullOrEmpty(reported) && string.Equals(Property(m, "messageId"), reported, StringComparison.OrdinalIgnoreCase));
                if (reportedMessage != null)
                {
                    store.Put($"{queue}/{Property(reportedMessage, "id")}/report", poll.ToJsonString());
                }

                var next = messages.FirstOrDefault(m => !(store.TryGet($"{queue}/{Property(m, "id")}/report", out var report)
                                                          && JsonNode.Parse(report) is JsonObject r && (Property(r, "status") == "0" || Property(r, "status") == "1")));
                return next?.ToJsonString();
            }
        }

        private static string Property(JsonObject item, string name)
        {
            return item.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
        }

        /// <summary>
        /// A token exchange: any client id or code gets a new bearer token valid for an hour.
        /// </summary>
        private static string IssueToken(string body)
        {
            string principal = null;
            if (!string.IsNullOrWhiteSpace(body) && IsJson(body) && JsonNode.Parse(body) is JsonObject o)
            {
                principal = Property(o, "clientId");
            }

            return new JsonObject
            {
                ["principal"] = principal,
                ["subject"] = principal,
                ["token"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
                ["expiresIn"] = 3600
            }.ToJsonString();
        }

        private static bool IsJson(string text)
        {
            try
            {
                using (JsonDocument.Parse(text))
                {
                    return true;
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static Task Answer(HttpContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(json);
        }

        private static Task Fail(HttpContext context, int status, string error, string detail)
        {
            return Answer(context, status, new JsonObject { ["error"] = error, ["detail"] = detail }.ToJsonString());
        }
    }
}
