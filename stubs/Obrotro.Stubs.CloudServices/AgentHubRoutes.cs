// Stands in for the AgentHub service: the customer's edge servers, their message poll, the service's UTC time
// and the customer's log queue.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Obrotro.CloudServices.AgentHub.Api;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// Edge servers are stored at "{customer}/edgeservers/{id}". A create is checked with the service's
    /// own <see cref="EdgeServerCreateModel"/> validation; creating an id again re-registers it. An
    /// update is merged into the stored edge server (its DisableUpgrade is the server's UpgradeDisabled).
    /// An edge server's status is Connected while the SignalBus stand-in (setting AgentHub:SignalBus)
    /// holds a connection signed as that edge server, Disconnected while it holds none, and Unknown
    /// when it cannot be asked.
    /// </summary>
    internal static class AgentHubRoutes
    {
        private static readonly HttpClient SignalBus = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public static readonly ComputedRoute[] Routes =
        {
            new ComputedRoute(HttpMethods.Post, "edgeservers", Create),
            new ComputedRoute(HttpMethods.Get, "edgeservers", List),
            new ComputedRoute(HttpMethods.Get, "edgeservers/(?<id>[^/]+)", Get),
            new ComputedRoute(HttpMethods.Put, "edgeservers/(?<id>[^/]+)", Update),
            new ComputedRoute(HttpMethods.Post, "edgeservers/messages", Poll),
            new ComputedRoute(HttpMethods.Get, "utctime", call => Answer.Ok(JsonValue.Create(DateTime.UtcNow))),
            new ComputedRoute(HttpMethods.Get, "logqueue/connection", LogQueue)
        };

        private static Answer Create(Call call)
        {
            EdgeServerCreateModel model;
            try
            {
                model = Newtonsoft.Json.JsonConvert.DeserializeObject<EdgeServerCreateModel>(call.Body);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                return Answer.Fail(StatusCodes.Status400BadRequest, "InvalidRequest", ex.Message);
            }

            var errors = new List<ValidationResult>();
            if (model == null || !Validator.TryValidateObject(model, new ValidationContext(model), errors, true))
            {
                return Answer.Fail(StatusCodes.Status400BadRequest, "InvalidRequest", model == null ? "No edge server was sent." : string.Join(" ", errors.Select(e => e.ErrorMessage)));
            }

            lock (call.Store)
            {
                var route = call.Under("edgeservers/" + model.Id);
                var server = call.Read(route) ?? Call.NewObject();
                server["id"] = model.Id;
                Merge(server, call.Json as JsonObject);
                call.Store.Put(route, server.ToJsonString());
                return new Answer(StatusCodes.Status201Created, server.ToJsonString());
            }
        }

        private static Answer List(Call call)
        {
            var type = call.Query("connectorType");
            var servers = call.ReadChildren(call.Under("edgeservers"))
                .Where(s => type.Length == 0 || (Enum.TryParse<ConnectorType>(type, true, out var wanted)
                                                 && Enum.TryParse<ConnectorType>(Call.Text(s, "connectorType") ?? "0", true, out var stored) && wanted == stored))
                .Select(s =>
                {
                    s["status"] = Status(call, Call.Text(s, "id"));
                    return (JsonNode)s;
                });
            return Answer.Ok(new JsonArray(servers.ToArray()));
        }

        private static Answer Get(Call call)
        {
            var server = call.Read(call.Under("edgeservers/" + call["id"]));
            if (server == null)
            {
                return null;
            }

            server["status"] = Status(call, call["id"]);
            return Answer.Ok(server);
        }

        private static Answer Update(Call call)
        {
            lock (call.Store)
            {
                var route = call.Under("edgeservers/" + call["id"]);
                var server = call.Read(route);
                if (server == null)
                {
                    return Answer.Fail(StatusCodes.Status404NotFound, "NotFound", $"No edge server '{call["id"]}' is registered.");
                }

                Merge(server, call.Json as JsonObject);
                call.Store.Put(route, server.ToJsonString());
                return Answer.Ok(new JsonObject { ["id"] = Call.Text(server, "id"), ["location"] = Call.Text(server, "location"), ["role"] = Call.Text(server, "role") });
            }
        }

        /// <summary>Sets each value the create or update gives; the id stays.</summary>
        private static void Merge(JsonObject server, JsonObject change)
        {
            foreach (var (name, value) in change?.ToList() ?? new List<KeyValuePair<string, JsonNode>>())
            {
                if (value != null && !name.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    server[name.Equals("disableUpgrade", StringComparison.OrdinalIgnoreCase) ? "upgradeDisabled" : name] = value.DeepClone();
                }
            }
        }

        private static string Status(Call call, string id)
        {
            var signalBus = call.Settings["AgentHub:SignalBus"];
            if (string.IsNullOrEmpty(signalBus))
            {
                return "Unknown";
            }

            try
            {
                var connections = SignalBus.GetStringAsync($"{signalBus.TrimEnd('/')}/{Uri.EscapeDataString(call.Customer)}/connections/{Uri.EscapeDataString(id ?? string.Empty)}").GetAwaiter().GetResult();
                return int.Parse(connections, CultureInfo.InvariantCulture) > 0 ? "Connected" : "Disconnected";
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is FormatException)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// The customer's log queue on the Service Bus namespace named after this host; its access key is
        /// derived from the service's signing key, so it stays the same for the customer.
        /// </summary>
        private static Answer LogQueue(Call call)
        {
            return Answer.Ok(new JsonObject
            {
                ["queueName"] = "logs-" + call.Customer,
                ["connectionString"] = $"Endpoint=sb://{call.Context.Request.Host.Host}/;SharedAccessKeyName={call.Customer};SharedAccessKey={call.Trust.Derive("logqueue/" + call.Customer)}"
            });
        }

        /// <summary>
        /// A message poll. The connector's messages are the documents under
        /// "edgeservers/{edgeServerId}/messages" (each with its "messageId", "type" and "information"); a
        /// poll that reports on one ("messageId" and "status") is stored as that message's "report", and a
        /// report with a final status (0 failed, 1 succeeded) takes the message out of the queue. The
        /// answer is the first message still queued; with none queued the poll is stored like any POST.
        /// </summary>
        private static Answer Poll(Call call)
        {
            var poll = call.Json as JsonObject;
            var edgeServerId = Call.Text(poll, "edgeServerId");
            if (string.IsNullOrEmpty(edgeServerId))
            {
                return null;
            }

            var queue = call.Under($"edgeservers/{edgeServerId}/messages");
            lock (call.Store)
            {
                var messages = call.ReadChildren(queue).ToList();
                var reported = Call.Text(poll, "messageId");
                var reportedMessage = messages.FirstOrDefault(m => !string.IsNullOrEmpty(reported) && string.Equals(Call.Text(m, "messageId"), reported, StringComparison.OrdinalIgnoreCase));
                if (reportedMessage != null)
                {
                    call.Store.Put($"{queue}/{Call.Text(reportedMessage, "id")}/report", poll.ToJsonString());
                }

                var next = messages.FirstOrDefault(m => Call.Text(call.Read($"{queue}/{Call.Text(m, "id")}/report"), "status") is not ("0" or "1"));
                return next == null ? null : Answer.Ok(next);
            }
        }
    }
}
