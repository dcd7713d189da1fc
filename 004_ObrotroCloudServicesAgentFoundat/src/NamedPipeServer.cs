/*
 * Runs the server end of a two-pipe link: it waits for a client on "{ServerName}_ListenPipe",
 * takes the MessageId of the client's first message as the connection id, then connects back to
 * "{connectionId}_ListenPipe", so each connection has an incoming pipe for the client's requests
 * and an outgoing pipe for the server's own requests. Accepted connections are kept in a
 * concurrent dictionary, and each one gets a listening task that watches both pipes. When either
 * pipe's loop ends, the connection is removed and disposed, and the accept loop is started again
 * to refill up to MaxConnections. StopAsync cancels the shared token source, waits for the
 * listeners and swaps in a fresh source, so StartAsync can be called again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Models;
using Polly;
namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;

/// <summary>
/// Named Pipe Server.
/// </summary>
public class NamedPipeServer : NamedPipeBase, IDisposable
{
    /// <summary>
    /// Set by Dispose(bool) so that later calls return at once.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Its token drives the accept loop and every connection's listeners. StopAsync replaces it
    /// after cancelling, and Dispose sets it to null.
    /// </summary>
    private CancellationTokenSource _cts;

    /// <summary>
    /// Keyed by connection id. It is read by the accept loop's count check and by
    /// BroadcastMessageAsync, and entries are removed either by a listener's continuation or by
    /// StopAsync or Dispose, whichever removes the entry first.
    /// </summary>
    private readonly ConcurrentDictionary<string, NamedPipeConnection> _connections;

    /// <summary>
    /// Gets the maximum number of connections.
    /// </summary>
    protected readonly int MaxConnections;

    /// <summary>
    /// StartAsync uses this list to judge whether the server is running, and StopAsync awaits every
    /// task in it.
    /// </summary>
    private List<Task> _listeningTasks;

    /// <summary>
    /// Allows one accept loop at a time. StartAsync and every disconnect both start a loop, and a
    /// second loop waits here until the first exits, then re-checks the connection count.
    /// </summary>
    private readonly SemaphoreSlim _semaphore;

    /// <summary>
    /// Gets the server name.
    /// </summary>
    protected readonly string ServerName;

    /// <summary>
    /// Initializes a new instance of the <see cref="NamedPipeServer" /> class.
    /// </summary>
    /// <param name="serverName">The name of the server.</param>
    /// <param name="messageHandlers">The message handlers.</param>
    /// <param name="maxConnections">The maximum number of connections.</param>
    /// <param name="logger">The logger.</param>
    public NamedPipeServer(string serverName, IEnumerable<IMessageHandler> messageHandlers, int maxConnections = 1, ILogger logger = null)
        : base(messageHandlers, logger)
    {
        // MaxConnections defaults to 1, so by default only one client is served at a time.
        _cts = new CancellationTokenSource();
        _connections = new ConcurrentDictionary<string, NamedPipeConnection>();
        MaxConnections = maxConnections;
        _listeningTasks = new List<Task>();
        _semaphore = new SemaphoreSlim(1, 1);
        ServerName = serverName;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        // Suppressed because the managed cleanup has already run through Dispose(true).
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Starts the server asynchronously.
    /// </summary>
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    /// <exception cref="InvalidOperationException">The server is already running.</exception>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        if (_listeningTasks.Any())
        {
            throw new InvalidOperationException($"[NamedPipeServer: {ServerName}] The server is already running.");
        }

        Logger?.Information($"[NamedPipeServer: {ServerName}] Starting named pipe server with name: {ServerName}");

        // Not awaited: the loop runs until its first pending wait and then keeps accepting in the
        // background on the server's own token rather than the caller's.
        AcceptClientsAsync(_cts.Token);

        // Cancelling the caller's token stops the server synchronously on the thread that cancels
        // it.
        cancellationToken.Register(() =>
        {
            StopAsync().GetAwaiter().GetResult();
        });

        Logger?.Information($"[NamedPipeServer: {ServerName}] Server started.");

        // The method completes once accepting has begun, not when a client has connected.
        await Task.CompletedTask.ConfigureAwait(false);
    }

    private async Task AcceptClientsAsync(CancellationToken cancellationToken)
    {
        await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

        try
        {
            // The count is re-checked each pass, so with MaxConnections of 2 the loop accepts two
            // clients and exits. A disconnect later restarts it to fill the freed slot.
            while (!cancellationToken.IsCancellationRequested && _connections.Count < MaxConnections)
            {
                NamedPipeServerStream listenPipe = null;
                NamedPipeClientStream requestStream = null;
                string connectionId = null;

                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    listenPipe = BuildListenPipe();

                    await listenPipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);

                    if (!listenPipe.IsConnected)
                    {
                        throw new InvalidOperationException("Pipe is not connected.");
                    }

                    var listenStream = new Models.NamedPipe(listenPipe);

                    // The client's first message serves as a handshake; its MessageId becomes the
                    // connection id and also names the pipe that the server connects back to.
                    var connectRequest = await ReadFromPipeAsync(listenStream, cancellationToken).ConfigureAwait(false);

                    connectionId = connectRequest.MessageId;

                    Logger?.Information($"[NamedPipeServer: {ServerName}] Established connection on {ServerName}_ListenPipe from Client: {connectionId} to this server.");

                    cancellationToken.ThrowIfCancellationRequested();

                    // Identification lets the client learn the server's identity but not
                    // impersonate it.
                    requestStream = new NamedPipeClientStream(".", $"{connectionId}_ListenPipe", PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.Identification);

                    // Pessimistic timeout: after 3 seconds Polly stops waiting even if
                    // ConnectAsync never returns, and throws TimeoutRejectedException, which is
                    // handled below.
                    await Policy.TimeoutAsync(3, Polly.Timeout.TimeoutStrategy.Pessimistic)
                        .ExecuteAsync(
                            _ => requestStream.ConnectAsync(cancellationToken),
                            cancellationToken)
                        .ConfigureAwait(false);

                    // Set once connected, so this pipe uses the same transmission mode that
                    // BuildListenPipe gives the server-side pipe.
                    requestStream.ReadMode = Models.NamedPipe.TransmissionMode;

                    Logger?.Information($"[NamedPipeServer: {ServerName}] Established connection via {connectionId}_ListenPipe from this server to Client: {connectionId}.");

                    var namedPipeConnection = new NamedPipeConnection { ConnectionId = connectionId, ListenPipe = listenStream, RequestPipe = new Models.NamedPipe(requestStream) };

                    // TryAdd fails when a connection with the same id is already held; the throw
                    // leads to the InvalidOperationException handler, which disposes both new
                    // pipes.
                    if (!_connections.TryAdd(namedPipeConnection.ConnectionId, namedPipeConnection))
                    {
                        throw new InvalidOperationException();
                    }

                    // The listener is given the accept loop's token, so StopAsync's cancel reaches
                    // it as well.
                    _listeningTasks.Add(StartListeningAsync(namedPipeConnection, cancellationToken));

                    listenStream = null;
                }
                catch (InvalidOperationException)
                {
                    // Any InvalidOperationException from this attempt arrives here, including the
                    // not-connected check above. Each handler disposes both pipes and lets the
                    // loop try again, so one failed client does not end accepting.
                    Logger?.Error($"[NamedPipeServer: {ServerName}] Client connection already exists.");

                    listenPipe?.Dispose();
                    requestStream?.Dispose();
                }
                catch (OperationCanceledException)
                {
                    // On cancellation the loop condition is false next pass, so the loop exits and
                    // releases the semaphore.
                    listenPipe?.Dispose();
                    requestStream?.Dispose();
                }
                catch (UnauthorizedAccessException)
                {
                    Logger?.Error($"[NamedPipeServer: {ServerName}] Unauthorized to connect to Client: {connectionId} on {connectionId}_ListenPipe.");

                    listenPipe?.Dispose();
                    requestStream?.Dispose();
                }
                catch (Polly.Timeout.TimeoutRejectedException)
                {
                    Logger?.Error($"[NamedPipeServer: {ServerName}] Timeout connecting on {connectionId}_ListenPipe from this server to Client: {connectionId}.");

                    listenPipe?.Dispose();
                    requestStream?.Dispose();
                }
                catch (Exception ex)
                {
                    Logger?.Error($"[NamedPipeServer: {ServerName}] Error accepting client: {ex}");

                    listenPipe?.Dispose();
                    requestStream?.Dispose();
                }
            }
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Builds the local side of the pipe connection.
    /// </summary>
    /// <returns>NamedPipeServerStream.</returns>
    protected virtual NamedPipeServerStream BuildListenPipe()
    {
        // The instance limit equals MaxConnections, so up to that many server instances of this
        // pipe name may exist at once.
        return new NamedPipeServerStream($"{ServerName}_ListenPipe", PipeDirection.InOut, MaxConnections, Models.NamedPipe.TransmissionMode, PipeOptions.Asynchronous);
    }

    private async Task StartListeningAsync(NamedPipeConnection connection, CancellationToken cancellationToken)
    {
        // Whichever of ProcessRequestsAsync on the incoming pipe or ReceiveResponsesAsync on the
        // outgoing pipe finishes first ends the connection. The continuation gets
        // CancellationToken.None so it still runs after the server token is cancelled.
        await Task.WhenAny(new[] { ProcessRequestsAsync(connection.ListenPipe, cancellationToken), ReceiveResponsesAsync(connection.RequestPipe, cancellationToken) })
            .ContinueWith(_ =>
            {
                // This code will execute after either the ProcessRequestsAsync or ReceiveResponsesAsync method completes.

                // If the connection is already removed, do not logging
                if (!_connections.TryRemove(connection.ConnectionId, out var removedConnection))
                {
                    // A failed removal means StopAsync or Dispose already took and disposed this
                    // connection, so nothing is logged or restarted.
                    return;
                }

                Logger?.Warning($"[NamedPipeServer: {ServerName}] Client: {connection.ConnectionId} disconnected.");

                removedConnection.Dispose();

                // Restarts accepting to refill the slot. Once the token is cancelled, the
                // semaphore wait throws at once and no client is accepted.
                AcceptClientsAsync(cancellationToken);
            },
            CancellationToken.None)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Stops the server.
    /// </summary>
    /// <returns>Task.</returns>
    public async Task StopAsync()
    {
        Logger?.Information($"[NamedPipeServer: {ServerName}] Stopping the server...");

        _cts.Cancel();

        try
        {
            // Waits for every connection's listeners to finish after the cancel. A fault from any
            // of them is rethrown, but the cleanup in finally still runs.
            await Task.WhenAll(_listeningTasks).ConfigureAwait(false);
        }
        finally
        {
            _listeningTasks = new List<Task>();

            _cts.Dispose();
            // A fresh, uncancelled source lets a later StartAsync accept clients again.
            _cts = new CancellationTokenSource();

            // The keys are copied first because listener continuations may remove entries during
            // this loop.
            var connections = new List<string>(_connections.Keys);

            foreach (var connection in connections)
            {
                if (_connections.TryRemove(connection, out var namedPipeConnection))
                {
                    namedPipeConnection.Dispose();
                }
            }

            Logger?.Information($"[NamedPipeServer: {ServerName}] The server has been stopped.");
        }
    }

    /// <summary>
    /// Use for the user case when : server to broadcast and waits for a response from all connected clients.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <returns>IEnumerable of response Message.</returns>
    /// <exception cref="InvalidOperationException">MessageId is required.</exception>
    public async Task<IEnumerable<Message>> BroadcastMessageAsync(Message message)
    {
        var messageId = message.MessageId;
        // Runs lazily, one request per connection, and is enumerated by Task.WhenAll below.
        var tasks = _connections.Values.Select(async client =>
        {
            // This check sits outside the try, so an empty MessageId faults the returned task.
            // With no connections, nothing is checked and an empty result comes back.
            if (string.IsNullOrEmpty(messageId))
            {
                throw new InvalidOperationException("MessageId is required.");
            }

            var request = message.Clone();
            // Each client gets a distinct id: with MessageId "abc" and connection "c1", the
            // request carries "abc_c1".
            request.MessageId = $"{messageId}_{client.ConnectionId}";

            try
            {
                // Each client has its own 10-second limit, so a slow client does not delay the
                // others beyond that.
                var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));

                return await SendRequestAsync(client.RequestPipe, request, cts.Token).ConfigureAwait(false);
            }
            catch
            {
                // Exception occurred, `x.Client` has been disconnected
                return null;
            }
        });

        // The array holds one entry per connection, with null for each client whose send failed or
        // timed out.
        return await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            if (_listeningTasks.Any())
            {
                // Stops synchronously only when listening tasks exist, then clears any connections
                // still held.
                StopAsync().GetAwaiter().GetResult();
            }

            var connections = new List<string>(_connections.Keys);

            foreach (var connection in connections)
            {
                if (_connections.TryRemove(connection, out var namedPipeConnection))
                {
                    namedPipeConnection.Dispose();
                }
            }

            // Null once disposed, so the source is cancelled and disposed only once.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
        }

        _disposed = true;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="NamedPipeServer" /> class.
    /// </summary>
    ~NamedPipeServer()
    {
        // The finalizer path passes false, so only the flag is set and no managed object is
        // touched.
        Dispose(false);
    }
}
