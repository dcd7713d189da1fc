/*
 * Client entry point that starts remote access when constructed and forwards host, zone, farm,
 * event and table/record requests to the RassWrapper native layer. Messages it creates are
 * RemoteAccessMessageImpl instances wrapped in the public Message type, subsystem access objects
 * come from SubSystemInterfaceAttribute, and system services come from the RemoteAccessFactory
 * singleton. The local host record is cached after its first lookup. Table, record and
 * attribute-set operations hand out raw handles that callers must release with the matching Close
 * methods. IMARemoteAccessHub builds a hub on the same factory.
 */
using System;
using System.Collections.Generic;
using Obrotro.IMA.Framework;
using Obrotro.IMA.RemoteAccessClient.FrameworkImpl;

namespace Obrotro.IMA.RemoteAccessClient
{
    public sealed class IMARemoteAccessClient : IMAClient
    {
        /// <summary>
        /// Null until the first GetThisHost call; afterwards it is never refreshed.
        /// </summary>
        private HostRecord thisHost;

        public IMARemoteAccessClient()
        {
            // Passes no server name to the remote access setup.
            RassWrapper.InitiateRemoteAccess(null);
        }

        public IMARemoteAccessClient(string server)
        {
            // The given server name is passed through unchanged to start remote access.
            RassWrapper.InitiateRemoteAccess(server);
        }

        public override SystemServiceRegistrar SystemServices
        {
            get { return RemoteAccessFactory.Instance.ServiceRegistrar; }
        }

        public override Message CreateMessage(MessageCode messageCode, ushort version)
        {
            // The transport message carries the code and version, and is then wrapped in the
            // public Message type.
            return new Message(new RemoteAccessMessageImpl(messageCode, version), (ushort)48);
        }

        public override object GetSAL(Type type)
        {
            // These overloads pass this client along so the returned object sends through it,
            // optionally targeting destHost.
            return SubSystemInterfaceAttribute.GetSAL(type, this);
        }

        public override object GetSAL(Type type, HostId destHost)
        {
            return SubSystemInterfaceAttribute.GetSAL(type, this, destHost);
        }

        public override T GetSAL<T>()
        {
            return SubSystemInterfaceAttribute.GetSAL<T>(this);
        }

        public override T GetSAL<T>(HostId destHost)
        {
            return SubSystemInterfaceAttribute.GetSAL<T>(this, destHost);
        }

        public override HostRecord GetThisHost()
        {
            if (thisHost == null)
            {
                // Fetched only once; later calls return the same record object.
                thisHost = RassWrapper.GetLocalHostRecord();
            }
            return thisHost;
        }

        public override HostRecord GetHost(string serverName)
        {
            return RassWrapper.GetHostRecordByName(serverName);
        }

        public override HostRecord GetHost(HostId hostId)
        {
            return RassWrapper.GetHostRecordById(hostId);
        }

        public override HostRecord[] EnumerateAllHosts(bool useLHC)
        {
            // LHC can't be supported in the remote case; 
            // we don't return false or throw an exception
            // because throwing an exception in this method would cause 
            // other parts of our code (specifically DiscoverNode) to break
            // so we compromise by returning incomplete results 
            // when useLHC is true
 

            IList<HostRecord> resultList = new List<HostRecord>();
            // The useLHC flag is ignored; hosts are gathered zone by zone, so two zones with 3 and
            // 2 hosts yield 5 records, the first zone's hosts first.
            string[] zones = EnumerateZones();
            foreach(var zone in zones)
            {
                HostRecord[] hosts = EnumerateZoneHosts(zone);
                foreach( var host in hosts)
                {
                    resultList.Add(host);
                }

            }
            // Copies the list into an array of exactly the collected count, which is empty when
            // there are no zones.
            HostRecord[] result = new HostRecord[resultList.Count];
            resultList.CopyTo(result, 0);
            return result;
        }

        public override string GetFarmName()
        {
            return RassWrapper.GetFarmName();
        }

        public override string GetThisZoneMasterName()
        {
            // Fetches the local host record again on each call instead of using the cached
            // thisHost.
            return RassWrapper.GetZoneMaster(RassWrapper.GetLocalHostRecord().ZoneName);
        }

        public override string GetZoneMasterName(string zone)
        {
            return RassWrapper.GetZoneMaster(zone);
        }

