using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace Obrotro.IMA.PersistentStore
{
    ///<summary>
    ///  <para>Provides an in-memory representation of a LDAP directory entry in the data store.</para>
    ///</summary>
    ///  <remarks>
    ///  <para>This is used to modify to append or change the attriutes for that entry.  Either the UID (unique identifier) or DN (distinguished name) of the entry can be specified to identify (address) the entry in the data store. Attributes are mapped as a dictionary element. To read attribute values use IDictionary<string, DirectoryAttribute>. To write attribute values, use the individual DirectoryAttribute objects returned by reading the dictionary.</para>
    ///  <para>This class is a base class for the classes defining schema entries. That is, each schema entry in the modeled in the data store is associated with a class. For example, the CPSMachineRegistrationEntry class defines the structure of an IMA directory entry with the class name 'machineregentry'. This entry is used to record information about a Presentation Server known to the farm.</para>
    ///</remarks>
    ///<example>
    /// <code>
    /// // To read a directory entry
    /// UID uid;
    /// 
    /// DirectoryEntry entry1 = new DirectoryEntry();
    /// entry1.UID = uid;
    /// entry1.Sync (true);   // only attributes are updated
    /// Console.WriteLine("Class of the entry is: '{0}'", entry1.ObjectClass);
    /// foreach (DirectoryAttribute a in entry1.Attributes.Values) {
    ///   Console.WriteLine("Attribute: {0}", a.Name);
    /// }
    /// // read the 'launchTimes' attribute
    /// DirectoryAttribute attr = entry1.Attributes["ATTRIBUTE-launchTimes"];
    /// for (int i=0; i<attr.ValueCount; i++) {
    ///   Console.WriteLine("  --  {0}", attr.Values[i]);
    /// }
    /// 
    /// // To write a directory entry:
    /// 
    /// UID uid;
    /// 
    /// DirectoryEntry entry = new DirectoryEntry();
    /// entry.UID = uid;
    /// entry.Sync (true);
    /// entry.Attributes["ATTRIBUTE-launchTimes"].Values.Add(System.DateTime.Now);
    /// entry.Update(true);
    /// </code>
    /// </example>
    ///<seealso>Obrotro.IMA.PersistentStore.DirectoryContext</seealso>
    ///<seealso>Obrotro.IMA.PersistentStore.DirectoryAttribute</seealso>
    ///<seealso>Obrotro.IMA.PersistentStore.DirectoryAttributeType</seealso>
    ///<seealso>Obrotro.IMA.Schema.ObrotroSchema</seealso>
    public class DirectoryEntry
    {
        /// <summary>Attribute name that specifies entry's UID</summary>
        public const string AttrUID			= "ATTRIBUTE-uid";
        /// <summary>Attribute name that specifies entry's DN</summary>
        public const string AttrDN			= "ATTRIBUTE-imadn";
        /// <summary>Attribute name that specifies entry's Context Id</summary>
        public const string AttrContextID	= "ATTRIBUTE-contextID";
        /// <summary>Attribute name that specifies entry's Update Count</summary>
        public const string AttrUpdateCount = "ATTRIBUTE-updateCount";

        /// <summary>Attribute name that specifies entry's Class definition</summary>
        public const string AttrClassType   = "IMAClassType";
        /// <summary>Attribute name that specifies entry's Class type</summary>
        public const string AttrClassDef    = "classdefine";
        /// <summary>Attribute name that is for inheritance.</summary>
        public const string AttrSuper       = "super";
        /// <summary>Attribute name that specifies Sub System Id</summary>
        public const string AttrSubSystemID = "ssid";
        /// <summary>Attribute name that specifies if class is allowed in a Local Host Cache</summary>
        public const string AttrDefLocal    = "defaultlocal";
        /// <summary>Attribute name that specifies indexed attributes</summary>
        public const string AttrIndexOn     = "indexon";

        /// <summary>Context id of the root Dir Entry (farm)</summary>
        public const uint RootContextId = 1;

        /// <summary>Mode for LDAP search which treats the search entry's dn as a true LDAP dn</summary>
        internal const byte LDAP_TRUE_DN = 0;
        /// <summary>Mode for LDAP search which treats the search entry's dn as a dn known by sharing a common name as a common attribute assigned to the entry.</summary>
        internal const byte LDAP_NAME_BY_UID = 1;
        /// <summary>Mode for LDAP search which treats the search entry's dn as a unique identifier</summary>
        internal const byte LDAP_NO_UID = 2;

        /// <summary>
        /// Null until a constructor or AttachToStore sets it; Sync, TrySync, Update and Add throw
        /// InvalidOperationException while it is null.
        /// </summary>
        internal DirectoryContext directoryContext;
        /// <summary>
        /// Holds every attribute, including the UID, DN, context id and update count that the
        /// properties below read and write.
        /// </summary>
        private Dictionary<string, DirectoryAttribute> attributes;

        private uint nodeId;
        private uint changeId;
        private byte version;
        private string objectClass;

        ///<summary>
        ///Initializes a new instance of the DirectoryEntry class.
        ///</summary>
        public DirectoryEntry()
        {
            objectClass = "";
            attributes = new Dictionary<string, DirectoryAttribute>();
        }

        ///<summary>
        ///Initializes a new instance of the DirectoryEntry class.
        ///</summary>
        public DirectoryEntry (uint cid, string dn)
        {
            objectClass = "";
            attributes = new Dictionary<string, DirectoryAttribute>();
            // Sets DN before ContextId, so both attributes exist even when empty; AddressByDN
            // still stays false until a non-empty DN is given.
            DistinguishedName = dn;
            ContextId = cid;
        }

        ///<summary>
        ///Initializes a new instance of the DirectoryEntry class.
        ///</summary>
        public DirectoryEntry(DirectoryEntry toCopy)
        {
            if (toCopy == null) {
                throw new ArgumentNullException("toCopy");
            }
            // The copy shares the source's context but gets its own attributes, built by
            // serialising the source and reading it back.
            directoryContext = toCopy.directoryContext;
            // Unpack replaces the header fields and the whole attribute dictionary, so this
            // constructor needs no separate initialisation.
            Unpack(toCopy.ToByteArray());
        }

        /// <summary>Intialize entry with given context id, DN, and data read from store.</summary>
        /// <remarks>No context is attached to the entry.</remarks>
        internal DirectoryEntry (uint cid, string dn, byte[] data)
        {
            attributes = new Dictionary<string, DirectoryAttribute>();
            ContextId = cid;
            DistinguishedName = dn;
            // Unpack builds a new dictionary, so the context id and DN set above are lost unless
            // the data itself carries them.
            Unpack(data);
        }

        /// <summary>Initialize entry with directory context and target UID.</summary>
        /// <remarks>The entry is filled with data with the given UID.</remarks>
        internal DirectoryEntry (DirectoryContext ctxt, UID uid, bool readFromCache)
        {
            attributes = new Dictionary<string, DirectoryAttribute>();
            directoryContext = ctxt;
            // UID is set while DN is empty, so the Sync below addresses the entry by UID.
            this.UID = uid;
            DistinguishedName = "";
            // Throws IMAException if the store read fails, so the constructor never hands back a
            // half-read entry.
            Sync (readFromCache);
        }

        /// <summary>Initialize entry with directory context, DN and context id, and read attributes from store.</summary>
        /// <remarks>The entry is filled with data with the given context id and dn identifier.</remarks>
        internal DirectoryEntry (DirectoryContext ctxt, uint cid, string dn, bool readFromCache)
        {
            attributes = new Dictionary<string, DirectoryAttribute>();
            directoryContext = ctxt;
            ContextId = cid;
            DistinguishedName = dn;
            // With a non-empty DN and a non-zero cid the read goes by DN; otherwise it falls back
            // to UID, which is null here.
            Sync (readFromCache);
        }

        /// <summary>Returns byte array of the entry.</summary>
        /// <remarks>Marshals the entry into the correct byte array representation.</remarks>
        public byte[] ToByteArray()
        {
            MemoryStream stream = new MemoryStream ();
            MessageWriter writer = new MessageWriter (stream);
            Write(writer);

            // GetBuffer returns the whole backing buffer, which may be longer than the data, so
            // only stream.Length bytes are copied.
            byte[] data = new byte[stream.Length];
            Array.Copy (stream.GetBuffer(), data, data.Length);

            return data;
        }

        /// <summary>Returns byte array of the entry.</summary>
        /// <remarks>Marshals the entry into the correct byte array representation.</remarks>
        public byte[] ToByteArray(ModificationOperation op)
        {
            MemoryStream stream = new MemoryStream ();
            MessageWriter writer = new MessageWriter (stream);
            Write(writer, op);

            byte[] data = new byte[stream.Length];
            Array.Copy (stream.GetBuffer(), data, data.Length);

            return data;
        }

        ///<summary>
        ///Gets the collection of attributes comprising the entry.
        ///</summary>
        public IDictionary<string, DirectoryAttribute> Attributes
        {
            get {
                return attributes;
            }
        }

        ///<summary>
        ///Gets or sets the class name of the directory entry.
        ///</summary>
        public string ObjectClass
        {
            get {
                return objectClass;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException ("value", "ObjectClass must be non-null");
                }
                objectClass = value;
            }
        }

        /// <summary>Get or set the node id of the entry (server that manages the entry).</summary>
        public uint NodeId
        {
            get {
                return nodeId;
            }
            set {
                nodeId = value;
            }
        }

        /// <summary>Get the change id of the entry (change counter).</summary>
        public uint ChangeId
        {
            get {
                return changeId;
            }
        }

        /// <summary>Get or set the version of the entry.</summary>
        public byte Version
        {
            get {
                return version;
            }
            set {
                version = value;
            }
        }

        ///<summary>
        ///Gets or sets the context identifier for this entry.
        ///</summary>
        public uint ContextId
        {
            get {
                // Defaults to 0 when the attribute is missing; a context id of 0 turns off DN
                // addressing.
                return SafeGetAttributeValue (AttrContextID, 0U);
            }
            set {
                // Overwrites the value of an existing attribute in place, so its stored type is
                // kept rather than replaced by UInt32.
                SafeSetAttributeValue (AttrContextID, DirectoryAttributeType.UInt32, value);
            }
        }

        ///<summary>
        ///Gets or sets the distinguished name of the directory entry.
        ///</summary>
        public string DistinguishedName
        {
            get {
                return SafeGetAttributeValue (AttrDN, "");
            }
            set {
                SafeSetAttributeValue (AttrDN, DirectoryAttributeType.String, value);
            }
        }

        ///<summary>
        ///Gets the UID for this entry. Unique identifier.
        ///</summary>
        public UID UID
        {
            get {
                return SafeGetAttributeValue (AttrUID, UID.Null);
            }
            set {
                SafeSetAttributeValue (AttrUID, DirectoryAttributeType.UID, value);
            }
        }

        ///<summary>
        ///Gets the number of times the entry was modified. Modification counter.
        ///</summary>
        public uint UpdateCount
        {
            get {
                return SafeGetAttributeValue (AttrUpdateCount, 0U);
            }
            set {
                SafeSetAttributeValue (AttrUpdateCount, DirectoryAttributeType.UInt32, value);
            }
        }
        ///<summary>
        ///Updates entry with content in the Persistent Store.
        ///</summary>
        ///<param name="readFromCache">True = read entry from cache if PS, cache is unavailable; false =  always read the entry from PS</param> 
        ///<exception cref="Obrotro.IMA.IMAException">For all the Persistent Store operations</exception>
        public void Sync (bool readFromCache)
        {
            IMAResult result = TrySync (readFromCache);
            IMAException.ThrowIfError (result);
        }

        ///<summary>
        ///Updates entry with content in the Persistent Store.
        ///</summary>
        ///<param name="readFromCache">True = read entry from cache if PS, cache is unavailable; false =  always read the entry from PS</param> 
        public IMAResult TrySync (bool readFromCache)
        {
            if (directoryContext == null) {
                throw new InvalidOperationException("This entry is not attached to Persistent Store");
            }

            byte[] data;
            IMAResult result;
            if (AddressByDN) {
                result = directoryContext.Store.ReadEntry (DistinguishedName, out data, ContextId, readFromCache);
            }
            else {
                result = directoryContext.Store.ReadEntry ((ulong)UID, out data, readFromCache);
            }
            if (!result.IsError) {
                // Replaces every attribute, so local edits not yet sent with Update are discarded.
                Unpack (data);
            }
            return result;
        }

        ///<summary>Updates entry in both memory and PS.</summary>
        ///<param name="notifySubscribers">Set to true to inform Persistent Store of the new (changed) value(s) for an entry</param>
        ///<exception cref="Obrotro.IMA.IMAException">For all the Persistent Store operations</exception>
        public void Update(bool notifySubscribers)
        {
            if (directoryContext == null) {
                throw new InvalidOperationException("This entry is not attached to Persistent Store");
            }

            // Must come before serialising: it adds the attributes the class schema declares but
            // the entry lacks, and marks the indexed ones.
            EstablishObjectClassAttributes();
            byte[] data = ToByteArray(ModificationOperation.Replace);
            // The store takes the notify flag as 1 or 0, not as a bool.
            UInt32 iobjectChange = (notifySubscribers == true ? 1 : (uint)0);

            IMAResult result;
            if (AddressByDN) {
                result = directoryContext.Store.UpdateEntry (DistinguishedName, ContextId, data, iobjectChange);
            } else {
                result = directoryContext.Store.UpdateEntry ((ulong)UID, data, iobjectChange);
            }

            IMAException.ThrowIfError (result);
        }

        /// <summary>Look for subordinate entries in persistent store.</summary>
        /// <remarks>Get collection of subordinate of this entry, filter only those that match
        /// the 'classfilter' parameter.  The types of objects retrieved via this operation
        /// must be either pre existing in the local cache or have at least 1 instance
        /// of object defined in local persistent store or who's parents are defined in local
        /// store.</remarks>
        /// <param name="scope">Search scope</param>
        /// <param name="filter">Filter criteria.  Can be very limited.</param>
        public DirectorySearchCollection Search (DirectorySearchScope scope, string filter)
        {
            // Only captures the arguments; nothing is read from the store until the collection is
            // enumerated.
            return new DirectorySearchCollection (directoryContext, ContextId, DistinguishedName, scope, filter);
        }

        /// <summary>
        /// Throws if no context is attached, because the class definition comes from the context's
        /// cache.
        /// </summary>
        private void EstablishObjectClassAttributes()
        {
            DirectoryObjectClass objectClass = directoryContext.ObjectClassCache.GetObjectClass (this.objectClass);

            foreach (KeyValuePair<string,DirectoryAttributeType> kvp in objectClass.ObjectClassAttributes) {
                // Attributes already present are kept with their values and types; only missing
                // ones are added, empty.
                if (! attributes.ContainsKey(kvp.Key)) {
                    attributes.Add (kvp.Key, new DirectoryAttribute(kvp.Key, kvp.Value));
                }
            }

            DirectoryAttribute attr;
            foreach (string indexedAttr in objectClass.IndexedAttributes) {
                // Skips empty names, which Register writes as a placeholder when there are no
                // indexed attributes.
                if (indexedAttr.Length > 0 && attributes.TryGetValue(indexedAttr, out attr)) {
                    attr.Indexed = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether entry is to be addressed by DN.
        /// </summary>
        private bool AddressByDN
        {
            get {
                // DN addressing needs both a non-empty DN and a non-zero context id; otherwise the
                // UID is used.
                return (DistinguishedName != null && DistinguishedName.Length > 0 && ContextId != 0);
            }
        }

        /// <summary>Attach a directory context to the entry.</summary>
        internal void AttachToStore (DirectoryContext ctxt)
        {
            directoryContext = ctxt;
        }

        /// MARSHALLING

        internal void Unpack(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            MessageReader reader = new MessageReader(stream);

            UInt16 offset = 0;
            UInt16 numEntries = 0;

            nodeId = reader.ReadUInt();
            changeId = reader.ReadUInt();
            version = reader.ReadByte();
            offset = reader.ReadUShort();
            numEntries = reader.ReadUShort();
            objectClass = reader.ReadString();

            // Jumps to the header's offset rather than trusting the current position, so extra
            // header bytes written after the class name are skipped.
            reader.Seek(offset, SeekOrigin.Begin);

            attributes = new Dictionary<string, DirectoryAttribute>(numEntries);
            for (int i = 0; i < numEntries; i++) {
                DirectoryAttribute attr = new DirectoryAttribute(reader);
                // Uses the indexer, so a duplicate name in the data keeps the last copy instead of
                // throwing.
                attributes[attr.Name] = attr;
            }
        }

        public override string ToString()
        {
            string s = "Directory Entry: ";
            if (AddressByDN) {
                s += "0x" + ContextId.ToString("X", CultureInfo.InvariantCulture) + ":" + DistinguishedName;
            } else {
                s += UID;
            }
            s += "  (" + objectClass + ")\r\n";
            s += "  change: " + changeId + "\r\n" + "  nodeid: " + nodeId + "\r\n";
            s += "  attributes:\r\n";
            foreach (DirectoryAttribute attr in attributes.Values) {
                s += "    " + attr + "\r\n";
            }
            return s;
        }

        internal void Write(MessageWriter writer)
        {
            Write (writer, ModificationOperation.NoChange);
        }

        internal void Write(MessageWriter writer, ModificationOperation op)
        {
            // The offset is measured from here, so the entry can be written in the middle of a
            // larger stream.
            long start = writer.Position;
            writer.Write<uint>(nodeId);
            writer.Write<uint>(changeId);
            writer.Write<byte>(version);

            long offsetPosition = writer.Position;
            // Placeholder; the real offset is not known until the class name has been written.
            writer.Write<ushort>((ushort)0);
            // The count is a ushort; more than 65535 attributes would wrap around.
            writer.Write<ushort>((ushort)attributes.Count);
            writer.Write<string>(objectClass);

            // patch the header with the offset of the first attribute
            long end = writer.Position;
            writer.Position = offsetPosition;
            // Example: 4+4+1+2+2 header bytes plus the encoded class name gives the offset of the
            // first attribute from start.
            writer.Write<ushort>((ushort)(end - start));
            // Returns to the end so the attributes follow the header.
            writer.Position = end;

            foreach (DirectoryAttribute attr in attributes.Values) {
                attr.Write(writer, op);
            }
        }

        /// <summary>Inserts this DirectoryEntry into the directory, as a new DirectoryEntry</summary>
        /// <remarks>
        ///<para>The dnFlag parameter controls how the distinguished name (dn) is calculated. If the Dn
        /// flag is zero then the supplied dn will be used as the dn of this entry AS IS.  If the dnFlag is
        /// one then the dn of the newly appended entry will be calculated by altering the provided dn
        /// such that the new dn = new dn + "/" + 'object id'</para>
        /// 
        /// <para>Throws an exception if the store rejects the new entry.</para>
        /// 
        /// <para>After successful completion of the operation, this entry (the DirectoryEntry object) will have
        /// the UID assigned by the store written.</para>
        /// </remarks>
        internal void Add(bool notifySubscribers, byte dnFlag)
        {
            if (directoryContext == null) {
                throw new InvalidOperationException("This entry is not attached to Persistent Store");
            }

            // type id is formed out of local host id + class type id
            uint key = 0;
            DirectoryObjectClass objectClass;
            if (directoryContext.ObjectClassCache.TryGetObjectClass(this.objectClass, out objectClass)) {
                if (objectClass.TypeId != 0) {
                    // Host id in the high 16 bits and the class type id in the low 16; for example
                    // host 3 with type 0x12 gives 0x00030012. The key stays 0 if the class is not
                    // cached or has no type id.
                    key = (uint)directoryContext.LocalHostId.Value << 16 | objectClass.TypeId;
                }
            }

            // A new entry always starts at 1, whatever the count was before.
            UpdateCount = 1;
            byte[] data = ToByteArray(ModificationOperation.Add);

            ulong uid;
            IMAResult result = directoryContext.Store.AddEntry(DistinguishedName, this.ContextId, dnFlag,
                key, data, out uid, notifySubscribers == true ? 1u : 0u);
            IMAException.ThrowIfError(result);

            this.UID = new UID(uid);
            if (dnFlag == 1) {
                // Matches the naming the store applies when dnFlag is 1, so the in-memory DN
                // agrees with the stored one.
                DistinguishedName = DistinguishedName + "/" + this.UID;
            }
        }

        //-----------------------------------------------------------------//
        // Private methods
        //-----------------------------------------------------------------//
        private T SafeGetAttributeValue<T>(string name, T defaultVal)
        {
            DirectoryAttribute attr;
            if (attributes.TryGetValue(name, out attr)) {
                // The cast throws InvalidCastException if the stored value has a different type
                // than T.
                return (T)attr.SingleValue;
            }
            return defaultVal;
        }

        private void SafeSetAttributeValue(string name, DirectoryAttributeType type, object value)
        {
            DirectoryAttribute attr;
            if (attributes.TryGetValue (name, out attr)) {
                attr.SingleValue = value;
            }
            else {
                // The type is used only when the attribute is first created.
                attributes[name] = new DirectoryAttribute(name, type, value);
            }
        }
    }
}
