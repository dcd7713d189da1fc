// Stands in for the cloud REST services (AgentHub, Core, Customers, Registry, Trust, Identity Management,
// connect-url, log shipping) and the download container's address on 127.0.0.1: PUT and POST store, GET returns,
// DELETE removes; the routes the clients call for a look-up, merge, computation or refusal are answered by the
// services' files beside this one.
using System;
using System.Collections.Generic;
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
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// Every service sits under a base path that names the customer (e.g. "/acme", "/trust/root"), so
    /// they share one store. Answers:
    /// <list type="bullet">
    /// <item>The computed routes of <see cref="AgentHubRoutes"/>, <see cref="TrustRoutes"/>,
    /// <see cref="RegistryRoutes"/> and <see cref="CustomerRoutes"/> come first.</item>
    /// <item>GET of the download container ("downloads") without restype=container names no blob, which the blob
    /// service refuses with 400 InvalidUri.</item>
    /// <item>PUT stores the body at the route (query included) and answers it back; no body stores true.</item>
    /// <item>POST adds the body as a new child of the route, under its "id" (given, or a new one written
    /// into it), and answers it with 201; an id already there is 409.</item>
    /// <item>GET answers the document at the route with its query, else without it, else the route's
    /// children as {"items":[...],"count":n}, else 404.</item>
    /// <item>DELETE removes the route, with any query, and everything below it, and answers true, or 404.</item>
    /// </list>
    /// "ping" answers true. Failures carry {"error","detail"}. Settings: Trust:SigningKey (base64 of the
    /// RSA XML private key that signs tokens; without it a new key is made at start), Trust:Clients:ID
    /// (the secret of client ID), AgentHub:SignalBus (the SignalBus stand-in's address, which tells
    /// whether an edge server is connected).
    /// </summary>
    public static class CloudServicesStandIn
    {
        private static readonly ComputedRoute DownloadContainer = new ComputedRoute(HttpMethods.Get, "downloads", call => call.Query("restype").Length == 0
            ? CloudServices.Answer.Fail(StatusCodes.Status400BadRequest, "InvalidUri", "The requested URI does not represent any resource on the server.")
            : null);

        private static readonly ComputedRoute[] Routes =
            AgentHubRoutes.Routes.Concat(TrustRoutes.Routes).Concat(RegistryRoutes.Routes).Concat(CustomerRoutes.Routes).Append(DownloadContainer).ToArray();

        public static WebApplication Build(string[] args, RouteStore store = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(store ?? new RouteStore());
            builder.Services.AddSingleton(new TrustAuthority(builder.Configuration));

            var app = builder.Build();
            var routes = app.Services.GetRequiredService<RouteStore>();
            var trust = app.Services.GetRequiredService<TrustAuthority>();
            app.Run(context => HandleAsync(context, routes, trust, app.Configuration));
            return app;
        }

        /// <summary>
        /// Starts the stand-in on <paramref name="url"/> (port 0 picks a free port) with any further
        /// settings ("--Trust:Clients:id=secret") and returns it running; <see cref="BaseAddress"/> tells where.
        /// </summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0", params string[] settings)
        {
            var app = Build(new[] { "--urls", url }.Concat(settings).ToArray());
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
            var app = Build(args);
            Console.WriteLine("Trust tokens are signed with (TrustPublicKeys): " + app.Services.GetRequiredService<TrustAuthority>().PublicKeys);
            app.Run();
        }

        private static async Task HandleAsync(HttpContext context, RouteStore store, TrustAuthority trust, IConfiguration settings)
        {
            var request = context.Request;
            var route = Uri.UnescapeDataString(request.Path.Value ?? string.Empty).Trim('/');
            var routeWithQuery = route + request.QueryString.Value;
            string body;
            using (var reader = new StreamReader(request.Body))
            {
                body = await reader.ReadToEndAsync();
            }

            foreach (var computed in Routes.Where(r => string.Equals(r.Method, request.Method, StringComparison.OrdinalIgnoreCase)))
            {
                var match = computed.Pattern.Match(route);
                if (match.Success && computed.Handle(new Call(context, store, trust, settings, match, body)) is Answer answer)
                {
                    await Answer(context, answer.Status, answer.Json);
                    return;
                }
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

        internal static bool IsJson(string text)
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

    /// <summary>
    /// A route that a service answers itself: the method, the route after the base path (a regex;
    /// whatever stands before it is the "prefix" group), and the handler, whose null answer leaves the
    /// request to the store.
    /// </summary>
    internal sealed class ComputedRoute
    {
        public ComputedRoute(string method, string pattern, Func<Call, Answer> handle)
        {
            Method = method;
            Pattern = new Regex("^(?:(?<prefix>.+?)/)?" + pattern + "$", RegexOptions.IgnoreCase);
            Handle = handle;
        }

        public string Method { get; }

        public Regex Pattern { get; }

        public Func<Call, Answer> Handle { get; }
    }

    /// <summary>A status and a JSON body ("" for an empty body).</summary>
    internal sealed record Answer(int Status, string Json)
    {
        public static Answer Ok(JsonNode json) => new Answer(StatusCodes.Status200OK, json?.ToJsonString() ?? "null");

        public static Answer Fail(int status, string error, string detail) =>
            new Answer(status, new JsonObject { ["error"] = error, ["detail"] = detail }.ToJsonString());
    }

    /// <summary>One request as a computed route sees it.</summary>
    internal sealed class Call
    {
        private static readonly JsonNodeOptions CaseInsensitive = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public Call(HttpContext context, RouteStore store, TrustAuthority trust, IConfiguration settings, Match match, string body)
        {
            Context = context;
            Store = store;
            Trust = trust;
            Settings = settings;
            Match = match;
            Body = body;
        }

        public HttpContext Context { get; }

        public RouteStore Store { get; }

        public TrustAuthority Trust { get; }

        public IConfiguration Settings { get; }

        public Match Match { get; }

        public string Body { get; }

        /// <summary>The base path before the service's route; its last segment is the customer.</summary>
        public string Prefix => Match.Groups["prefix"].Value;

        public string Customer => Prefix.Substring(Prefix.LastIndexOf('/') + 1);

        public string this[string group] => Match.Groups[group].Value;

        /// <summary>The request as its caller addressed (and signed) it.</summary>
        public string Url => Context.Request.GetEncodedUrl();

        public string Query(string name) => Context.Request.Query[name].ToString();

        /// <summary>The body as JSON with names matched without case, or null.</summary>
        public JsonNode Json => CloudServicesStandIn.IsJson(Body) ? Parse(Body) : null;

        /// <summary>A route under the same base path.</summary>
        public string Under(string route) => Prefix.Length == 0 ? route : Prefix + "/" + route;

        /// <summary>The stored document at the route, names matched without case, or null.</summary>
        public JsonObject Read(string route) => Store.TryGet(route, out var json) ? Parse(json) as JsonObject : null;

        /// <summary>The stored documents one segment below the route.</summary>
        public IEnumerable<JsonObject> ReadChildren(string route) => Store.Children(route).Select(c => Parse(c) as JsonObject).Where(c => c != null);

        public static JsonNode Parse(string json) => JsonNode.Parse(json, CaseInsensitive);

        public static JsonObject NewObject() => new JsonObject(CaseInsensitive);

        public static string Text(JsonNode item, string name) => item is JsonObject o && o.TryGetPropertyValue(name, out var value) && value != null
            ? (value is JsonValue v && v.TryGetValue<string>(out var text) ? text : value.ToJsonString())
            : null;
    }
}
