// Stand-in for the XenApp farm that the native IMA remote access client reaches: one in-process
// farm (zones, servers, a zone master per zone, generic event queues and the message ports a hub
// registers) that hands each request to the service object of its subsystem. Its entry points are
// the ones UnsafeNativeMethods64 forwards; results are IMA result codes. The other files:
// - UnsafeNativeMethods64.cs, InteropNativeMethods64.cs, NativeStructs.cs: the native entry points;
// - FarmTables.cs: the dynamic store tables;
// - FarmServices.cs, FarmServices.Accounts.cs: runtime, admin tool (administrators), worker groups;
// - FarmApplications.cs, .Apps.cs, .Folders.cs, .FileTypes.cs: common and installed applications
//   (IComApp, IMFApp), application folders, file types, launch files; FarmContent.cs: content;
// - FarmServers.cs, .ServersAndZones.cs, .Folders.cs, .Configuration.cs, .HealthMonitoring.cs,
//   .Maintenance.cs: the server subsystems (IMFSrv, IComSrv);
// - FarmSessions.cs, .Farm.cs, .Processes.cs: sessions, their processes and clients;
// - FarmAccounts.cs, .Authorities.cs: accounts and account authorities (IUser);
// - FarmFolders.cs, .RenameAndMove.cs: the folder trees and the group subsystem (IGroup);
// - FarmBrowser.cs, FarmPrinters.cs, FarmLoadManagement.cs, FarmPolicies.cs, .Resultant.cs,
//   FarmStreamedApplications.cs, FarmStreaming.cs: browser, printers, load management, policies,
//   streamed applications and their offline users, streaming sessions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.RemoteAccessClient;

namespace Obrotro.Stubs.ImaRaClient
{
    public sealed partial class ImaFarm
    {
        /// <summary>Reply timeout for a message handed to a port served in this process.</summary>
        private static readonly TimeSpan PortReplyTimeout = TimeSpan.FromSeconds(30);

        private static readonly ImaFarm current = new ImaFarm();

        private readonly object sync = new object();
        private readonly List<FarmHost> hosts = new List<FarmHost>();
        private readonly Dictionary<string, string> zoneMasters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<SubSystemId, SubSystem> services = new Dictionary<SubSystemId, SubSystem>();
        private readonly Dictionary<MessageCode, Func<MessageReader, MessageWriter, IMAResult>> rawHandlers = new Dictionary<MessageCode, Func<MessageReader, MessageWriter, IMAResult>>();
        private readonly ConcurrentDictionary<long, object> handles = new ConcurrentDictionary<long, object>();
        private readonly ConcurrentDictionary<ushort, FarmPort> ports = new ConcurrentDictionary<ushort, FarmPort>();
        private readonly ConcurrentDictionary<uint, SubSystemId> registeredServices = new ConcurrentDictionary<uint, SubSystemId>();
        private readonly ConcurrentDictionary<uint, FarmEventQueue> eventQueues = new ConcurrentDictionary<uint, FarmEventQueue>();
        private long nextHandle = 0x1000;
        private int nextQueue = 0;
        private FarmHost connected;

        /// <summary>The server whose subsystem is serving a request on this thread.</summary>
        [ThreadStatic]
        private static FarmHost servingHost;

