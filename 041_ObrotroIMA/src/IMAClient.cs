using System;
using System.Collections.Generic;


namespace Obrotro.IMA
{
    /// <summary>
    /// Base class for the IMAClient object. Allows servers and other programs
    /// to use .NET IMA.
    /// </summary>
    public abstract class IMAClient : IMessageFactory
    {
        /// <summary>
        /// The SystemServices object contains various functionality such as 
        /// signaling a crash for the Watchdog to detect or writing an event to the event log.
        /// </summary>
        public abstract SystemServiceRegistrar SystemServices { get; }

        /// <summary>
        /// Creates a message with the specified message code and version.
        /// </summary>
        /// <param name="messageCode">The code of the message to create.</param>
        /// <param name="version">The version of the message.</param>
        /// <returns>The created message.</returns>
        public abstract Message CreateMessage(MessageCode messageCode, ushort version);

        /// <summary>
        /// Gets (or creates) the System Access Layer for a specific class.
        /// </summary>
        /// <param name="type">The class of object to retrieve the SAL class.</param>
        /// <returns>The object of the class type requested. This is generally of a SAL class</returns>
        public abstract object GetSAL(Type type);

        /// <summary>
        /// Gets (or creates) the System Access Layer for a specific class. This is used to connect to the other
        /// servers running the SAL
        /// </summary>
        /// <param name="type">The class of object to retrieve the SAL class.</param>
        /// <param name="destHost">The host to retrieve the SAL object for.</param>
        /// <returns>The object of the class type requested. This is generally of a SAL class</returns>
        public abstract object GetSAL(Type type, HostId destHost);

        /// <summary>
        /// Gets (or creates) the System Access Layer for a specific class.
        /// </summary>
        /// <typeparam name="T">The type of the SAL to return</typeparam>
        /// <returns>The SAL object.</returns>
        public abstract T GetSAL<T>();

        /// <summary>
        /// Gets (or creates) the System Access Layer for a specific class. This is used to connect to the other servers
        /// running the SAL.
        /// </summary>
        /// <typeparam name="T">The type of the SAL to return</typeparam>
        /// <param name="destHost">The server to get the SAL for.</param>
        /// <returns>The SAL object.</returns>
        public abstract T GetSAL<T>(HostId destHost);

        /// <summary>
        /// Gets this servers host properties.
        /// </summary>
        /// <returns>The host properties of this server.</returns>
        public abstract HostRecord GetThisHost();

        /// <summary>
        /// Gets the host properties for a server. This can look up the host properties for other servers.
        /// </summary>
        /// <param name="serverName">The name of the server to look for.</param>
        /// <returns>The host properties including current state and zone membership.</returns>
        public abstract HostRecord GetHost(string serverName);

        /// <summary>
        /// Gets the host properties for a specific server.
        /// </summary>
        /// <param name="hostId">The unique ID of the server to look for.</param>
        /// <returns>The host record for the server. This includes current state and zone membership.</returns>
        public abstract HostRecord GetHost(HostId hostId);

        /// <summary>
        /// Enumerates all of the hosts (servers) in the farm.
        /// </summary>
        /// <param name="useLHC">True to use LHC-based member list. False to use GCS persistent global table. The latter has 
        /// to be used by plugins that get loaded into servers where LHC is not running such as CPSServer.exe.</param>
        /// <returns>A list of all server hosts in the farm.</returns>
        public abstract HostRecord[] EnumerateAllHosts(bool useLHC);

        /// <summary>
        /// Gets the name of the farm that this server is a part of.
        /// </summary>
        /// <returns>The farm name.</returns>
        public abstract string GetFarmName();

        /// <summary>
        /// Returns the name of the zone master this server has selected.
        /// </summary>
        public abstract string GetThisZoneMasterName();

        /// <summary>
        /// Queries a zone master for the specified zone.
        /// </summary>
        /// <param name="zone">Name of zone you want info about.</param>
        /// <returns>Returns the name of the zone master.</returns>
        public abstract string GetZoneMasterName(string zone);

        /// <summary>
        /// Returns a list of the zone names.
        /// </summary>
        /// <returns>List of zone names.</returns>
        public abstract string[] EnumerateZones();

        /// <summary>
        /// Forces zone master election for the specified zone.
        /// </summary>
        public abstract void ForceZoneElection(string zone);

        /// <summary>
        /// Enumerates the hosts (servers) in the specified zone.
        /// </summary>
        /// <param name="zoneName">The name of the zone to enumerate.</param>
        /// <returns>A list of host records for the servers in the specified zone.</returns>
        public abstract HostRecord[] EnumerateZoneHosts(string zoneName);

