/*
 * Sends and receives protobuf Message objects over named pipes, one Message per pipe message, and
 * matches replies to requests by MessageId. The sending side calls SendRequestAsync, which stores
 * a TaskCompletionSource in _responseTasks. ReceiveResponsesAsync reads the same pipe and
 * completes that source when a reply with the same id arrives. The serving side runs
 * ProcessRequestsAsync, which passes each incoming message to the one handler registered for its
 * MessageType and writes a reply. Every write goes through WriteToPipeAsync, which holds the
 * pipe's WriteSemaphore so concurrent writers never interleave bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Models;
using Google.Protobuf;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe
{
    public class NamedPipeBase
    {
        // Connection to communicate with clients
        protected const string ListenPipe = "ListenPipe";

        /// <summary>
        /// Pending outgoing requests keyed by MessageId. An entry lives from SendRequestAsync until
        /// ReceiveResponsesAsync completes it with a reply or the request's token fires and the
        /// callback removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<Message>> _responseTasks;
        /// <summary>
        /// Built once in the constructor and only read afterward, with at most one handler per
        /// MessageType.
        /// </summary>
        private readonly Dictionary<MessageType, IMessageHandler> _messageHandlers;
        protected readonly ILogger Logger;

        public NamedPipeBase(IEnumerable<IMessageHandler> messageHandlers, ILogger logger = null)
        {
            _responseTasks = new ConcurrentDictionary<string, TaskCompletionSource<Message>>();
            // Throws InvalidOperationException here, during construction, when two handlers claim
            // the same MessageType.
            _messageHandlers = ValidateAndCreateHandlerDictionary(messageHandlers);
            Logger = logger;
        }

        /// <summary>
        /// Serves one pipe until the token is canceled or the pipe disconnects. Each message read
        /// is answered on the same pipe, either by its handler or with an Error message that keeps
        /// the request's MessageId.
        /// </summary>
        protected async Task ProcessRequestsAsync(Models.NamedPipe pipe, CancellationToken cancellationToken)
        {
            // need to check again if connection is broken
            while (!cancellationToken.IsCancellationRequested && pipe.Stream.IsConnected)
            {
                // Any exception in one iteration is logged and the loop moves on to the next read,
                // so a failing handler or write does not end the serving loop.
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var readTask = ReadFromPipeAsync(pipe, cancellationToken);
                    // This task never finishes on its own; it only ends, as canceled, when the
                    // token fires or the iteration is done. That lets WhenAny return without
                    // waiting for a pending read.
                    using var iterationCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    var cancellationTask = Task.Delay(Timeout.Infinite, iterationCts.Token);

                    var completedTask = await Task.WhenAny(readTask, cancellationTask)
                        .ConfigureAwait(false);
                    // Ends the infinite Delay once WhenAny has returned, so no waiting task
                    // outlives the iteration.
                    iterationCts.Cancel();

                    // The Delay finishes only when cancellationToken fires, so reaching here means
                    // cancellation and the loop exits.
                    if (completedTask != readTask)
                    {
                        break;
                    }

                    // readTask has already completed here, so Result does not block.
                    // ReadFromPipeAsync turns its own failures into null rather than throwing.
                    var request = readTask.Result;
                    // Null means the other end closed, the read was canceled or the bytes could
                    // not be parsed. The loop condition then checks IsConnected again before the
                    // next read.
                    if (request == null)
                    {
                        continue;
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    if (!_messageHandlers.TryGetValue(request.MessageType, out var handler))
                    {
                        Logger?.Warning($"No handler found for request message {request.MessageId} type {request.MessageType}, responding error message.");

                        await WriteToPipeAsync(pipe, new Message
                        {
                            MessageId = request.MessageId,
                            MessageType = MessageType.Error,
                            Text = $"No handler found for message type {request.MessageType}",
                        }, cancellationToken).ConfigureAwait(false);
                        continue;
                    }

                    // Process the request by handler
                    await handler.HandleMessage(request).ConfigureAwait(false);

                    // The request object itself, as the handler left it, is written back as the
                    // reply. Whatever the handler set on it is what the other side receives, and
                    // the MessageId it carries is what that side's ReceiveResponsesAsync matches
                    // on.
                    await WriteToPipeAsync(pipe, request, cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger?.Error($"Error processing request message: {ex}");
                }
            }
        }

        /// <summary>
        /// Writes one request and waits for the reply that ReceiveResponsesAsync, running on the
        /// same pipe, delivers by MessageId. The token is the only limit on the wait, and when it
        /// fires the caller sees a TimeoutException.
        /// </summary>
        protected async Task<Message> SendRequestAsync(Models.NamedPipe pipe, Message message, CancellationToken cancellationToken)
        {
            try
            {
                if (!pipe.Stream.IsConnected)
                {
                    throw new InvalidOperationException("Pipe is not connected.");
                }

                var responseTask = new TaskCompletionSource<Message>();
                // Replies are looked up by MessageId, so each request in flight needs an id that
                // no other pending request uses.
                _responseTasks.TryAdd(message.MessageId, responseTask);

                // register schedule, cancel task
                cancellationToken.Register(() =>
                {
                    // Runs when the token fires, and runs at once if the token was already
                    // canceled. Because the entry is removed first, a late reply with this id
                    // finds no entry and is skipped by ReceiveResponsesAsync.
                    if (_responseTasks.TryRemove(message.MessageId, out var tcs))
                    {
                        tcs.TrySetException(new TimeoutException("Request timed out or canceled."));
                    }
                });

                // If the token fires after the semaphore is taken, WriteToPipeAsync logs and
                // returns without throwing. The await below then ends with the TimeoutException
                // set by the callback.
                await WriteToPipeAsync(pipe, message, cancellationToken).ConfigureAwait(false);
                return await responseTask.Task.ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                Logger?.Error($"Timeout receiving response for message: {message.MessageId}. {ex}");
                throw;
            }
            catch (Exception ex)
            {
                Logger?.Error($"Error sending message: {message.MessageId}. {ex}");
                throw;
            }
        }

        /// <summary>
        /// Reads replies on the pipe used for outgoing requests and hands each one to the waiting
        /// SendRequestAsync call. It stops on cancellation or disconnect, and it logs and skips
        /// errors for single messages.
        /// </summary>
        protected async Task ReceiveResponsesAsync(Models.NamedPipe pipe, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && pipe.Stream.IsConnected)
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var readTask = ReadFromPipeAsync(pipe, cancellationToken);
                    using var iterationCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    var cancellationTask = Task.Delay(Timeout.Infinite, iterationCts.Token);

                    var completedTask = await Task.WhenAny(readTask, cancellationTask)
                        .ConfigureAwait(false);
                    iterationCts.Cancel();

                    if (completedTask != readTask)
                    {
                        break;
                    }

                    var response = readTask.Result;
                    if (response == null)
                    {
                        continue;
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // A reply whose id has no pending entry is dropped. This happens when the
                    // request timed out, was canceled or was never sent from here.
                    if (!_responseTasks.TryGetValue(response.MessageId, out var tcs))
                    {
                        continue;
                    }

                    // Completing the source resumes the awaiting SendRequestAsync with this reply;
                    // the entry is removed after that.
                    tcs.SetResult(response);
                    _responseTasks.TryRemove(response.MessageId, out _);
                }
                catch (Exception ex)
                {
                    Logger?.Error($"Error receiving response: {ex}");
                }
            }
        }

        /// <summary>
        /// Rebuilds one pipe message from chunks and parses it as a Message. It returns null on end
        /// of stream, on cancellation or on any error, so callers test for null instead of
        /// catching.
        /// </summary>
        protected async Task<Message> ReadFromPipeAsync(Models.NamedPipe pipe, CancellationToken cancellationToken)
        {
            using var memoryStream = new MemoryStream();
            // A pipe message longer than the buffer arrives over several reads. For a 2,500-byte
            // message the reads return 1,024, 1,024 and 452 bytes, and IsMessageComplete becomes
            // true only after the third.
            var buffer = new byte[1024];
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var read = await pipe.Stream.ReadAsync(
                        buffer,
                        0,
                        buffer.Length,
                        cancellationToken
                    ).ConfigureAwait(false);

                    if (read == 0)
                    {
                        // Connection closed
                        return null;
                    }

                    // Write to memory stream
                    await memoryStream.WriteAsync(buffer, 0, read, cancellationToken);

                    // Check if this is a complete message
                    // if there's only 1 message, or it is the last message, break the while loop
                    if (pipe.Stream.IsMessageComplete)
                    {
                        break;
                    }
                }

                // The collected bytes are parsed as exactly one protobuf Message, so the writer
                // must put one whole Message in each pipe message, as WriteToPipeAsync does.
                var data = memoryStream.ToArray();
                return Message.Parser.ParseFrom(data);
            }
            catch (OperationCanceledException)
            {
                Logger?.Warning("Reading from pipe was canceled.");
                return null;
            }
            catch (Exception ex)
            {
                // This also covers bytes that fail to parse, and IsMessageComplete throwing on a
                // pipe that is not read in message mode.
                Logger?.Error($"Error reading from pipe: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Sends one serialized Message as a single write, flushes it, then blocks in
        /// WaitForPipeDrain until the other end has read it, all while holding the pipe's
        /// WriteSemaphore.
        /// </summary>
        protected async Task WriteToPipeAsync(Models.NamedPipe pipe, Message message, CancellationToken cancellationToken)
        {
            // The wait sits outside the try. A canceled wait therefore throws
            // OperationCanceledException to the caller, and the finally never releases a semaphore
            // that was not taken.
            await pipe.WriteSemaphore.WaitAsync(cancellationToken)
                    .ConfigureAwait(false);
            try
            {
                var data = message.ToByteArray();
                await pipe.Stream.WriteAsync(
                    data,
                    0,
                    data.Length,
                    cancellationToken
                ).ConfigureAwait(false);

                await pipe.Stream.FlushAsync(cancellationToken)
                        .ConfigureAwait(false);

                pipe.Stream.WaitForPipeDrain();
            }
            catch (OperationCanceledException)
            {
                // Cancellation after the semaphore is taken is only logged, and the call returns
                // normally even though the message may not have been sent. Other errors are logged
                // and then rethrown.
                Logger?.Warning("Writing to pipe was canceled.");
            }
            catch (Exception ex)
            {
                Logger?.Error($"Error writing to pipe: {ex}");
                throw;
            }
            finally
            {
                pipe.WriteSemaphore.Release();
            }
        }

        /// <summary>
        /// Asks every handler, through CanHandle, about every MessageType value and maps each value
        /// it claims to that handler.
        /// </summary>
        private static Dictionary<MessageType, IMessageHandler> ValidateAndCreateHandlerDictionary(IEnumerable<IMessageHandler> handlers)
        {
            var handlerDictionary = new Dictionary<MessageType, IMessageHandler>();

            // Get all defined MessageTypes to ensure complete coverage
            var messageTypes = Enum.GetValues(typeof(MessageType)).Cast<MessageType>().ToList();

            // For each handler, find which message types it claims to handle
            handlers.ToList().ForEach(handler => 
            {
                foreach (var messageType in messageTypes.Where(handler.CanHandle))
                {
                    // Two handlers that claim the same type make construction fail instead of the
                    // later one replacing the earlier.
                    if (handlerDictionary.ContainsKey(messageType))
                    {
                        throw new InvalidOperationException($"Multiple handlers found for message type {messageType}");
                    }
                    handlerDictionary.Add(messageType, handler);
                }
            });

            // Types that no handler claims are left out. ProcessRequestsAsync answers those with
            // an Error message, and an empty handler list means every type is answered that way.
            return handlerDictionary;
        }
    }
}