        private ImaFarm()
        {
            // The farm name, product version and the four servers below are fixed in this stub,
            // where a real farm reports the name, version and servers it is configured with.
            FarmName = "ObrotroFarm";
            ProductVersion = "6.5";
            AddHost(1, "XA-SRV01", "Zone-A", 1);
            AddHost(2, "XA-SRV02", "Zone-A", 3);
            AddHost(3, "XA-SRV03", "Zone-B", 1);
            // This machine is a server of the farm too: the one a client reaches when it names none.
            AddHost(4, Environment.MachineName, "Zone-B", 3);
            foreach (FarmHost host in this.hosts)
            {
                if (!this.zoneMasters.ContainsKey(host.Zone))
                    this.zoneMasters[host.Zone] = host.Name;
            }
            Tables = new FarmTables(this);
            AddService(new RuntimeService(this));
            AddService(new AdminToolService(this));
            AddService(new WorkerGroupService(this));
            FarmApplications applications = new FarmApplications(this);
            AddService(new CommonApplicationService(applications));
            AddService(new InstalledApplicationService(applications));
            AddService(new ServerService(this));
            AddService(new CommonServerService(this));
            AddService(new SessionService(this));
            AddService(new UserService(this));
            AddService(new GroupService(this));
            AddService(new BrowserService(this));
            AddService(new PrinterService(this));
            AddService(new StreamedApplicationService(applications));
            AddService(new ContentService(applications));
            AddService(new LoadManagementService(this));
            AddService(new PolicyService());
            AddService(new StreamingSessionService(this));
            // The farm name goes out as a count and UTF-16 units with no terminator.
            this.rawHandlers[new MessageCode(SubSystemId.Runtime, 200)] = (reader, writer) =>
            {
                writer.Write(FarmName.Length);
                foreach (char c in FarmName)
                    writer.Write((ushort)c);
                return IMAResult.Success;
            };
        }

        /// <summary>The farm of this process.</summary>
        public static ImaFarm Current
        {
            get { return current; }
        }

        public string FarmName { get; set; }

        /// <summary>The product version every server of the farm runs.</summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// The server a request was sent to, while its subsystem serves it (requests routed
        /// explicitly carry no host of their own).
        /// </summary>
        internal static FarmHost ServingHost
        {
            get { return servingHost; }
        }

        internal FarmTables Tables { get; private set; }

        internal IList<FarmHost> Hosts
        {
            get { return this.hosts; }
        }

        internal FarmHost ConnectedHost
        {
            get { return this.connected; }
        }

        internal int ZoneCount
        {
            get { lock (this.sync) return this.zoneMasters.Count; }
        }

        /// <summary>
        /// Sends a notification event to every queue subscribed to it.
        /// </summary>
        public void PostEvent(SubSystemId source, ushort eventId, byte[] data)
        {
            foreach (FarmEventQueue queue in this.eventQueues.Values)
            {
                if (queue.Wants(source, eventId))
                    queue.Post(new FarmEvent { Source = source, EventId = eventId, Data = data ?? new byte[0] });
            }
        }

        private void AddHost(uint id, string name, string zone, byte ranking)
        {
            this.hosts.Add(new FarmHost { Id = id, Name = name, Zone = zone, Port = 2512, AdminPort = 2513, Ranking = ranking, Version = 1, Online = true,
                Address = "192.0.2." + (10 + id), DnsDomain = "obrotro.test", InstallDate = new DateTime(2026, 1, 5, 9, 0, 0, DateTimeKind.Utc).AddDays(id) });
        }

        /// <summary>The service object that serves a subsystem, for the calls one subsystem answers from another's objects.</summary>
        internal T Service<T>(SubSystemId id) where T : SubSystem
        {
            return (T)this.services[id];
        }

        private void AddService(SubSystem service)
        {
            foreach (Type contract in service.GetType().GetInterfaces())
            {
                SubSystemInterfaceAttribute attribute = SubSystemInterfaceAttribute.GetCustomAttribute(contract);
                if (attribute != null)
                    this.services[attribute.SubSystemId] = service;
            }
        }

        #region connection

        internal int Initiate(string serverName)
        {
            lock (this.sync)
            {
                // No server name means this machine's own server.
                FarmHost host = FindHost(String.IsNullOrEmpty(serverName) ? Environment.MachineName : serverName);
                if (host == null || !host.Online)
                    return IMAResult.DestinationUnreachable.Value;
                this.connected = host;
                return IMAResult.Success.Value;
            }
        }

        internal int Uninitiate()
        {
            lock (this.sync)
            {
                this.connected = null;
                return IMAResult.Success.Value;
            }
        }

        internal FarmHost HostForBinding(IntPtr binding)
        {
            // A binding of -1 is the server the client is connected to.
            return binding == new IntPtr(-1) ? this.connected : Handle<FarmHost>(binding);
        }

