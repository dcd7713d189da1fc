// Stands in for the SignalBus cloud service: relays protocol messages between WebSocket connections.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using ProtoBuf;

namespace Obrotro.Stubs.SignalBus
{
    /// <summary>
    /// Every connection gets an id, stamped as SenderId on what it sends. A message whose
    /// namespace is a connection id goes to that connection (a reply); any other goes to the
    /// customer's other connections that listen to the namespace, by their namespace header or
    /// their synced topics. Connections in streaming mode get the namespace as "stream:NAME".
    /// </summary>
    public sealed class MessageRelay
    {
        private const string StreamPrefix = "stream:";

        private readonly ConcurrentDictionary<string, Peer> _peers = new ConcurrentDictionary<string, Peer>();
        private readonly ConcurrentDictionary<string, string[]> _subscriberTopics = new ConcurrentDictionary<string, string[]>();

        /// <summary>
        /// Connections open now for the namespace.
        /// </summary>
        public int CountConnections(string @namespace)
        {
            return _peers.Values.Count(p => string.Equals(p.Namespace, @namespace, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Connections open now of the customer signed with a service key of the instance (an edge server).
        /// </summary>
        public int CountConnections(string customer, string instance)
        {
            return _peers.Values.Count(p => string.Equals(p.Customer, customer, StringComparison.OrdinalIgnoreCase)
                                            && string.Equals(p.Instance, instance, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Drops the namespace's connections: with a close handshake, or by aborting the socket.
        /// </summary>
        public async Task DropAsync(string @namespace, bool graceful)
        {
            foreach (var peer in _peers.Values.Where(p => string.Equals(p.Namespace, @namespace, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                _peers.TryRemove(peer.Id, out _);
                if (graceful)
                {
                    await peer.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Dropped", CancellationToken.None).ConfigureAwait(false);
                }
                else
                {
                    peer.Socket.Abort();
                }
            }
        }

        public void DropAll()
        {
            foreach (var peer in _peers.Values)
            {
                try
                {
                    peer.Socket.Abort();
                }
                catch (ObjectDisposedException)
                {
                    // Its request has just ended.
                }
            }

            _peers.Clear();
        }

        public IDictionary<string, List<string>> SyncTopics(string subscriberId, string[] topics)
        {
            var errors = new Dictionary<string, List<string>>();
            if (string.IsNullOrEmpty(subscriberId))
            {
                errors[string.Empty] = new List<string> { "A subscriber id is required." };
                return errors;
            }

            foreach (var topic in topics.Where(string.IsNullOrWhiteSpace))
            {
                errors[topic ?? string.Empty] = new List<string> { "A topic must not be empty." };
            }

            if (errors.Count == 0)
            {
                _subscriberTopics[subscriberId] = topics;
            }

            return errors;
        }

        public async Task RunAsync(HttpContext context)
        {
            var headers = context.Request.Headers;
            var socket = await context.WebSockets.AcceptWebSocketAsync().ConfigureAwait(false);
            var peer = new Peer(
                Guid.NewGuid().ToString(),
                socket,
                headers[SignalBusHeaders.Customer].ToString(),
                headers[SignalBusHeaders.MessagingNamespace].ToString(),
                headers[SignalBusHeaders.SubscriberId].ToString(),
                string.Equals(headers[SignalBusHeaders.StreamingMode].ToString(), "true", StringComparison.OrdinalIgnoreCase),
                InstanceOf(headers.Authorization.ToString()));
            _peers[peer.Id] = peer;

            try
            {
                var buffer = new byte[16384];
                while (socket.State == WebSocketState.Open)
                {
                    using (var data = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), context.RequestAborted).ConfigureAwait(false);
                            data.Write(buffer, 0, result.Count);
                        }
                        while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);

                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            if (socket.State == WebSocketState.CloseReceived)
                            {
                                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
                            }

                            break;
                        }

                        data.Position = 0;
                        var message = Serializer.Deserialize<ProtocolMessage>(data);
                        message.SenderId = peer.Id;
                        await RouteAsync(peer, message).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException)
            {
                // The client went away; its entry is removed below.
            }
            finally
            {
                _peers.TryRemove(new KeyValuePair<string, Peer>(peer.Id, peer));
            }
        }

        /// <summary>
        /// The instance named by the service key of a "CWSAuth service=\"KEY\"" header (the last field of
        /// "CC-RSA-...;time;nonce;signature;service;instance" or "signature;service;instance"), or "".
        /// </summary>
        private static string InstanceOf(string authorization)
        {
            var start = authorization.IndexOf("service=", StringComparison.OrdinalIgnoreCase);
            try
            {
                var fields = start < 0 ? Array.Empty<string>()
                    : Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(start + 8).Split(',')[0].Trim().Trim('"'))).Split(';');
                return fields.Length == 6 || (fields.Length == 3 && !fields[0].StartsWith("CC-RSA-", StringComparison.OrdinalIgnoreCase)) ? fields[^1] : string.Empty;
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        private async Task RouteAsync(Peer sender, ProtocolMessage message)
        {
            var @namespace = message.Namespace ?? string.Empty;
            if (_peers.TryGetValue(@namespace, out var addressee))
            {
                await addressee.SendAsync(message).ConfigureAwait(false);
                return;
            }

            var listeners = _peers.Values.Where(p => p != sender
                && string.Equals(p.Customer, sender.Customer, StringComparison.OrdinalIgnoreCase)
                && (string.Equals(p.Namespace, @namespace, StringComparison.OrdinalIgnoreCase)
                    || (p.SubscriberId.Length > 0
                        && _subscriberTopics.TryGetValue(p.SubscriberId, out var topics)
                        && topics.Contains(@namespace, StringComparer.OrdinalIgnoreCase))));

            foreach (var listener in listeners.ToList())
            {
                var delivered = message;
                if (listener.Streaming)
                {
                    delivered = new ProtocolMessage
                    {
                        TransactionId = message.TransactionId,
                        SenderId = message.SenderId,
                        MessageId = message.MessageId,
                        Headers = message.Headers,
                        Payload = message.Payload,
                        Namespace = StreamPrefix + @namespace
                    };
                }

                await listener.SendAsync(delivered).ConfigureAwait(false);
            }
        }

        private sealed class Peer
        {
            private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

            public Peer(string id, WebSocket socket, string customer, string @namespace, string subscriberId, bool streaming, string instance)
            {
                Id = id;
                Socket = socket;
                Customer = customer;
                Namespace = @namespace;
                SubscriberId = subscriberId;
                Streaming = streaming;
                Instance = instance;
            }

            public string Id { get; }
            public WebSocket Socket { get; }
            public string Customer { get; }
            public string Namespace { get; }
            public string SubscriberId { get; }
            public bool Streaming { get; }
            public string Instance { get; }

            public async Task SendAsync(ProtocolMessage message)
            {
                using (var data = new MemoryStream())
                {
                    Serializer.Serialize(data, message);
                    await _sendLock.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        if (Socket.State == WebSocketState.Open)
                        {
                            await Socket.SendAsync(new ArraySegment<byte>(data.GetBuffer(), 0, (int)data.Length), WebSocketMessageType.Binary, true, CancellationToken.None).ConfigureAwait(false);
                        }
                    }
                    catch (WebSocketException)
                    {
                        // The connection dropped while sending; the message is lost as it would be.
                    }
                    finally
                    {
                        _sendLock.Release();
                    }
                }
            }
        }
    }
}
