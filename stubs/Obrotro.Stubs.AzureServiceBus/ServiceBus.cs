// Stand-in for the send side of Azure.Messaging.ServiceBus (ServiceBusClient, ServiceBusSender, ServiceBusMessage,
// ServiceBusException, ServiceBusFailureReason). The namespace of a connection string ("Endpoint=sb://<namespace>/;...")
// is a folder under OBROTRO_SERVICEBUS_ROOT (default <temp>/obrotro-servicebus) and a queue or topic a folder in it, as
// in the old-SDK stand-in; each sent message is a file <sequence number>.msg there, holding
// { "SequenceNumber", "MessageId", "Body" } as JSON, numbered from a counter file kept under a lock file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Azure.Messaging.ServiceBus
{
    /// <summary>
    /// This stub has only five reasons. The SDK's enum has many more, such as GeneralError,
    /// MessagingEntityNotFound and ServiceTimeout, and it also counts ServiceTimeout as transient.
    /// </summary>
    public enum ServiceBusFailureReason
    {
        MessageLockLost,
        QuotaExceeded,
        ServiceBusy,
        ServiceCommunicationProblem,
        SessionLockLost
    }

    public class ServiceBusException : Exception
    {
        public ServiceBusException(string message, ServiceBusFailureReason reason, Exception innerException = null)
            : base(message, innerException)
        {
            Reason = reason;
            IsTransient = reason == ServiceBusFailureReason.ServiceBusy || reason == ServiceBusFailureReason.ServiceCommunicationProblem;
        }

        public ServiceBusFailureReason Reason { get; }

        public bool IsTransient { get; }
    }

    public class ServiceBusMessage
    {
        public ServiceBusMessage(ReadOnlyMemory<byte> body)
        {
            Body = body.ToArray();
            MessageId = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Body and MessageId are internal here, so callers can neither read nor set them. In the
        /// SDK, both are public settable properties.
        /// </summary>
        internal byte[] Body { get; }

        internal string MessageId { get; }
    }

    public partial class ServiceBusClient
    {
        private readonly string _namespaceFolder;

        /// <summary>The connection string must name the namespace in its Endpoint, as the SDK requires.</summary>
        public ServiceBusClient(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("The connection string is empty.", nameof(connectionString));
            }

            var parts = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            if (!parts.TryGetValue("Endpoint", out var endpoint) || !Uri.TryCreate(endpoint, UriKind.Absolute, out var uri))
            {
                throw new FormatException("The connection string has no valid Endpoint.");
            }

            var root = Environment.GetEnvironmentVariable("OBROTRO_SERVICEBUS_ROOT");
            _namespaceFolder = Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "obrotro-servicebus") : root, uri.Host);
        }

        public ServiceBusSender CreateSender(string queueOrTopicName)
        {
            if (string.IsNullOrWhiteSpace(queueOrTopicName))
            {
                throw new ArgumentException("The queue or topic name is empty.", nameof(queueOrTopicName));
            }

            return new ServiceBusSender(Path.Combine(_namespaceFolder, queueOrTopicName));
        }
    }

    public class ServiceBusSender
    {
        private readonly string _folder;

        internal ServiceBusSender(string folder)
        {
            _folder = folder;
        }

        public Task SendMessageAsync(ServiceBusMessage message, CancellationToken cancellationToken = default)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The token only keeps the task from starting; once Enqueue runs, it is never checked.
            // The SDK's send observes cancellation while the message is being sent.
            return Task.Run(() => Enqueue(message), cancellationToken);
        }

        private void Enqueue(ServiceBusMessage message)
        {
            try
            {
                Directory.CreateDirectory(_folder);
                using (Lock())
                {
                    var counterFile = Path.Combine(_folder, "sequence");
                    var sequence = File.Exists(counterFile) ? long.Parse(File.ReadAllText(counterFile), CultureInfo.InvariantCulture) + 1 : 1;
                    File.WriteAllText(counterFile, sequence.ToString(CultureInfo.InvariantCulture));

                    var stored = new Dictionary<string, object>
                    {
                        ["SequenceNumber"] = sequence,
                        ["MessageId"] = message.MessageId,
                        ["Body"] = message.Body
                    };
                    var temp = Path.Combine(_folder, sequence.ToString("D12", CultureInfo.InvariantCulture) + ".tmp");
                    File.WriteAllBytes(temp, JsonSerializer.SerializeToUtf8Bytes(stored));
                    File.Move(temp, Path.ChangeExtension(temp, ".msg"));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ServiceBusException("The message could not be sent: " + e.Message, ServiceBusFailureReason.ServiceCommunicationProblem, e);
            }
        }

        private IDisposable Lock()
        {
            var lockFile = Path.Combine(_folder, ".lock");
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 200)
                {
                    Thread.Sleep(10);
                }
            }
        }
    }
}
