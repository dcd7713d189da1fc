// Stand-in for the client types of Microsoft.ServiceBus.Messaging (old Azure Service Bus SDK): BrokeredMessage,
// QueueClient, TopicClient, SubscriptionClient and OnMessageOptions, over the folder store in MessageStore.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class BrokeredMessage
    {
        private readonly string _lockedFile;

        /// <summary>A message whose body is the object, serialised with the DataContractSerializer as the SDK does.</summary>
        public BrokeredMessage(object serializableObject)
        {
            MessageId = Guid.NewGuid().ToString("N");
            if (serializableObject != null)
            {
                using (var stream = new MemoryStream())
                {
                    new DataContractSerializer(serializableObject.GetType()).WriteObject(stream, serializableObject);
                    BodyBytes = stream.ToArray();
                }
            }
        }

        internal BrokeredMessage(StoredMessage stored, string lockedFile)
        {
            MessageId = stored.MessageId;
            BodyBytes = stored.Body;
            _lockedFile = lockedFile;
        }

        private BrokeredMessage(BrokeredMessage source)
        {
            MessageId = source.MessageId;
            BodyBytes = source.BodyBytes;
        }

        internal byte[] BodyBytes { get; }

        internal string MessageId { get; }

        /// <summary>
        /// Each call deserialises BodyBytes afresh, so the body can be read any number of times.
        /// The SDK's GetBody can be called only once per message and throws
        /// InvalidOperationException after that.
        /// </summary>
        public T GetBody<T>()
        {
            if (BodyBytes == null)
            {
                return default(T);
            }

            using (var stream = new MemoryStream(BodyBytes))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        /// <summary>A new message with the same id and body, not bound to any received lock.</summary>
        public BrokeredMessage Clone() => new BrokeredMessage(this);

        /// <summary>
        /// A peek lock here is only a renamed file with no duration, so it never expires and is
        /// never renewed. Abandoning does not count deliveries, so a message never moves to a
        /// dead-letter queue. The service releases a lock after the entity's LockDuration and
        /// dead-letters a message that passes MaxDeliveryCount.
        /// </summary>
        public void Complete() => MessageStore.Complete(LockedFile);

        public Task CompleteAsync() => Task.Run(Complete);

        public void Abandon() => MessageStore.Abandon(LockedFile);

        public Task AbandonAsync() => Task.Run(Abandon);

        private string LockedFile => _lockedFile ?? throw new InvalidOperationException("The operation is only valid on a message received in peek-lock mode.");
    }

    /// <summary>
    /// Only AutoComplete is modelled. The SDK class also has MaxConcurrentCalls, AutoRenewTimeout
    /// and an ExceptionReceived event. So the pump below handles one message at a time and swallows
    /// a callback's exception after the abandon instead of reporting it.
    /// </summary>
    public sealed class OnMessageOptions
    {
        public bool AutoComplete { get; set; } = true;
    }

    public sealed class QueueClient
    {
        private readonly string _folder;

        private QueueClient(string folder)
        {
            _folder = folder;
        }

        public static QueueClient CreateFromConnectionString(string connectionString, string path)
        {
            var parsed = MessageStore.Parse(connectionString);
            return new QueueClient(MessageStore.QueueFolder(parsed.NamespaceFolder, path));
        }

        public Task SendAsync(BrokeredMessage message) => Task.Run(() => MessageStore.Enqueue(_folder, message));

        public Task<IEnumerable<BrokeredMessage>> PeekBatchAsync(long fromSequenceNumber, int messageCount) =>
            Task.Run(() => MessageStore.Peek(_folder, fromSequenceNumber, messageCount));
    }

    public sealed class TopicClient
    {
        private readonly string _namespaceFolder;
        private readonly string _path;

        private TopicClient(string namespaceFolder, string path)
        {
            _namespaceFolder = namespaceFolder;
            _path = path;
        }

        public static TopicClient CreateFromConnectionString(string connectionString, string path)
        {
            var parsed = MessageStore.Parse(connectionString);
            return new TopicClient(parsed.NamespaceFolder, path);
        }

        public static TopicClient CreateFromConnectionString(string connectionString)
        {
            var parsed = MessageStore.Parse(connectionString);
            if (string.IsNullOrEmpty(parsed.EntityPath))
            {
                throw new ArgumentException("The connection string has no EntityPath.", nameof(connectionString));
            }

            return new TopicClient(parsed.NamespaceFolder, parsed.EntityPath);
        }

        /// <summary>Each subscription of the topic gets its own copy; with no subscription the message is dropped.</summary>
        public Task SendAsync(BrokeredMessage message) => Task.Run(() =>
        {
            foreach (var subscription in MessageStore.SubscriptionFolders(_namespaceFolder, _path))
            {
                MessageStore.Enqueue(subscription, message);
            }
        });
    }

    public sealed class SubscriptionClient
    {
        private static readonly TimeSpan DefaultServerWaitTime = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(50);

        private readonly string _folder;
        private readonly CancellationTokenSource _closed = new CancellationTokenSource();

        private SubscriptionClient(string folder)
        {
            _folder = folder;
        }

        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicPath, string name)
        {
            var parsed = MessageStore.Parse(connectionString);
            return new SubscriptionClient(MessageStore.SubscriptionFolder(parsed.NamespaceFolder, topicPath, name));
        }

        /// <summary>Waits up to serverWaitTime for a message; null when none came.</summary>
        public async Task<BrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime)
        {
            var deadline = DateTime.UtcNow + serverWaitTime;
            while (true)
            {
                var message = MessageStore.TryReceive(_folder);
                if (message != null || DateTime.UtcNow >= deadline || _closed.IsCancellationRequested)
                {
                    return message;
                }

                await Task.Delay(PollInterval).ConfigureAwait(false);
            }
        }

        public Task<IEnumerable<BrokeredMessage>> ReceiveBatchAsync(int messageCount) => ReceiveBatchAsync(messageCount, DefaultServerWaitTime);

        /// <summary>Waits up to serverWaitTime for the first message, then takes what else is there, up to messageCount.</summary>
        public async Task<IEnumerable<BrokeredMessage>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime)
        {
            var messages = new List<BrokeredMessage>();
            var first = await ReceiveAsync(serverWaitTime).ConfigureAwait(false);
            if (first == null)
            {
                return messages;
            }

            messages.Add(first);
            BrokeredMessage next;
            while (messages.Count < messageCount && (next = MessageStore.TryReceive(_folder)) != null)
            {
                messages.Add(next);
            }

            return messages;
        }

        /// <summary>Starts a message pump that hands each message to the callback until the client is closed.</summary>
        public void OnMessageAsync(Func<BrokeredMessage, Task> callback, OnMessageOptions onMessageOptions)
        {
            // Each call starts another independent pump polling the same folder. The SDK throws
            // InvalidOperationException when a message handler is registered a second time on one
            // client.
            var options = onMessageOptions ?? new OnMessageOptions();
            Task.Run(async () =>
            {
                while (!_closed.IsCancellationRequested)
                {
                    var message = await ReceiveAsync(PollInterval).ConfigureAwait(false);
                    if (message == null)
                    {
                        continue;
                    }

                    try
                    {
                        await callback(message).ConfigureAwait(false);
                        if (options.AutoComplete)
                        {
                            message.Complete();
                        }
                    }
                    catch (Exception)
                    {
                        if (options.AutoComplete)
                        {
                            try { message.Abandon(); } catch (MessageLockLostException) { }
                        }
                    }
                }
            });
        }

        public void Close()
        {
            _closed.Cancel();
        }
    }
}
