/*
 * Checks that stopping a broker named-pipe connection while its read is still pending runs the
 * stop callback exactly once. The pipe double reports itself connected and never delivers a
 * message, so after StartAsync the connection sits in a read that only cancellation can end.
 * StopAsync must cancel that read. The half-second pause then gives any second stop call, coming
 * from the ending read loop, time to land before the count is checked.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.MessageBroker.NamedPipe;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Xunit;

namespace MessageBroker.Tests
{
    public class NamedPipeConnectionTests
    {
        /// <summary>A connected provider pipe that sends nothing: a read waits until it is cancelled.</summary>
        private sealed class SilentPipe : INamedPipe, INamedPipeFactory
        {
            public bool IsConnected => true;
            public Task ConnectAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public async Task<ProtocolMessage> ReadMessageAsync(CancellationToken cancellationToken)
            {
                // A delay of Timeout.Infinite never completes on its own, so this read ends only
                // by throwing when the token is cancelled.
                await Task.Delay(Timeout.Infinite, cancellationToken);
                return null;
            }
            public Task WriteMessageAsync(ProtocolMessage message, CancellationToken cancellationToken) => Task.CompletedTask;
            public INamedPipe CreateClient(string pipeName) => this;
            public INamedPipe CreateServer(string pipeName, PipeSecurity pipeSecurity) => this;
            public void Dispose()
            {
            }
        }

        [Fact]
        public async Task StopAsync_WhileReading_RunsOnStopOnce()
        {
            var stops = 0;
            var connection = new MessageBrokerNamedPipeConnection("sales", "1", _ => Task.CompletedTask,
                () => { Interlocked.Increment(ref stops); return Task.CompletedTask; }, new TestLogContext(), new SilentPipe());
            Assert.True(await connection.StartAsync(CancellationToken.None));

            await connection.StopAsync(CancellationToken.None);
            // Gives a late second stop call from the cancelled read loop time to arrive before the
            // count is asserted.
            await Task.Delay(500);

            Assert.Equal(1, stops);
        }
    }
}
