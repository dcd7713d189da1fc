/*
 * Checks the payload of ClientEventSource's Error event. The connection id must arrive as an int,
 * next to the message and the second string. An in-process EventListener enables only the
 * SignalBus client source at Verbose level and records every event it writes. The test logs one
 * error and finds it among them by event name and message.
 */
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using Obrotro.CloudServices.SignalBus.Client;
using Xunit;

namespace SignalBus.Tests
{
    public class ClientEventSourceTests
    {
        private sealed class Listener : EventListener
        {
            public List<EventWrittenEventArgs> Events { get; } = new List<EventWrittenEventArgs>();

            protected override void OnEventSourceCreated(EventSource eventSource)
            {
                // Sources are matched by name, and no other source is ever enabled, so only this
                // client's events are recorded.
                if (eventSource.Name == "Obrotro-CloudServices-SignalBusClient")
                {
                    EnableEvents(eventSource, EventLevel.Verbose);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs eventData)
            {
                // Events may be written on other threads, so adds and the test's search share the
                // same lock.
                lock (Events)
                {
                    Events.Add(eventData);
                }
            }
        }

        [Fact]
        public void ErrorEventCarriesTheConnectionIdAsTheDeclaredInt()
        {
            // Disposing the listener at the end of the test disables the events it enabled.
            using var listener = new Listener();

            ClientEventSource.Log.Error("pipe broke", "tx-7", 4711);

            EventWrittenEventArgs written;
            lock (listener.Events)
            {
                // The match on both name and message skips any other Error events the source
                // writes while the listener is on.
                written = listener.Events.Find(e => e.EventName == "Error" && (string)e.Payload[0] == "pipe broke");
            }
            // 4711 is boxed as object, so the comparison fails if the payload holds a long or a
            // string instead of an int.
            Assert.Equal(("tx-7", (object)4711), ((string)written.Payload[1], written.Payload[2]));
        }
    }
}
