/*
 * Publishes the client's diagnostic traces through one shared EventSource, in three groups:
 * protocol connection events, WebSocket transport events and stream events. Each event method
 * checks IsEnabled at its own level before calling WriteEvent, so no payload is built while nobody
 * listens. Start and Stop events that share a task number let trace consumers pair them into timed
 * activities. A few [NonEvent] overloads accept richer objects such as exceptions or WebSocket
 * receive results. They reduce them to strings and integers and pass them on to an event id.
 */
using System;
using System.Diagnostics.Tracing;
using System.Net.WebSockets;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// The Name is the provider name that listeners and trace tools subscribe to, so changing it
    /// breaks existing collection setups.
    /// </summary>
    [EventSource(Name = "Obrotro-CloudServices-SignalBusClient")]
    public class ClientEventSource : EventSource
    {
        /// <summary>
        /// Callers log through this single shared instance; an EventSource provider is normally
        /// created only once per process.
        /// </summary>
        public static ClientEventSource Log { get; } = new ClientEventSource();

        /// <summary>
        /// Each task number equals the id of the Start event in its Start/Stop pair. The Event
        /// attributes below repeat these numbers as literal casts, so a change here must also be
        /// made there.
        /// </summary>
        public class Tasks
        {
            public const EventTask RunConnectionCallback = (EventTask)101;
            public const EventTask RunTransportCallback = (EventTask)502;
            public const EventTask TransportSendData = (EventTask)504;
            public const EventTask TransportReconnect = (EventTask)507;
            public const EventTask FlushPendingMessages = (EventTask)509;
            public const EventTask RunStreamSession = (EventTask)800;
        }

        /// <summary>
        /// The id passed to WriteEvent must equal the id in the calling method's Event attribute,
        /// and no two events may share an id. Ids are grouped as 1–3 for general traces, 100s for
        /// connection, 500s for transport and 800s for stream events.
        /// </summary>
        private const int ActivityId = 1;
        private const int ErrorId = 2;
        private const int WarningId = 3;

        private const int ConnectionMessageReceiveId = 100;
        private const int UserCallbackStartId = 101;
        private const int UserCallbackStopId = 102;
        private const int ConnectionResponseSentId = 103;
        private const int ConnectionReceiveErrorId = 104;

        private const int TransportReceiveId = 500;
        private const int TransportMessageReceiveId = 501;
        private const int TransportCallbackStartId = 502;
        private const int TransportCallbackStopId = 503;
        private const int TransportSendStartId = 504;
        private const int TransportSendStopId = 505;
        private const int TransportReceiveErrorId = 506;
        private const int TransportReconnectStartId = 507;
        private const int TransportReconnectStopId = 508;
        private const int TransportFlushStartId = 509;
        private const int TransportFlushStopId = 510;
        private const int TransportReceiveCloseId = 511;
        private const int TransportCloseInititatedId = 512;
        private const int TransportAbortInititatedId = 513;

        private const int StreamStartId = 800;
        private const int StreamStopId = 801;
        private const int StreamMessageReceivedId = 802;
        private const int StreamRequestWriteId = 803;
        private const int StreamResponseReadId = 804;
        private const int StreamResponseSentId = 805;

        #region Signalr protocol traces

        /// <summary>
        /// WriteEvent arguments follow the method's parameter order, which EventSource uses to name
        /// the payload fields, so reordering only one side mislabels the data.
        /// </summary>
        [Event(ActivityId, Level = EventLevel.Informational)]
        public void Activity(string message, int operationId = 0)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(ActivityId, message ?? string.Empty, operationId);
            }
        }

        /// <summary>
        /// The transaction id is optional here. A null one is written as an empty string, so the
        /// event always has three fields.
        /// </summary>
        [Event(ErrorId, Level = EventLevel.Error)]
        public void Error(string message, string transactionId = null, int operationId = 0)
        {
            if (IsEnabled(EventLevel.Error, EventKeywords.None))
            {
                WriteEvent(ErrorId, message ?? string.Empty, transactionId ?? string.Empty, operationId);
            }
        }

        /// <summary>
        /// The third payload field is a connection id, while Activity and Error carry an operation
        /// id in that position.
        /// </summary>
        [Event(WarningId, Level = EventLevel.Warning)]
        public void Warning(string message, string transactionId, int connectionId)
        {
            if (IsEnabled(EventLevel.Warning, EventKeywords.None))
            {
                WriteEvent(WarningId, message ?? string.Empty, transactionId ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// Verbose level keeps per-message traces out of the stream unless a listener asks for
        /// detailed output.
        /// </summary>
        [Event(ConnectionMessageReceiveId, Level = EventLevel.Verbose)]
        public void ConnectionMessageReceive(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(ConnectionMessageReceiveId, transactionId ?? string.Empty);
            }
        }

        /// <summary>
        /// Start and Stop share task 101, so a consumer can measure how long a user callback ran.
        /// Both calls should carry the same transaction id.
        /// </summary>
        [Event(UserCallbackStartId, Level = EventLevel.Verbose, Task = (EventTask)101, Opcode = EventOpcode.Start)]
        public void UserCallbackStart(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(UserCallbackStartId, transactionId ?? string.Empty);
            }
        }

        [Event(UserCallbackStopId, Level = EventLevel.Verbose, Task = (EventTask)101, Opcode = EventOpcode.Stop)]
        public void UserCallbackStop(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(UserCallbackStopId, transactionId ?? string.Empty);
            }
        }

        /// <summary>
        /// Marks that a response for the given transaction has been sent back on the connection.
        /// </summary>
        [Event(ConnectionResponseSentId, Level = EventLevel.Verbose)]
        public void ConnectionResponseSent(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(ConnectionResponseSentId, transactionId ?? string.Empty);
            }
        }

        /// <summary>
        /// Excluded from the manifest, this overload writes straight under the same id as the
        /// string overload. Exception.ToString supplies the type, message and stack trace as one
        /// string.
        /// </summary>
        [NonEvent]
        public void ConnectionReceiveError(Exception exception, string transactionId, int connectionId)
        {
            if (IsEnabled(EventLevel.Error, EventKeywords.None))
            {
                WriteEvent(ConnectionReceiveErrorId, exception.ToString(), transactionId ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// This string overload defines the manifest entry for id 104, which the Exception overload
        /// above reuses.
        /// </summary>
        [Event(ConnectionReceiveErrorId, Level = EventLevel.Error)]
        public void ConnectionReceiveError(string message, string transactionId, int connectionId)
        {
            if (IsEnabled(EventLevel.Error, EventKeywords.None))
            {
                WriteEvent(ConnectionReceiveErrorId, message, transactionId ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// Only Close frames produce a trace here, and they go to TransportReceiveClose; text and
        /// binary receives emit nothing through this overload. A missing close status falls back to
        /// WebSocketCloseStatus.Empty before the enum is cast to its numeric code.
        /// </summary>
        [NonEvent]
        public void TransportReceive(int connectionId, WebSocketReceiveResult receiveResult)
        {
            if (receiveResult.MessageType == WebSocketMessageType.Close)
            {
                TransportReceiveClose(receiveResult.CloseStatusDescription, (int)receiveResult.CloseStatus.GetValueOrDefault(WebSocketCloseStatus.Empty), connectionId);
            }
        }

        /// <summary>
        /// The message type arrives as an int, so callers convert WebSocketMessageType values
        /// before logging them.
        /// </summary>
        [Event(TransportReceiveId, Level = EventLevel.Verbose)]
        public void TransportReceive(int connectionId, int bytes, int messageType)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportReceiveId, connectionId, bytes, messageType);
            }
        }

        /// <summary>
        /// Ties a received transport message to its transaction and connection.
        /// </summary>
        [Event(TransportMessageReceiveId, Level = EventLevel.Verbose)]
        public void TransportMessageReceive(string transactionId, int connectionId, int messageType)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportMessageReceiveId, transactionId ?? string.Empty, connectionId, messageType);
            }
        }

        /// <summary>
        /// This Start/Stop pair runs under task 504. The byte count is recorded only on the Start
        /// side, and Stop carries just the connection id.
        /// </summary>
        [Event(TransportSendStartId, Level = EventLevel.Verbose, Task = (EventTask)504, Opcode = EventOpcode.Start)]
        public void TransportSendStart(int connectionId, int bytes)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportSendStartId, connectionId, bytes);
            }
        }

        [Event(TransportSendStopId, Level = EventLevel.Verbose, Task = (EventTask)504, Opcode = EventOpcode.Stop)]
        public void TransportSendStop(int connectionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportSendStopId, connectionId);
            }
        }


        /// <summary>
        /// This pair runs under task 502 and brackets the transport-level callback for a
        /// transaction.
        /// </summary>
        [Event(TransportCallbackStartId, Level = EventLevel.Verbose, Task = (EventTask)502, Opcode = EventOpcode.Start)]
        public void TransportCallbackStart(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportCallbackStartId, transactionId ?? string.Empty);
            }
        }

        [Event(TransportCallbackStopId, Level = EventLevel.Verbose, Task = (EventTask)502, Opcode = EventOpcode.Stop)]
        public void TransportCallbackStop(string transactionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportCallbackStopId, transactionId ?? string.Empty);
            }
        }

        /// <summary>
        /// IsEnabled is checked before ToString, so the exception text is only built while error
        /// tracing is on. The call then forwards to the string overload, which checks again.
        /// </summary>
        [NonEvent]
        public void TransportReceiveError(Exception exception, string transactionId, int connectionId)
        {
            if (IsEnabled(EventLevel.Error, EventKeywords.None))
            {
                TransportReceiveError(exception.ToString(), transactionId ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// This string overload defines the manifest entry for id 506.
        /// </summary>
        [Event(TransportReceiveErrorId, Level = EventLevel.Error)]
        public void TransportReceiveError(string exception, string transactionId, int connectionId)
        {
            if (IsEnabled(EventLevel.Error, EventKeywords.None))
            {
                WriteEvent(TransportReceiveErrorId, exception, transactionId ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// The reconnect pair is logged at Warning level, so it shows up even when verbose
        /// transport tracing is off. It runs under task 507.
        /// </summary>
        [Event(TransportReconnectStartId, Level = EventLevel.Warning, Task = (EventTask)507, Opcode = EventOpcode.Start)]
        public void TransportReconnectStart(string reason, int connectionId)
        {
            if (IsEnabled(EventLevel.Warning, EventKeywords.None))
            {
                WriteEvent(TransportReconnectStartId, reason, connectionId);
            }
        }

        [Event(TransportReconnectStopId, Level = EventLevel.Warning, Task = (EventTask)507, Opcode = EventOpcode.Stop)]
        public void TransportReconnectStop(string reason, int connectionId)
        {
            if (IsEnabled(EventLevel.Warning, EventKeywords.None))
            {
                WriteEvent(TransportReconnectStopId, reason ?? string.Empty, connectionId);
            }
        }

        /// <summary>
        /// This flush pair runs under task 509 and carries only the connection id, so its duration
        /// is all it measures.
        /// </summary>
        [Event(TransportFlushStartId, Level = EventLevel.Verbose, Task = (EventTask)509, Opcode = EventOpcode.Start)]
        public void TransportFlushStart(int connectionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportFlushStartId, connectionId);
            }
        }

        [Event(TransportFlushStopId, Level = EventLevel.Verbose, Task = (EventTask)509, Opcode = EventOpcode.Stop)]
        public void TransportFlushStop(int connectionId)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(TransportFlushStopId, connectionId);
            }
        }

        /// <summary>
        /// Logs the description and numeric close code taken from a received Close frame.
        /// </summary>
        [Event(TransportReceiveCloseId, Level = EventLevel.Informational)]
        public void TransportReceiveClose(string closeStatusDescription, int closeStatus, int connectionId)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(TransportReceiveCloseId, closeStatusDescription, closeStatus, connectionId);
            }
        }

        /// <summary>
        /// Marks that a close was started on this connection. The next event marks an abort
        /// instead.
        /// </summary>
        [Event(TransportCloseInititatedId, Level = EventLevel.Informational)]
        public void TransportCloseInititiated(int connectionId)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(TransportCloseInititatedId, connectionId);
            }
        }

        [Event(TransportAbortInititatedId, Level = EventLevel.Informational)]
        public void TransportAbortInititiated(int connectionId)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(TransportAbortInititatedId, connectionId);
            }
        }

        #endregion

        #region Signalr stream traces

        /// <summary>
        /// Stream Start/Stop share task 800 and are logged at Informational level, so stream
        /// lifetimes are visible without verbose tracing.
        /// </summary>
        [Event(StreamStartId, Level = EventLevel.Informational, Task = (EventTask)800, Opcode = EventOpcode.Start)]
        public void StreamStart(string streamId, int connectionId)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(StreamStartId, streamId, connectionId);
            }
        }

        [Event(StreamStopId, Level = EventLevel.Informational, Task = (EventTask)800, Opcode = EventOpcode.Stop)]
        public void StreamStop(string streamId, int connectionId)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(StreamStopId, streamId, connectionId);
            }
        }

        /// <summary>
        /// Flags are passed through as an int so the payload keeps whatever bit values the caller
        /// supplies.
        /// </summary>
        [Event(StreamMessageReceivedId, Level = EventLevel.Informational)]
        public void StreamMessageReceived(string streamId, int bytes, int flags)
        {
            if (IsEnabled(EventLevel.Informational, EventKeywords.None))
            {
                WriteEvent(StreamMessageReceivedId, streamId, bytes, flags);
            }
        }

        /// <summary>
        /// Verbose byte counts for request data written into a stream.
        /// </summary>
        [Event(StreamRequestWriteId, Level = EventLevel.Verbose)]
        public void StreamRequestWrite(string streamId, int bytes)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(StreamRequestWriteId, streamId, bytes);
            }
        }
        /// <summary>
        /// Verbose byte counts for response data read from a stream.
        /// </summary>
        [Event(StreamResponseReadId, Level = EventLevel.Verbose)]
        public void StreamResponseRead(string streamId, int bytes)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(StreamResponseReadId, streamId, bytes);
            }
        }
        /// <summary>
        /// Flags default to 0 when the caller leaves them out.
        /// </summary>
        [Event(StreamResponseSentId, Level = EventLevel.Verbose)]
        public void StreamResponseSent(string streamId, int bytes, int flags = 0)
        {
            if (IsEnabled(EventLevel.Verbose, EventKeywords.None))
            {
                WriteEvent(StreamResponseSentId, streamId, bytes, flags);
            }
        }
        #endregion
    }
}