        internal FarmHost HostForId(HostId id)
        {
            lock (this.sync)
            {
                if (this.connected == null)
                    return null;
                if (id == HostId.Local || id == HostId.Best || id == HostId.Unknown)
                    return this.connected;
                if (id == HostId.ZoneMaster)
                    return FindHost(this.zoneMasters[this.connected.Zone]);
                foreach (FarmHost host in this.hosts)
                {
                    if (host.Id == id.Value)
                        return host;
                }
                return null;
            }
        }

        internal FarmHost HostForName(string name)
        {
            lock (this.sync)
            {
                return FindHost(name);
            }
        }

        private FarmHost FindHost(string name)
        {
            foreach (FarmHost host in this.hosts)
            {
                if (String.Equals(host.Name, name, StringComparison.OrdinalIgnoreCase))
                    return host;
            }
            return null;
        }

        #endregion

        #region messages

        internal int CreateMessage(ushort sourcePort, MessageCode code, ushort version, IntPtr source, uint size, FarmMessage requestOf, out IntPtr handle, out IntPtr data)
        {
            FarmMessage message = new FarmMessage { Code = code, Version = version, SourcePort = sourcePort, Size = size, RequestOf = requestOf };
            message.Data = Marshal.AllocHGlobal((int)Math.Max(size, 1));
            if (source != IntPtr.Zero && size > 0)
            {
                byte[] copy = new byte[size];
                Marshal.Copy(source, copy, 0, (int)size);
                Marshal.Copy(copy, 0, message.Data, (int)size);
            }
            handle = NewHandle(message);
            data = message.Data;
            return IMAResult.Success.Value;
        }

        internal int CreateReply(IntPtr sourceMessage, ushort version, IntPtr source, uint size, out IntPtr handle, out IntPtr data)
        {
            FarmMessage request = Handle<FarmMessage>(sourceMessage);
            if (request == null)
            {
                handle = data = IntPtr.Zero;
                return IMAResult.InvalidArgument.Value;
            }
            return CreateMessage(request.SourcePort, request.Code.AsReply(), version, source, size, request, out handle, out data);
        }

        internal int DeleteMessage(IntPtr handle)
        {
            FarmMessage message = Take<FarmMessage>(handle);
            if (message == null)
                return IMAResult.InvalidArgument.Value;
            message.Free();
            return IMAResult.Success.Value;
        }

        internal int GetMessageCode(IntPtr handle, out MessageCode code, out ushort version)
        {
            FarmMessage message = Handle<FarmMessage>(handle);
            code = message == null ? default(MessageCode) : message.Code;
            version = message == null ? (ushort)0 : message.Version;
            return message == null ? IMAResult.InvalidArgument.Value : IMAResult.Success.Value;
        }

        internal int SetMessageFlags(IntPtr handle, uint flags)
        {
            FarmMessage message = Handle<FarmMessage>(handle);
            if (message == null)
                return IMAResult.InvalidArgument.Value;
            message.Flags = flags;
            return IMAResult.Success.Value;
        }

        internal int GetMessageFlags(IntPtr handle, out uint flags)
        {
            FarmMessage message = Handle<FarmMessage>(handle);
            flags = message == null ? 0 : message.Flags;
            return message == null ? IMAResult.InvalidArgument.Value : IMAResult.Success.Value;
        }

        internal ushort PortForService(uint serviceId)
        {
            SubSystemId registered;
            if (this.registeredServices.TryGetValue(serviceId, out registered))
                return (ushort)registered;
            return (ushort)(serviceId >> 16);
        }

