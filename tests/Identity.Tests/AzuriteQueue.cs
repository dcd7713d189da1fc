/*
 * Gives every test in the "Azurite" collection one Azurite queue service on port 10001. The
 * constructor reuses a listener already on that port, or else launches azurite-queue with
 * in-memory storage and polls until it accepts TCP connections. xUnit builds the fixture once for
 * the collection and disposes it after the collection's tests. Dispose stops only a process the
 * constructor started.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Identity.Tests
{
    /// <summary>
    /// Azurite's queue service on 127.0.0.1:10001 (the development-storage address). Used as it is when
    /// already listening (CI starts it); otherwise started from azurite-queue on PATH and stopped at the end.
    /// </summary>
    public sealed class AzuriteQueue : IDisposable
    {
        public const string ConnectionString = "UseDevelopmentStorage=true";
        private const int Port = 10001;
        /// <summary>
        /// Stays null when a service was already listening, and Dispose uses that to leave such a
        /// service running.
        /// </summary>
        private readonly Process _process;

        public AzuriteQueue()
        {
            if (IsListening())
            {
                return;
            }

            _process = Process.Start(new ProcessStartInfo("azurite-queue",
                $"--queueHost 127.0.0.1 --queuePort {Port} --inMemoryPersistence --silent")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Polls up to 100 times at 100 ms, about 10 seconds; if the port never opens, the
            // constructor returns anyway and the failure shows up in the tests.
            for (var i = 0; i < 100 && !IsListening(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// A successful TCP connect counts as ready; a refused connection raises SocketException
        /// and gives false.
        /// </summary>
        private static bool IsListening()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited)
            {
                // Passing true also ends the process's child processes.
                _process.Kill(true);
            }
        }
    }

    [CollectionDefinition("Azurite")]
    public sealed class AzuriteCollection : ICollectionFixture<AzuriteQueue>
    {
    }
}