        public override string[] EnumerateZones()
        {
            return RassWrapper.EnumerateZones();
        }

        public override void ForceZoneElection(string zone)
        {
            RassWrapper.ForceElection(zone);
        }

        public override HostRecord[] EnumerateZoneHosts(string zoneName)
        {
            return RassWrapper.EnumerateHosts(zoneName);
        }

        public override HostIdAndName[] EnumerateZoneOnlineHosts(string zoneName)
        {
            return RassWrapper.EnumerateZoneOnlineHosts(zoneName);
        }

        public override EventNotificationContext RegisterForEvents(object handler)
        {
            uint eventID;
            // When the wrapper reports events are not enabled, null is returned, so callers must
            // check before using the context.
            bool eventsEnabled = RassWrapper.RegisterForEvents(handler, out eventID);
            if (eventsEnabled)
            {
                // The context keeps the event ID and handler that were registered.
                return new EventNotificationContextImpl(eventID, handler);
            }
            else
            {
                return null;
            }
        }

        public override IntPtr OpenTable(string tableName)
        {
            // The returned table handle is later passed to InsertRecord, QueryRecordByName or
            // RemoveRecordByName and closed with CloseTableHandle.
            return RassWrapper.OpenTable(tableName);
        }

        public override IntPtr CreateRecord(string recordName, uint flags, uint numberOFAttributes)
        {
            // A new record handle is filled through AddAttribute, stored with InsertRecord and
            // closed with CloseRecordHandle.
            return RassWrapper.CreateRecord(recordName, flags, numberOFAttributes);
        }

        public override void AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue)
        {
            RassWrapper.AddAttribute(recordHandle, attributeType, attributeName, attributeValue);
        }

        public override void InsertRecord(IntPtr tableHandle, IntPtr recordHandle)
        {
            RassWrapper.InsertRecord(tableHandle, recordHandle);
        }

        public override IntPtr QueryAttributes(IntPtr recordHandle)
        {
            // The attribute-set handle is read through GetFirstAttribute and GetNextAttribute and
            // released with CloseAttributeSetHandle.
            return RassWrapper.QueryAttributes(recordHandle);
        }

        /// <summary>
        /// Close the specified Attribute Set handle.
        /// </summary>
        /// <param name="attributeSetHandle">The Attribute Set handle.</param>
        public override void CloseAttributeSetHandle(IntPtr attributeSetHandle)
        {
            RassWrapper.CloseAttributeSetHandle(attributeSetHandle);
        }

        public override void GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue)
        {
            RassWrapper.GetFirstAttribute(attributeSetHandle, out attributeName, out attributeValue);
        }

        public override void GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue)
        {
            RassWrapper.GetNextAttribute(attributeSetHandle, out attributeName, out attributeValue);
        }

        /// <summary>
        /// Close the specified Record handle.
        /// </summary>
        /// <param name="recordHandle">The Record handle to be closed.</param>
        public override void CloseRecordHandle(IntPtr recordHandle)
        {
            RassWrapper.CloseRecordHandle(recordHandle);
        }

        /// <summary>
        /// Close the specified Table Handle
        /// </summary>
        /// <param name="tableHandle">The Table handle to be closed.</param>
        public override void CloseTableHandle(IntPtr tableHandle)
        {
            RassWrapper.CloseTableHandle(tableHandle);
        }

        public override IntPtr QueryRecordByName(IntPtr tableHandle, string recordName)
        {
            // Returns a record handle that goes to QueryAttributes and is closed with
            // CloseRecordHandle.
            return RassWrapper.QueryRecordByName(tableHandle, recordName);
        }

        public override void RemoveRecordByName(IntPtr tableHandle, string recordName)
        {
            RassWrapper.RemoveRecordByName(tableHandle, recordName);
        }

        public override IList<string> EnumerateTables()
        {
            // Table names come back as a list straight from the wrapper.
            return RassWrapper.EnumerateTables();
        }
    }

    /// <summary>
    /// This class represents the client side of an IMA connection.
    /// </summary>
    public class IMARemoteAccessHub : IMAHub
    {
        /// <summary>
        /// Create a new IMA client using the default connection.
        /// </summary>
        public IMARemoteAccessHub()
            : base(RemoteAccessFactory.Instance)
        {
        }
    }
}