        /// <summary>
        /// Sends a request (which the send consumes) to a port on target and, when wanted, hands
        /// back the reply as a new message whose payload the caller copies.
        /// </summary>
        internal int Send(IntPtr requestHandle, FarmHost target, ushort destPort, bool wantReply, out IntPtr replyHandle, out IntPtr replyData, out uint replySize)
        {
            replyHandle = replyData = IntPtr.Zero;
            replySize = 0;
            FarmMessage request = Take<FarmMessage>(requestHandle);
            if (request == null)
                return IMAResult.InvalidArgument.Value;
            byte[] payload = request.Copy();
            request.Free();
            if (this.connected == null)
                return IMAResult.DestinationUnreachable.Value;
            if (target == null || !target.Online)
                return IMAResult.DestinationUnreachable.Value;

            MessageCode replyCode;
            ushort replyVersion;
            byte[] reply;
            int result = Deliver(request.Code, request.Version, request.SourcePort, payload, target, destPort, out replyCode, out replyVersion, out reply);
            if (result < 0 || !wantReply)
                return result;
            IntPtr data;
            CreateMessage(destPort, replyCode, replyVersion, IntPtr.Zero, (uint)reply.Length, null, out replyHandle, out data);
            Marshal.Copy(reply, 0, data, reply.Length);
            replyData = data;
            replySize = (uint)reply.Length;
            return IMAResult.Success.Value;
        }

        private int Deliver(MessageCode code, ushort version, ushort sourcePort, byte[] payload, FarmHost target, ushort destPort,
            out MessageCode replyCode, out ushort replyVersion, out byte[] reply)
        {
            replyCode = code.AsReply();
            replyVersion = 1;
            reply = null;

            FarmPort port;
            if (this.ports.TryGetValue(destPort, out port))
                return port.Deliver(this, code, version, sourcePort, payload, PortReplyTimeout, out replyCode, out replyVersion, out reply);

            MemoryStream output = new MemoryStream();
            Func<MessageReader, MessageWriter, IMAResult> raw;
            if (this.rawHandlers.TryGetValue(code.AsRequest(), out raw))
            {
                raw(new MessageReader(new MemoryStream(payload)), new MessageWriter(output));
                reply = output.ToArray();
                return IMAResult.Success.Value;
            }

            SubSystem service;
            if (!this.services.TryGetValue((SubSystemId)destPort, out service))
                return IMAResult.DestinationUnreachable.Value;
            FarmHost outerHost = servingHost;
            servingHost = target;
            try
            {
                Message answer = service.HandleMessage(new Message(new BufferedMessageImpl(code, version, payload), destPort));
                if (answer == null)
                {
                    reply = new byte[0];
                    return IMAResult.Success.Value;
                }
                replyCode = answer.MessageCode;
                replyVersion = answer.Version;
                reply = answer.Impl.GetBuffer();
            }
            catch (Exception e)
            {
                // A request the farm cannot serve is answered with the error alone.
                IMAException imaError = (e as IMAException) ?? (e.InnerException as IMAException);
                IMAResult error = imaError != null ? imaError.Result : IMAResult.Failure;
                new MessageWriter(output).Write(error);
                reply = output.ToArray();
            }
            finally
            {
                servingHost = outerHost;
            }
            return IMAResult.Success.Value;
        }

        internal int SendReply(IntPtr originalHandle, IntPtr replyHandle)
        {
            FarmMessage original = Handle<FarmMessage>(originalHandle);
            FarmMessage reply = Take<FarmMessage>(replyHandle);
            if (original == null || reply == null)
                return IMAResult.InvalidArgument.Value;
            byte[] payload = reply.Copy();
            reply.Free();
            if (original.ReplySlot == null || !original.ReplySlot.TrySetResult(new FarmReply { Code = reply.Code, Version = reply.Version, Payload = payload }))
                return IMAResult.InvalidArgument.Value;
            return IMAResult.Success.Value;
        }

        #endregion

        #region ports and services

        internal int CreatePort(ushort portId, out IntPtr handle)
        {
            FarmPort port = new FarmPort(portId);
            if (!this.ports.TryAdd(portId, port))
            {
                handle = IntPtr.Zero;
                return IMAResult.InvalidArgument.Value;
            }
            handle = NewHandle(port);
            return IMAResult.Success.Value;
        }

