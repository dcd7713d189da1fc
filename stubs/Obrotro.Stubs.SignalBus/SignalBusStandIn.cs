// Stands in for the SignalBus cloud service: connect-url lookup, topic sync and the WebSocket relay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Obrotro.Stubs.SignalBus
{
    /// <summary>
    /// Routes: GET /{customer}/connecturl (CWSAuth) answers the messaging address; POST
    /// /topics/sync stores a subscriber's topics; GET /signalbus is the WebSocket relay; GET
    /// /{customer}/connections/{instance} answers how many relay connections are signed as that
    /// instance (the cloud stand-in asks it for an edge server's status). Settings
    /// (section SignalBus): MessagingConnectUrl (default: this host's /signalbus),
    /// AllowAnonymous (WebSockets without CWSAuth), ServiceKeys:NAME (public keys to check
    /// signatures with; a service without one is refused).
    /// </summary>
    public sealed class SignalBusStandIn : IAsyncDisposable
    {
        private SignalBusStandIn(WebApplication app, MessageRelay relay)
        {
            App = app;
            Relay = relay;
        }

        public WebApplication App { get; }

        public MessageRelay Relay { get; }

        /// <summary>
        /// The address the stand-in listens on, known once it has started.
        /// </summary>
        public string BaseAddress => App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public static SignalBusStandIn Build(string[] args, string defaultUrl)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(defaultUrl);
            }

            var section = builder.Configuration.GetSection("SignalBus");
            var verifier = new CwsAuthVerifier(section.GetSection("ServiceKeys").GetChildren().ToDictionary(c => c.Key, c => c.Value, StringComparer.OrdinalIgnoreCase));
            var relay = new MessageRelay();
            var allowAnonymous = section.GetValue<bool>("AllowAnonymous");

            var app = builder.Build();
            app.UseWebSockets();

            app.MapGet("/{customer}/connecturl", (HttpContext context, string customer) =>
            {
                if (!verifier.IsAuthorized(context.Request, context.Request.Scheme))
                {
                    return Results.Unauthorized();
                }

                var address = section["MessagingConnectUrl"] ?? $"{context.Request.Scheme}://{context.Request.Host}/signalbus";
                return Results.Json(new { MessagingConnectUrl = address });
            });

            app.MapGet("/{customer}/connections/{instance}", (string customer, string instance) => Results.Json(relay.CountConnections(customer, instance)));

            app.MapPost("/topics/sync", (TopicSyncRequest request) =>
            {
                var errors = relay.SyncTopics(request.SubscriberId, request.Topics ?? Array.Empty<string>());
                return Results.Json(new { Errors = errors });
            });

            app.Map("/signalbus", async (HttpContext context) =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }

                var hasAuth = context.Request.Headers.ContainsKey("Authorization");
                if ((!hasAuth && !allowAnonymous) || (hasAuth && !verifier.IsAuthorized(context.Request, "ws")))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                await relay.RunAsync(context).ConfigureAwait(false);
            });

            return new SignalBusStandIn(app, relay);
        }

        /// <summary>
        /// Starts on a free port of 127.0.0.1 with the given settings (keys without the SignalBus
        /// prefix).
        /// </summary>
        public static async Task<SignalBusStandIn> StartAsync(IDictionary<string, string> settings = null)
        {
            var args = (settings ?? new Dictionary<string, string>()).Select(s => $"--SignalBus:{s.Key}={s.Value}").ToArray();
            var standIn = Build(args, "http://127.0.0.1:0");
            await standIn.App.StartAsync().ConfigureAwait(false);
            return standIn;
        }

        public async ValueTask DisposeAsync()
        {
            Relay.DropAll();
            await App.StopAsync().ConfigureAwait(false);
            await App.DisposeAsync().ConfigureAwait(false);
        }

        public sealed class TopicSyncRequest
        {
            public string SubscriberId { get; set; }

            public string[] Topics { get; set; }
        }
    }
}