        /// <summary>
        /// Enumerates the servers in the zone which are online
        /// </summary>
        /// <param name="zoneName">Name of the zone to query.</param>
        /// <returns>The ids and names of the online servers in the zone.</returns>
        public abstract HostIdAndName[] EnumerateZoneOnlineHosts(string zoneName);

        #region Event Notification (MDP)
        /// <summary>
        /// Subscribes the given handler to event notifications and returns the context for that
        /// subscription. The handler is typed as object, so the compiler checks nothing about its
        /// shape; any requirement on what it must implement is enforced only by the implementing
        /// class. Keep the returned context, because it is the only thing this interface hands back
        /// for the registration.
        /// </summary>
        public abstract EventNotificationContext RegisterForEvents(object handler);
        #endregion

        #region Table Access (with the TI class)

        /// <summary>
        /// Opens a table containing records of a specific type.
        /// </summary>
        /// <param name="tableName">The name of the table to search</param>
        /// <returns>A handle to the table</returns>
        public abstract IntPtr OpenTable(string tableName);

        /// <summary>
        /// Creates a temporary record handle containing only a record name.
        /// </summary>
        /// <param name="recordName">The name of the record.</param>
        /// <param name="flags">The record creation flags.</param>
        /// <param name="numberOFAttributes">The number of attributes of which to allocate space.</param>
        /// <returns>A record handle</returns>
        public abstract IntPtr CreateRecord(string recordName, uint flags, uint numberOFAttributes);

        /// <summary>
        /// Adds an attribute to a temp record handle for later inserting.
        /// </summary>
        /// <param name="recordHandle">The record handle to add this attribute to</param>
        /// <param name="attributeType">The type of attribute</param>
        /// <param name="attributeName">The name of the attribute to add</param>
        /// <param name="attributeValue">The value of the attribute that is added.</param>
        public abstract void AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue);

        /// <summary>
        /// Inserts a temp record created by createrecord and inserts it into a table
        /// </summary>
        /// <param name="tableHandle">The table to insert the record into.</param>
        /// <param name="recordHandle">The handle of the record to insert</param>
        public abstract void InsertRecord(IntPtr tableHandle, IntPtr recordHandle);

        /// <summary>
        /// Queries all of the attributes of a record
        /// </summary>
        /// <param name="recordHandle">A record handle (created by queryrecordbyname or queryrecordbyuid) that points to the record to examine.</param>
        /// <returns>An attribute set handle that points to a list of attributes for this record</returns>
        public abstract IntPtr QueryAttributes(IntPtr recordHandle);

        /// <summary>
        /// Closes an attribute set handle.
        /// </summary>
        /// <param name="attributeSetHandle">The attribute set handle to close.</param>
        public abstract void CloseAttributeSetHandle(IntPtr attributeSetHandle);

        /// <summary>
        /// Gets the first attribute in an attribute set that was returned from queryattributes
        /// </summary>
        /// <param name="attributeSetHandle">The attribute set handle to access</param>
        /// <param name="attributeName">The name of the attribute that was retrieved</param>
        /// <param name="attributeValue">The value of the record attribute that was retrieved</param>
        public abstract void GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue);

        /// <summary>
        /// Gets the next attribute in an attribute set (iterative)
        /// </summary>
        /// <param name="attributeSetHandle">The attribute set handle to access</param>
        /// <param name="attributeName">The name of the attribute that was retrieved</param>
        /// <param name="attributeValue">The value of the record attribute that was retrieved</param>
        public abstract void GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue);

        /// <summary>
        /// Close a record handle.
        /// </summary>
        /// <param name="recordHandle">The record handle to close.</param>
        public abstract void CloseRecordHandle(IntPtr recordHandle);

        /// <summary>
        /// Closes a TI table handle
        /// </summary>
        /// <param name="tableHandle">The table to close.</param>
        public abstract void CloseTableHandle(IntPtr tableHandle);

        /// <summary>
        /// Gets a record handle from a table by its case-insensitive record name.
        /// </summary>
        /// <param name="tableHandle">The table to query.</param>
        /// <param name="recordName">The record name of the record to retrieve</param>
        /// <returns>A record handle that needs to be released later.</returns>
        public abstract IntPtr QueryRecordByName(IntPtr tableHandle, string recordName);

        /// <summary>
        /// Removes a record from a table by its record name.
        /// </summary>
        /// <param name="tableHandle">The table to query</param>
        /// <param name="recordName">The record name of the record to remove</param>
        public abstract void RemoveRecordByName(IntPtr tableHandle, string recordName);

        /// <summary>
        /// Enumerates the names of the current tables
        /// </summary>
        /// <returns>A list of the table names</returns>
        public abstract IList<string> EnumerateTables();

        #endregion
    }
}