        internal int DestroyPort(ref IntPtr handle)
        {
            FarmPort port = Take<FarmPort>(handle);
            if (port == null)
                return IMAResult.InvalidArgument.Value;
            FarmPort removed;
            this.ports.TryRemove(port.PortId, out removed);
            port.Close();
            handle = IntPtr.Zero;
            return IMAResult.Success.Value;
        }

        internal int WaitForPortMessage(IntPtr portHandle, out IntPtr replyAck, out IntPtr messageHandle, out MessageCode code, out ushort version, out IntPtr data, out uint size)
        {
            replyAck = messageHandle = data = IntPtr.Zero;
            code = default(MessageCode);
            version = 0;
            size = 0;
            FarmPort port = Handle<FarmPort>(portHandle);
            if (port == null)
                return IMAResult.InvalidArgument.Value;
            FarmMessage message;
            if (!port.TryTake(TimeSpan.FromMilliseconds(500), out message))
            {
                if (!port.IsClosed)
                    return IMAResult.Timeout.Value;
                // A closed port hands out the shutdown message, which ends the receive pump.
                code = new MessageCode(SubSystemId.RemoteAccess, 2);
                return IMAResult.Success.Value;
            }
            messageHandle = NewHandle(message);
            replyAck = messageHandle;
            code = message.Code;
            version = message.Version;
            data = message.Data;
            size = message.Size;
            return IMAResult.Success.Value;
        }

        internal int AcknowledgeReply(ref IntPtr replyAck)
        {
            FarmMessage message = Take<FarmMessage>(replyAck);
            replyAck = IntPtr.Zero;
            if (message == null)
                return IMAResult.InvalidArgument.Value;
            // A request whose handler sent no reply leaves its sender with an empty answer.
            if (message.ReplySlot != null)
                message.ReplySlot.TrySetResult(null);
            message.Free();
            return IMAResult.Success.Value;
        }

        internal int RegisterService(uint serviceId, SubSystemId subSystemId)
        {
            return this.registeredServices.TryAdd(serviceId, subSystemId) ? IMAResult.Success.Value : IMAResult.InvalidArgument.Value;
        }

        internal int UnregisterService(uint serviceId, SubSystemId subSystemId)
        {
            SubSystemId registered;
            if (!this.registeredServices.TryGetValue(serviceId, out registered) || registered != subSystemId)
                return IMAResult.EntryNotFound.Value;
            this.registeredServices.TryRemove(serviceId, out registered);
            return IMAResult.Success.Value;
        }

        internal int QuerySystemService(uint interfaceId, out IntPtr pointer)
        {
            // The remote access client exports no system services of the server core.
            pointer = IntPtr.Zero;
            return IMAResult.EntryNotFound.Value;
        }

        internal int ReleaseSystemService(uint interfaceId, IntPtr pointer)
        {
            return IMAResult.InvalidArgument.Value;
        }

        #endregion

        #region hosts and zones

        internal int GetHostRecord(FarmHost host, ref HostRecordStruct record)
        {
            if (this.connected == null || host == null)
                return IMAResult.EntryNotFound.Value;
            record = ToRecord(host);
            return IMAResult.Success.Value;
        }

        internal int EnumerateHosts(string zoneName, bool onlineOnly, out IntPtr buffer, out uint count)
        {
            buffer = IntPtr.Zero;
            count = 0;
            List<FarmHost> selected = new List<FarmHost>();
            lock (this.sync)
            {
                if (zoneName.Length > 0 && !this.zoneMasters.ContainsKey(zoneName))
                    return IMAResult.EntryNotFound.Value;
                foreach (FarmHost host in this.hosts)
                {
                    if ((zoneName.Length == 0 || String.Equals(host.Zone, zoneName, StringComparison.OrdinalIgnoreCase)) && (!onlineOnly || host.Online))
                        selected.Add(host);
                }
            }
            if (onlineOnly)
            {
                int size = Marshal.SizeOf(typeof(HostIdAndNameStruct));
                buffer = Marshal.AllocHGlobal(Math.Max(size * selected.Count, 1));
                for (int i = 0; i < selected.Count; i++)
                {
                    HostIdAndNameStruct item = new HostIdAndNameStruct { HostId = selected[i].Id, HostName = selected[i].Name };
                    Marshal.StructureToPtr(item, buffer + i * size, false);
                }
            }
            else
            {
                int size = Marshal.SizeOf(typeof(HostRecordStruct));
                buffer = Marshal.AllocHGlobal(Math.Max(size * selected.Count, 1));
                for (int i = 0; i < selected.Count; i++)
                    Marshal.StructureToPtr(ToRecord(selected[i]), buffer + i * size, false);
            }
            count = (uint)selected.Count;
            return IMAResult.Success.Value;
        }

