// Stand-in for WCF's net.pipe and net.tcp transports: a net.pipe address is a Unix domain socket whose file is named
// after the address path (under OBROTRO_PIPE_ROOT, default <temp>/obrotro-pipes), a net.tcp address a TCP port on the
// loopback address. Messages travel as length-prefixed frames; values are DataContractSerializer binary XML.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace System.ServiceModel.Channels
{
    internal enum FrameKind : byte { Request, OneWay, Reply, Fault }

    internal sealed class Frame
    {
        public FrameKind Kind;
        public long Id;
        public string Action;
        public string To;
        public List<(string Name, string Namespace, byte[] Data)> Headers = new List<(string, string, byte[])>();
        public List<byte[]> Body = new List<byte[]>();
        public string FaultReason;
        public string FaultCode;
        public string FaultDetailType;
        public byte[] FaultDetail;

        public byte[] ToBytes()
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write((byte)Kind);
                writer.Write(Id);
                WriteString(writer, Action);
                WriteString(writer, To);
                writer.Write(Headers.Count);
                foreach (var (name, ns, data) in Headers)
                {
                    WriteString(writer, name);
                    WriteString(writer, ns);
                    WriteBytes(writer, data);
                }
                writer.Write(Body.Count);
                foreach (var part in Body)
                {
                    WriteBytes(writer, part);
                }
                WriteString(writer, FaultReason);
                WriteString(writer, FaultCode);
                WriteString(writer, FaultDetailType);
                WriteBytes(writer, FaultDetail);
            }
            return stream.ToArray();
        }

        public static Frame FromBytes(byte[] bytes)
        {
            using var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
            var frame = new Frame { Kind = (FrameKind)reader.ReadByte(), Id = reader.ReadInt64(), Action = ReadString(reader), To = ReadString(reader) };
            for (var i = reader.ReadInt32(); i > 0; i--)
            {
                frame.Headers.Add((ReadString(reader), ReadString(reader), ReadBytes(reader)));
            }
            for (var i = reader.ReadInt32(); i > 0; i--)
            {
                frame.Body.Add(ReadBytes(reader));
            }
            frame.FaultReason = ReadString(reader);
            frame.FaultCode = ReadString(reader);
            frame.FaultDetailType = ReadString(reader);
            frame.FaultDetail = ReadBytes(reader);
            return frame;
        }

        /// <summary>The message as the inspectors and the operation context see it.</summary>
        public Message ToMessage()
        {
            var message = new Message(MessageVersion.Default, Action);
            message.Headers.To = To == null ? null : new Uri(To);
            foreach (var (name, ns, data) in Headers)
            {
                message.Headers.Add(new MessageHeader(name, ns, data));
            }
            return message;
        }

        public void SetHeaders(Message message)
        {
            Action = message.Headers.Action;
            To = message.Headers.To?.ToString();
            Headers = message.Headers.All.Select(h => (h.Name, h.Namespace, h.Data)).ToList();
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        private static string ReadString(BinaryReader reader) => reader.ReadBoolean() ? reader.ReadString() : null;

        private static void WriteBytes(BinaryWriter writer, byte[] value)
        {
            writer.Write(value?.Length ?? -1);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        private static byte[] ReadBytes(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }
    }

    internal static class Wire
    {
        public static byte[] Serialize(Type type, object value, int maxItemsInObjectGraph)
        {
            var serializer = new DataContractSerializer(type, new DataContractSerializerSettings { MaxItemsInObjectGraph = maxItemsInObjectGraph });
            using var stream = new MemoryStream();
            using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                serializer.WriteObject(writer, value);
            }
            return stream.ToArray();
        }

        public static object Deserialize(Type type, byte[] data, XmlDictionaryReaderQuotas quotas, int maxItemsInObjectGraph)
        {
            var serializer = new DataContractSerializer(type, new DataContractSerializerSettings { MaxItemsInObjectGraph = maxItemsInObjectGraph });
            using var reader = XmlDictionaryReader.CreateBinaryReader(data, 0, data.Length, quotas ?? XmlDictionaryReaderQuotas.Max);
            return serializer.ReadObject(reader);
        }

        /// <summary>A fault frame for the request; the detail is left out when it cannot be serialized.</summary>
        public static Frame Fault(long id, string action, MessageFault fault)
        {
            var frame = new Frame { Kind = FrameKind.Fault, Id = id, Action = action, FaultReason = fault.Reason, FaultCode = fault.Code };
            if (fault.DetailType != null)
            {
                try
                {
                    frame.FaultDetail = Serialize(fault.DetailType, fault.Detail, int.MaxValue);
                    frame.FaultDetailType = fault.DetailType.FullName;
                }
                catch (Exception)
                {
                    frame.FaultDetail = null;
                }
            }
            return frame;
        }

        /// <summary>
        /// The exception a fault reply raises on the caller: a typed FaultException for a detail the operation declares
        /// in [FaultContract], otherwise a plain one.
        /// </summary>
        public static Exception ToException(Frame fault, Description.OperationDescription operation, XmlDictionaryReaderQuotas quotas)
        {
            switch (fault.FaultCode)
            {
                case FaultCodes.AccessDenied:
                    return new Security.SecurityAccessDeniedException(fault.FaultReason);
                case FaultCodes.ActionNotSupported:
                    return new ActionNotSupportedException(fault.FaultReason);
            }
            // The detail is matched to a [FaultContract] type by its CLR full name, so both ends
            // must use the same .NET type; WCF matches a fault detail by its data contract name
            // and namespace instead.
            var detailType = fault.FaultDetailType == null ? null : operation.FaultTypes.FirstOrDefault(t => t.FullName == fault.FaultDetailType);
            if (detailType != null)
            {
                var detail = Deserialize(detailType, fault.FaultDetail, quotas, int.MaxValue);
                return (Exception)Activator.CreateInstance(typeof(FaultException<>).MakeGenericType(detailType), detail, fault.FaultReason);
            }
            return new FaultException(fault.FaultReason ?? FaultException.NoReason);
        }
    }

    internal static class FaultCodes
    {
        public const string AccessDenied = "AccessDenied";
        public const string ActionNotSupported = "ActionNotSupported";
        public const string InternalServiceFault = "InternalServiceFault";
    }

    /// <summary>The process, user and group at the other end of a Unix domain socket.</summary>
    internal sealed class PeerCredentials
    {
        public int ProcessId;
        public int UserId;
        public int GroupId;

        public static PeerCredentials Of(Socket socket)
        {
            // Off Linux, and on any TCP socket, there are no credentials and Peer stays null; WCF
            // instead authenticates net.pipe and net.tcp callers with Windows credentials by
            // default.
            if (!OperatingSystem.IsLinux() || socket.AddressFamily != AddressFamily.Unix)
            {
                return null;
            }
            try
            {
                // SOL_SOCKET = 1, SO_PEERCRED = 17: struct ucred { pid, uid, gid }.
                var buffer = new byte[12];
                socket.GetRawSocketOption(1, 17, buffer);
                return new PeerCredentials
                {
                    ProcessId = BitConverter.ToInt32(buffer, 0),
                    UserId = BitConverter.ToInt32(buffer, 4),
                    GroupId = BitConverter.ToInt32(buffer, 8)
                };
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }

    internal static class Transport
    {
        public static string PipeRoot
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_PIPE_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "obrotro-pipes") : root;
            }
        }

        /// <summary>net.pipe://localhost/AgentSystem/Registry → &lt;root&gt;/agentsystem.registry.sock (host and case ignored).</summary>
        public static string SocketFile(Uri address)
        {
            // Unlike WCF, which publishes a GUID-named pipe through shared memory, the file name
            // comes from the address path alone, so addresses that differ only in host, case or
            // characters mapped to '_' share one socket file.
            var path = Uri.UnescapeDataString(address.AbsolutePath).Trim('/').ToLowerInvariant();
            var name = new string(path.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : c == '/' ? '.' : '_').ToArray());
            var file = Path.Combine(PipeRoot, (name.Length == 0 ? "_" : name) + ".sock");
            if (Encoding.UTF8.GetByteCount(file) > 100)
            {
                // Socket paths are limited to about 108 bytes.
                var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(path))).Substring(0, 32).ToLowerInvariant();
                file = Path.Combine(PipeRoot, hash + ".sock");
            }
            return file;
        }

        private static EndPoint EndPointOf(Uri address, bool listen)
        {
            switch (address.Scheme)
            {
                case "net.pipe":
                    return new UnixDomainSocketEndPoint(SocketFile(address));
                case "net.tcp":
                    var port = address.Port > 0 ? address.Port : 808;
                    // A listener always binds to the loopback address here, so a net.tcp service
                    // cannot be reached from another machine; WCF's net.tcp listener accepts
                    // connections on all network interfaces.
                    var loopback = listen || address.IsLoopback;
                    return loopback ? new IPEndPoint(IPAddress.Loopback, port) : new DnsEndPoint(address.Host, port);
                default:
                    throw new ArgumentException($"The provided URI scheme '{address.Scheme}' is invalid; expected 'net.pipe' or 'net.tcp'.", nameof(address));
            }
        }

        public static Socket Connect(Uri address, TimeSpan timeout)
        {
            var endPoint = EndPointOf(address, false);
            var socket = endPoint is UnixDomainSocketEndPoint
                ? new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified)
                : new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                using var cancel = new CancellationTokenSource(timeout);
                socket.ConnectAsync(endPoint, cancel.Token).AsTask().GetAwaiter().GetResult();
                return socket;
            }
            catch (Exception ex) when (ex is SocketException || ex is OperationCanceledException)
            {
                // A connect that outlasts the timeout is reported here as
                // EndpointNotFoundException, where WCF raises TimeoutException when opening a
                // channel takes too long.
                socket.Dispose();
                Exception inner = address.Scheme == "net.pipe"
                    ? new IO.PipeException($"The pipe endpoint '{address}' could not be found on your local machine.", ex)
                    : ex;
                throw new EndpointNotFoundException(
                    $"There was no endpoint listening at {address} that could accept the message. This is often caused by an incorrect address or SOAP action. See InnerException, if present, for more details.",
                    inner);
            }
        }

        public static Socket Listen(Uri address)
        {
            var endPoint = EndPointOf(address, true);
            if (endPoint is UnixDomainSocketEndPoint)
            {
                var file = SocketFile(address);
                var folder = Path.GetDirectoryName(file);
                if (!Directory.Exists(folder))
                {
                    // Shared like /tmp, so services running under other accounts can listen there too.
                    Directory.CreateDirectory(folder, (UnixFileMode)0b1_111_111_111);
                    File.SetUnixFileMode(folder, (UnixFileMode)0b1_111_111_111);
                }
                if (File.Exists(file))
                {
                    try
                    {
                        using var probe = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                        probe.Connect(endPoint);
                        throw new AddressAlreadyInUseException(
                            $"Cannot listen on pipe name '{address}' because another pipe endpoint is already listening on that name.", null);
                    }
                    catch (SocketException)
                    {
                        // Left behind by a process that ended without closing its host.
                        File.Delete(file);
                    }
                }
                var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                socket.Bind(endPoint);
                // Any local account may connect; the host authorizes each caller from its peer credentials.
                File.SetUnixFileMode(file, (UnixFileMode)0b110_110_110);
                socket.Listen(64);
                return socket;
            }
            var tcp = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                tcp.Bind(endPoint);
            }
            catch (SocketException ex) when (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
            {
                tcp.Dispose();
                throw new AddressAlreadyInUseException($"There is already a listener on IP endpoint {endPoint}.", ex);
            }
            tcp.Listen(64);
            return tcp;
        }
    }

    /// <summary>
    /// One session: a socket carrying requests and replies in both directions. Replies are matched to requests by id;
    /// incoming requests go to <see cref="RequestHandler"/>, one at a time when <see cref="Sequential"/> is set.
    /// </summary>
    internal sealed class Connection : IDisposable
    {
        private readonly Socket _socket;
        private readonly NetworkStream _stream;
        private readonly long _maxMessageSize;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<long, TaskCompletionSource<Frame>> _pending = new ConcurrentDictionary<long, TaskCompletionSource<Frame>>();
        private readonly System.Threading.Channels.Channel<Frame> _requests = System.Threading.Channels.Channel.CreateUnbounded<Frame>();
        private long _nextId;
        private int _closed;

        public Connection(Socket socket, Uri address, long maxMessageSize)
        {
            _socket = socket;
            _stream = new NetworkStream(socket, true);
            _maxMessageSize = maxMessageSize;
            Address = address;
            Peer = PeerCredentials.Of(socket);
        }

        public Uri Address { get; }
        public PeerCredentials Peer { get; }
        public Func<Frame, Task> RequestHandler { get; set; }
        public bool Sequential { get; set; }
        public bool IsClosed => _closed != 0;

        /// <summary>Raised once when the socket ends; the argument is the failure, or null for an orderly close.</summary>
        public event Action<Exception> Closed;

        /// <summary>Starts reading; with an idle timeout the session ends when nothing arrives for that long.</summary>
        public void Start(TimeSpan? idleTimeout)
        {
            _ = Task.Run(() => ReadLoopAsync(idleTimeout));
            _ = Task.Run(PumpAsync);
        }

        public async Task SendAsync(Frame frame)
        {
            var bytes = frame.ToBytes();
            var prefix = BitConverter.GetBytes(bytes.Length);
            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (IsClosed)
                {
                    throw Broken(null);
                }
                await _stream.WriteAsync(prefix).ConfigureAwait(false);
                await _stream.WriteAsync(bytes).ConfigureAwait(false);
                await _stream.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                Fail(ex);
                throw Broken(ex);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        public async Task<Frame> RequestAsync(Frame frame, TimeSpan timeout)
        {
            frame.Id = Interlocked.Increment(ref _nextId);
            var reply = new TaskCompletionSource<Frame>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[frame.Id] = reply;
            try
            {
                await SendAsync(frame).ConfigureAwait(false);
                return await reply.Task.WaitAsync(timeout).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                throw new TimeoutException($"The request channel timed out while waiting for a reply after {timeout}. Increase the timeout value passed to the call to Request or increase the SendTimeout value on the Binding.");
            }
            finally
            {
                _pending.TryRemove(frame.Id, out _);
            }
        }

        public void Dispose() => Fail(null);

        private async Task ReadLoopAsync(TimeSpan? idleTimeout)
        {
            try
            {
                var prefix = new byte[4];
                while (true)
                {
                    using (var idle = idleTimeout.HasValue && idleTimeout.Value < TimeSpan.FromDays(24)
                               ? new CancellationTokenSource(idleTimeout.Value)
                               : new CancellationTokenSource())
                    {
                        if (!await ReadExactlyAsync(prefix, idle.Token).ConfigureAwait(false))
                        {
                            Fail(null);
                            return;
                        }
                    }
                    var length = BitConverter.ToInt32(prefix, 0);
                    if (length < 0 || length > _maxMessageSize)
                    {
                        throw new QuotaExceededException($"The maximum message size quota for incoming messages ({_maxMessageSize}) has been exceeded.");
                    }
                    var payload = new byte[length];
                    if (!await ReadExactlyAsync(payload, CancellationToken.None).ConfigureAwait(false))
                    {
                        throw new IOException("The pipe has been ended.");
                    }
                    var frame = Frame.FromBytes(payload);
                    if (frame.Kind == FrameKind.Reply || frame.Kind == FrameKind.Fault)
                    {
                        if (_pending.TryRemove(frame.Id, out var waiting))
                        {
                            waiting.TrySetResult(frame);
                        }
                    }
                    else
                    {
                        _requests.Writer.TryWrite(frame);
                    }
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private async Task PumpAsync()
        {
            await foreach (var request in _requests.Reader.ReadAllAsync().ConfigureAwait(false))
            {
                var handler = RequestHandler;
                if (handler == null)
                {
                    continue;
                }
                if (Sequential)
                {
                    await handler(request).ConfigureAwait(false);
                }
                else
                {
                    _ = Task.Run(() => handler(request));
                }
            }
        }

        private async Task<bool> ReadExactlyAsync(byte[] buffer, CancellationToken token)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = await _stream.ReadAsync(buffer.AsMemory(read), token).ConfigureAwait(false);
                if (count == 0)
                {
                    if (read == 0)
                    {
                        return false;
                    }
                    throw new IOException("The pipe has been ended.");
                }
                read += count;
            }
            return true;
        }

        private void Fail(Exception reason)
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
            {
                return;
            }
            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // Already gone.
            }
            _stream.Dispose();
            _requests.Writer.TryComplete();
            foreach (var waiting in _pending.Values)
            {
                waiting.TrySetException(Broken(reason));
            }
            Closed?.Invoke(reason);
        }

        private CommunicationException Broken(Exception reason)
        {
            var inner = Address.Scheme == "net.pipe" ? new IO.PipeException("The pipe has been ended.", reason) : reason;
            return new CommunicationException($"The socket connection to {Address} was aborted, or the other side closed the session.", inner);
        }
    }
}
