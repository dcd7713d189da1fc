// Stand-in for the Azure Service Bus broker behind Microsoft.ServiceBus.Messaging. Each namespace of a connection string
// ("Endpoint=sb://<namespace>/;...;EntityPath=<entity>") is a folder under OBROTRO_SERVICEBUS_ROOT (default
// <temp>/obrotro-servicebus); a queue is a folder of message files, a topic a folder with one sub-folder per subscription
// under "subscriptions". A message file is <sequence number>.msg; a received (peek-locked) one is renamed to .locked
// until it is completed (deleted) or abandoned (renamed back). Sequence numbers come from a counter file kept under a
// lock file, so several processes share one store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Microsoft.ServiceBus.Messaging
{
    internal sealed class StoredMessage
    {
        public long SequenceNumber { get; set; }
        public string MessageId { get; set; }
        public byte[] Body { get; set; }
    }

    internal static class MessageStore
    {
        private const string MessageExtension = ".msg";
        private const string LockedExtension = ".locked";

        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_SERVICEBUS_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "obrotro-servicebus") : root;
            }
        }

        /// <summary>Parses a Service Bus connection string into its namespace folder and the entity path it names, if any.</summary>
        public static (string NamespaceFolder, string EntityPath) Parse(string connectionString)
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
                throw new ArgumentException("The connection string has no valid Endpoint.", nameof(connectionString));
            }

            parts.TryGetValue("EntityPath", out var entityPath);
            return (Path.Combine(Root, uri.Host), entityPath);
        }

        public static string QueueFolder(string namespaceFolder, string path) => Directory.CreateDirectory(Path.Combine(namespaceFolder, path)).FullName;

        public static string SubscriptionFolder(string namespaceFolder, string topicPath, string subscriptionName) =>
            Directory.CreateDirectory(Path.Combine(namespaceFolder, topicPath, "subscriptions", subscriptionName)).FullName;

        public static IEnumerable<string> SubscriptionFolders(string namespaceFolder, string topicPath)
        {
            var folder = Path.Combine(namespaceFolder, topicPath, "subscriptions");
            return Directory.Exists(folder) ? Directory.GetDirectories(folder) : Enumerable.Empty<string>();
        }

        /// <summary>Writes a copy of the message into the folder under the next sequence number of that folder.</summary>
        public static void Enqueue(string folder, BrokeredMessage message)
        {
            using (Lock(folder))
            {
                var counterFile = Path.Combine(folder, "sequence");
                var sequence = File.Exists(counterFile) ? long.Parse(File.ReadAllText(counterFile), CultureInfo.InvariantCulture) + 1 : 1;
                File.WriteAllText(counterFile, sequence.ToString(CultureInfo.InvariantCulture));

                var stored = new StoredMessage { SequenceNumber = sequence, MessageId = message.MessageId, Body = message.BodyBytes };
                var temp = Path.Combine(folder, sequence.ToString("D12", CultureInfo.InvariantCulture) + ".tmp");
                File.WriteAllBytes(temp, JsonSerializer.SerializeToUtf8Bytes(stored));
                File.Move(temp, Path.ChangeExtension(temp, MessageExtension));
            }
        }

        /// <summary>Peek-locks the oldest available message of the folder, or returns null when there is none.</summary>
        public static BrokeredMessage TryReceive(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*" + MessageExtension).OrderBy(f => f, StringComparer.Ordinal))
            {
                var locked = Path.ChangeExtension(file, LockedExtension);
                try
                {
                    File.Move(file, locked);
                }
                catch (IOException)
                {
                    continue; // taken by another receiver
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                return new BrokeredMessage(Read(locked), locked);
            }

            return null;
        }

        /// <summary>Reads up to count messages from the given sequence number on, available or locked, without locking them.</summary>
        public static IEnumerable<BrokeredMessage> Peek(string folder, long fromSequenceNumber, int count)
        {
            return Directory.GetFiles(folder)
                .Where(f => f.EndsWith(MessageExtension, StringComparison.Ordinal) || f.EndsWith(LockedExtension, StringComparison.Ordinal))
                .Select(f => new { File = f, Sequence = long.Parse(Path.GetFileNameWithoutExtension(f), CultureInfo.InvariantCulture) })
                .Where(f => f.Sequence >= fromSequenceNumber)
                .OrderBy(f => f.Sequence)
                .Take(count)
                .Select(f => TryRead(f.File))
                .Where(m => m != null)
                .Select(m => new BrokeredMessage(m, null))
                .ToList();
        }

        public static void Complete(string lockedFile)
        {
            if (!File.Exists(lockedFile))
            {
                throw new MessageLockLostException("The lock on the message was lost.");
            }

            File.Delete(lockedFile);
        }

        public static void Abandon(string lockedFile)
        {
            if (!File.Exists(lockedFile))
            {
                throw new MessageLockLostException("The lock on the message was lost.");
            }

            File.Move(lockedFile, Path.ChangeExtension(lockedFile, MessageExtension));
        }

        private static StoredMessage Read(string file) => JsonSerializer.Deserialize<StoredMessage>(File.ReadAllBytes(file));

        private static StoredMessage TryRead(string file)
        {
            try
            {
                return Read(file);
            }
            catch (IOException)
            {
                return null; // moved between listing and reading
            }
        }

        private static IDisposable Lock(string folder)
        {
            var lockFile = Path.Combine(folder, ".lock");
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

    public class MessageLockLostException : Exception
    {
        public MessageLockLostException(string message) : base(message)
        {
        }
    }
}