        internal int EnumerateZones(out IntPtr buffer, out uint count)
        {
            List<string> zones;
            lock (this.sync)
                zones = new List<string>(this.zoneMasters.Keys);
            int size = Marshal.SizeOf(typeof(ZoneRecordStruct));
            buffer = Marshal.AllocHGlobal(Math.Max(size * zones.Count, 1));
            for (int i = 0; i < zones.Count; i++)
                Marshal.StructureToPtr(new ZoneRecordStruct { ZoneName = zones[i] }, buffer + i * size, false);
            count = (uint)zones.Count;
            return IMAResult.Success.Value;
        }

        internal int QueryZoneMaster(string zoneName, StringBuilder hostName, uint hostNameSize, ref IntPtr binding, out uint hostId)
        {
            hostId = 0;
            lock (this.sync)
            {
                string master;
                if (!this.zoneMasters.TryGetValue(zoneName, out master))
                    return IMAResult.EntryNotFound.Value;
                if (master.Length >= hostNameSize)
                    return IMAResult.InvalidArgument.Value;
                hostName.Append(master);
                FarmHost host = FindHost(master);
                hostId = host.Id;
                binding = NewHandle(host);
                return IMAResult.Success.Value;
            }
        }

        /// <summary>
        /// Elects the online server with the best (lowest) ranking, ties going to the lowest id.
        /// </summary>
        internal int ForceElection(string zoneName)
        {
            lock (this.sync)
            {
                if (!this.zoneMasters.ContainsKey(zoneName))
                    return IMAResult.EntryNotFound.Value;
                FarmHost best = null;
                foreach (FarmHost host in this.hosts)
                {
                    if (!host.Online || !String.Equals(host.Zone, zoneName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (best == null || host.Ranking < best.Ranking || (host.Ranking == best.Ranking && host.Id < best.Id))
                        best = host;
                }
                if (best == null)
                    return IMAResult.DestinationUnreachable.Value;
                this.zoneMasters[zoneName] = best.Name;
                return IMAResult.Success.Value;
            }
        }

        internal string ZoneMaster(string zoneName)
        {
            lock (this.sync)
            {
                string master;
                return this.zoneMasters.TryGetValue(zoneName, out master) ? master : null;
            }
        }

        /// <summary>
        /// The administrator type and farm privileges of the calling user, the privileges written
        /// to a caller-owned buffer of arraySize entries. A user who is no administrator has no
        /// entry.
        /// </summary>
        internal int IsUserAdmin(out uint userType, uint arraySize, out uint privilegeCount, IntPtr privileges)
        {
            userType = privilegeCount = 0;
            if (this.connected == null)
                return IMAResult.DestinationUnreachable.Value;
            ImaAdminEnumInfo admin = ((AdminToolService)this.services[SubSystemId.AdminTool]).CurrentAdmin();
            if (admin == null)
                return IMAResult.EntryNotFound.Value;
            uint[] granted = admin.User.Info.Privileges ?? new uint[0];
            if (granted.Length > arraySize)
                return IMAResult.InvalidArgument.Value;
            for (int i = 0; i < granted.Length; i++)
                Marshal.WriteInt32(privileges, i * 4, unchecked((int)granted[i]));
            userType = admin.User.Info.UserType;
            privilegeCount = (uint)granted.Length;
            return IMAResult.Success.Value;
        }

        internal int GetFarmName(StringBuilder farmName)
        {
            if (this.connected == null)
                return IMAResult.DestinationUnreachable.Value;
            farmName.Append(FarmName);
            return IMAResult.Success.Value;
        }

        private static HostRecordStruct ToRecord(FarmHost host)
        {
            return new HostRecordStruct
            {
                SizeOfHostRecord = (uint)Marshal.SizeOf(typeof(HostRecordStruct)),
                HostName = host.Name,
                ZoneName = host.Zone,
                Port = host.Port,
                AdminPort = host.AdminPort,
                HostId = host.Id,
                MasterRanking = host.Ranking,
                MasterVersion = host.Version,
            };
        }

        #endregion

        #region events

        internal int CreateEventQueue(SubscribeArrayEntry[] entries, uint count, uint maxEvents, out uint handle)
        {
            if (entries == null || count > entries.Length)
            {
                handle = 0;
                return IMAResult.InvalidArgument.Value;
            }
            handle = (uint)Interlocked.Increment(ref this.nextQueue);
            SubscribeArrayEntry[] subscriptions = new SubscribeArrayEntry[count];
            Array.Copy(entries, subscriptions, count);
            this.eventQueues[handle] = new FarmEventQueue(subscriptions, (int)Math.Max(maxEvents, 1));
            return IMAResult.Success.Value;
        }

        internal int WaitEventQueue(uint handle, uint timeout, out ushort subsysId, out ushort eventId, out uint size, out IntPtr data)
        {
            subsysId = eventId = 0;
            size = 0;
            data = IntPtr.Zero;
            FarmEventQueue queue;
            if (!this.eventQueues.TryGetValue(handle, out queue))
                return IMAResult.InvalidArgument.Value;
            FarmEvent item;
            if (!queue.TryTake((int)timeout, out item))
                return queue.IsClosed ? IMAResult.InvalidArgument.Value : IMAResult.Timeout.Value;
            subsysId = (ushort)item.Source;
            eventId = item.EventId;
            size = (uint)item.Data.Length;
            data = Marshal.AllocHGlobal(Math.Max(item.Data.Length, 1));
            Marshal.Copy(item.Data, 0, data, item.Data.Length);
            return IMAResult.Success.Value;
        }

        internal int DeleteEventQueue(uint handle)
        {
            FarmEventQueue queue;
            if (!this.eventQueues.TryRemove(handle, out queue))
                return IMAResult.InvalidArgument.Value;
            queue.Close();
            return IMAResult.Success.Value;
        }

        #endregion

        #region handles

        internal IntPtr NewHandle(object value)
        {
            long id = Interlocked.Increment(ref this.nextHandle);
            this.handles[id] = value;
            return new IntPtr(id);
        }

        internal T Handle<T>(IntPtr handle) where T : class
        {
            object value;
            return this.handles.TryGetValue(handle.ToInt64(), out value) ? value as T : null;
        }

        internal T Take<T>(IntPtr handle) where T : class
        {
            object value;
            if (!this.handles.TryGetValue(handle.ToInt64(), out value) || !(value is T))
                return null;
            this.handles.TryRemove(handle.ToInt64(), out value);
            return (T)value;
        }

        #endregion
    }

    internal sealed class FarmHost
    {
        public uint Id;
        public string Name;
        public string Zone;
        public ushort Port;
        public ushort AdminPort;
        public byte Ranking;
        public byte Version;
        public bool Online;
        public string Address;
        public string DnsDomain;
        public DateTime InstallDate;

        /// <summary>The server's UID: its host id, the server object type and the host id.</summary>
        public ulong Uid
        {
            get { return new UID((ushort)Id, ImaUtil.ImaObjectMFServer, Id).Value; }
        }
    }

    internal sealed class FarmMessage
    {
        public MessageCode Code;
        public ushort Version;
        public ushort SourcePort;
        public uint Flags;
        public IntPtr Data;
        public uint Size;
        public FarmMessage RequestOf;
        public System.Threading.Tasks.TaskCompletionSource<FarmReply> ReplySlot;

        public byte[] Copy()
        {
            byte[] copy = new byte[Size];
            if (Size > 0)
                Marshal.Copy(Data, copy, 0, (int)Size);
            return copy;
        }

        public void Free()
        {
            IntPtr data = Interlocked.Exchange(ref Data, IntPtr.Zero);
            if (data != IntPtr.Zero)
                Marshal.FreeHGlobal(data);
        }
    }

    internal sealed class FarmReply
    {
        public MessageCode Code;
        public ushort Version;
        public byte[] Payload;
    }

    /// <summary>
    /// A port registered by a hub in this process: requests queue up until its pump takes them,
    /// and the sender waits for the reply the pump's handler sends.
    /// </summary>
    internal sealed class FarmPort
    {
        private readonly BlockingCollection<FarmMessage> queue = new BlockingCollection<FarmMessage>();

        public FarmPort(ushort portId)
        {
            PortId = portId;
        }

        public ushort PortId { get; private set; }

        public bool IsClosed
        {
            get { return this.queue.IsAddingCompleted; }
        }

        public int Deliver(ImaFarm farm, MessageCode code, ushort version, ushort sourcePort, byte[] payload, TimeSpan timeout,
            out MessageCode replyCode, out ushort replyVersion, out byte[] reply)
        {
            replyCode = code.AsReply();
            replyVersion = 1;
            reply = null;
            FarmMessage message = new FarmMessage { Code = code, Version = version, SourcePort = sourcePort, Size = (uint)payload.Length };
            message.Data = Marshal.AllocHGlobal(Math.Max(payload.Length, 1));
            Marshal.Copy(payload, 0, message.Data, payload.Length);
            message.ReplySlot = new System.Threading.Tasks.TaskCompletionSource<FarmReply>();
            try
            {
                this.queue.Add(message);
            }
            catch (InvalidOperationException)
            {
                message.Free();
                return IMAResult.DestinationUnreachable.Value;
            }
            if (!message.ReplySlot.Task.Wait(timeout))
                return IMAResult.Timeout.Value;
            FarmReply answer = message.ReplySlot.Task.Result;
            if (answer == null)
                return IMAResult.Failure.Value;
            replyCode = answer.Code;
            replyVersion = answer.Version;
            reply = answer.Payload;
            return IMAResult.Success.Value;
        }

        public bool TryTake(TimeSpan timeout, out FarmMessage message)
        {
            return this.queue.TryTake(out message, timeout);
        }

        public void Close()
        {
            this.queue.CompleteAdding();
        }
    }

    internal sealed class FarmEvent
    {
        public SubSystemId Source;
        public ushort EventId;
        public byte[] Data;
    }

    /// <summary>
    /// A generic event queue; when full, the oldest event is dropped for a new one.
    /// </summary>
    internal sealed class FarmEventQueue
    {
        private readonly SubscribeArrayEntry[] subscriptions;
        private readonly int capacity;
        private readonly BlockingCollection<FarmEvent> events = new BlockingCollection<FarmEvent>();

        public FarmEventQueue(SubscribeArrayEntry[] subscriptions, int capacity)
        {
            this.subscriptions = subscriptions;
            this.capacity = capacity;
        }

        public bool IsClosed
        {
            get { return this.events.IsAddingCompleted; }
        }

        public bool Wants(SubSystemId source, ushort eventId)
        {
            foreach (SubscribeArrayEntry entry in this.subscriptions)
            {
                if (entry.SubsysId == (ushort)source && entry.EventId == eventId)
                    return true;
            }
            return false;
        }

        public void Post(FarmEvent item)
        {
            FarmEvent dropped;
            while (this.events.Count >= this.capacity && this.events.TryTake(out dropped))
            {
            }
            try
            {
                this.events.Add(item);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public bool TryTake(int timeoutMilliseconds, out FarmEvent item)
        {
            return this.events.TryTake(out item, timeoutMilliseconds);
        }

        public void Close()
        {
            this.events.CompleteAdding();
        }
    }
}
