/*
 * Wraps a persistent store in a directory API: DirectoryService builds one DirectoryContext around
 * the store, and every entry it reads, adds or finds through a search is attached to that context
 * so later calls reach the same store and the same ObjectClassCache. DirectoryAttribute carries
 * one named, typed list of values and reads and writes its wire form through MessageReader and
 * MessageWriter. ElementTypeOf ties each attribute type to the CLR type its values use.
 * DirectorySearchResultsEnumerator runs a single store search and decodes every returned entry up
 * front. ObjectClassCache keeps one class object per case-insensitive name behind a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Obrotro.IMA.PersistentStore
{
    /// <summary>
    /// One attribute of a directory entry: a name, a data type and a list of values of that type.
    /// </summary>
    /// <remarks>
    /// Wire form (inside an entry): name (string), type (ushort), indexed flag (byte), operation
    /// (byte), value count (ushort), then each value in the form of its type: strings as IMA
    /// strings, binary data as length-prefixed bytes, numbers in their size, UID as 64 bits and
    /// HostId as 32 bits.
    /// </remarks>
    public sealed class DirectoryAttribute
    {
        private readonly string name;
        private readonly DirectoryAttributeType type;
        /// <summary>
        /// Created once in each constructor with the element type derived from the attribute type,
        /// so the value type of an attribute never changes after construction.
        /// </summary>
        private readonly DirectoryAttributeValues values;
        private bool indexed;

        public DirectoryAttribute(string name, DirectoryAttributeType type)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            this.name = name;
            this.type = type;
            // ElementTypeOf throws ArgumentException for any type outside its switch, so no
            // attribute of such a type can be built, whether by a caller or from the wire.
            this.values = new DirectoryAttributeValues(ElementTypeOf(type));
        }

        public DirectoryAttribute(string name, DirectoryAttributeType type, object value)
            : this(name, type)
        {
            // Because SingleValue ignores null, passing a null value yields an attribute with zero
            // values rather than one null value.
            SingleValue = value;
        }

        public DirectoryAttribute(string name, DirectoryAttributeType type, bool indexed, object[] values)
            : this(name, type)
        {
            this.indexed = indexed;
            // A null array leaves the attribute with no values; the elements of a non-null array
            // are added as given, without type checks.
            if (values != null)
            {
                foreach (object value in values)
                    this.values.Add(value);
            }
        }

        /// <summary>
        /// Mirror of Write: fields must be read in exactly the order Write emits them, or every
        /// later field of the entry is misread.
        /// </summary>
        internal DirectoryAttribute(MessageReader reader)
        {
            this.name = reader.ReadString();
            this.type = (DirectoryAttributeType)reader.ReadUShort();
            this.indexed = reader.ReadBool();
            // The operation byte is read and dropped only to keep the reader aligned with the next
            // field.
            reader.ReadByte(); // operation, only meaningful to the store
            this.values = new DirectoryAttributeValues(ElementTypeOf(this.type));
            // The count prefix drives the loop, and each value is decoded by the element type
            // chosen from the type code just read.
            ushort count = reader.ReadUShort();
            for (int i = 0; i < count; i++)
                this.values.Add(reader.Read(this.values.ElementType));
        }

        public string Name
        {
            get { return this.name; }
        }

        public DirectoryAttributeType DirectoryValueType
        {
            get { return this.type; }
        }

        public bool Indexed
        {
            get { return this.indexed; }
            set { this.indexed = value; }
        }

        public DirectoryAttributeValues Values
        {
            get { return this.values; }
        }

        public int ValueCount
        {
            get { return this.values.Count; }
        }

        /// <summary>
        /// The first value (null when there is none); setting it replaces all values.
        /// </summary>
        public object SingleValue
        {
            get { return this.values.Count == 0 ? null : this.values[0]; }
            set
            {
                // Clearing first means setting SingleValue on a multi-valued attribute discards
                // all existing values, not only the first.
                this.values.Clear();
                if (value != null)
                    this.values.Add(value);
            }
        }

        internal void Write(MessageWriter writer, ModificationOperation op)
        {
            writer.Write(this.name);
            writer.Write((ushort)this.type);
            writer.Write(this.indexed);
            writer.Write((byte)op);
            // The count goes out as a ushort, matching the reader constructor's ReadUShort.
            writer.Write((ushort)this.values.Count);
            foreach (object value in this.values)
            {
                object wireValue = value;
                // Values set through a wider or enum type are sent in the attribute's own type.
                if (value != null && value.GetType() != this.values.ElementType && value is IConvertible && this.values.ElementType.IsPrimitive)
                    wireValue = Convert.ChangeType(value, this.values.ElementType, System.Globalization.CultureInfo.InvariantCulture);
                writer.Write(this.values.ElementType, wireValue);
            }
        }

        public override string ToString()
        {
            List<string> shown = new List<string>();
            foreach (object value in this.values)
                shown.Add(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            return this.name + " (" + ConvertDataTypeToString(this.type) + "): " + String.Join(", ", shown.ToArray());
        }

        /// <summary>
        /// Serves both directions of the name conversion; types without an entry, such as Unknown,
        /// map to "unknown" and back to Unknown.
        /// </summary>
        private static readonly Dictionary<DirectoryAttributeType, string> TypeNames = new Dictionary<DirectoryAttributeType, string>
        {
            { DirectoryAttributeType.DWord, "dword" },
            { DirectoryAttributeType.String, "css" },
            { DirectoryAttributeType.Binary, "binary" },
            { DirectoryAttributeType.UInt8, "uint8" },
            { DirectoryAttributeType.UInt16, "uint16" },
            { DirectoryAttributeType.UInt32, "uint32" },
            { DirectoryAttributeType.Int8, "int8" },
            { DirectoryAttributeType.Int16, "int16" },
            { DirectoryAttributeType.Int32, "int32" },
            { DirectoryAttributeType.UID, "uid" },
            { DirectoryAttributeType.EventId, "eventid" },
            { DirectoryAttributeType.SubsystemId, "ssid" },
            { DirectoryAttributeType.UserData, "userdata" },
            { DirectoryAttributeType.Int64, "int64" },
            { DirectoryAttributeType.UInt64, "uint64" },
            { DirectoryAttributeType.HostId, "hostid" },
            { DirectoryAttributeType.IgnoreCaseString, "cis" },
        };

        /// <summary>
        /// The schema name of a data type as used in class definitions ("name::type").
        /// </summary>
        public static string ConvertDataTypeToString(DirectoryAttributeType type)
        {
            string text;
            return TypeNames.TryGetValue(type, out text) ? text : "unknown";
        }

        public static DirectoryAttributeType ConvertStringToDataType(string text)
        {
            // Linear, case-insensitive scan of the table, so "UINT16" and "uint16" both give
            // UInt16; a text that matches no name gives Unknown rather than an exception.
            foreach (KeyValuePair<DirectoryAttributeType, string> pair in TypeNames)
            {
                if (String.Equals(pair.Value, text, StringComparison.OrdinalIgnoreCase))
                    return pair.Key;
            }
            return DirectoryAttributeType.Unknown;
        }

        private static Type ElementTypeOf(DirectoryAttributeType type)
        {
            // Several attribute types share one CLR type, e.g. DWord, UInt32 and SubsystemId all
            // use uint, so a value's CLR type alone does not identify the attribute type.
            switch (type)
            {
                case DirectoryAttributeType.String:
                case DirectoryAttributeType.IgnoreCaseString: return typeof(string);
                case DirectoryAttributeType.Binary:
                case DirectoryAttributeType.UserData: return typeof(byte[]);
                case DirectoryAttributeType.UInt8: return typeof(byte);
                case DirectoryAttributeType.Int8: return typeof(sbyte);
                case DirectoryAttributeType.UInt16:
                case DirectoryAttributeType.EventId: return typeof(ushort);
                case DirectoryAttributeType.Int16: return typeof(short);
                case DirectoryAttributeType.DWord:
                case DirectoryAttributeType.UInt32:
                case DirectoryAttributeType.SubsystemId: return typeof(uint);
                case DirectoryAttributeType.Int32: return typeof(int);
                case DirectoryAttributeType.Int64: return typeof(long);
                case DirectoryAttributeType.UInt64: return typeof(ulong);
                case DirectoryAttributeType.UID: return typeof(UID);
                case DirectoryAttributeType.HostId: return typeof(HostId);
                default: throw new ArgumentException("Attribute type " + type + " has no values", "type");
            }
        }
    }

    /// <summary>
    /// The values of one attribute, all of the attribute's element type.
    /// </summary>
    public sealed class DirectoryAttributeValues : ArrayList
    {
        /// <summary>
        /// Only recorded for readers and writers; ArrayList.Add is not overridden, so nothing stops
        /// a value of another type from being added.
        /// </summary>
        private readonly Type elementType;

        internal DirectoryAttributeValues(Type elementType)
        {
            this.elementType = elementType;
        }

        public Type ElementType
        {
            get { return this.elementType; }
        }
    }

    /// <summary>
    /// Typed view of a non-generic list; reads and writes go straight to the wrapped list.
    /// </summary>
    public sealed class TypeSafeListWrapper<T> : IList<T>
    {
        /// <summary>
        /// Items are cast to T only when read; an item of another type in the wrapped list surfaces
        /// as InvalidCastException from the indexer or during enumeration.
        /// </summary>
        private readonly IList list;

        public TypeSafeListWrapper(IList list)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            this.list = list;
        }

        public T this[int index]
        {
            get { return (T)this.list[index]; }
            set { this.list[index] = value; }
        }

        public int Count { get { return this.list.Count; } }
        public bool IsReadOnly { get { return this.list.IsReadOnly; } }
        public void Add(T item) { this.list.Add(item); }
        public void Clear() { this.list.Clear(); }
        public bool Contains(T item) { return this.list.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { this.list.CopyTo(array, arrayIndex); }
        public int IndexOf(T item) { return this.list.IndexOf(item); }
        public void Insert(int index, T item) { this.list.Insert(index, item); }

        public bool Remove(T item)
        {
            // IList.Remove returns nothing, so IndexOf followed by RemoveAt is used to report
            // whether an item was removed; only the first equal item goes.
            int index = this.list.IndexOf(item);
            if (index < 0)
                return false;
            this.list.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index) { this.list.RemoveAt(index); }

        public IEnumerator<T> GetEnumerator()
        {
            // The iterator is lazy, so changing the wrapped list during enumeration fails as the
            // list's own enumerator does.
            foreach (object item in this.list)
                yield return (T)item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Maps a property of a DirectoryObject to a directory attribute. Without a Name the
    /// property's own name is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class DirectoryAttributeAttribute : Attribute
    {
        private readonly DirectoryAttributeType attributeType;
        /// <summary>
        /// Attributes count toward the object class definition unless a property opts out.
        /// </summary>
        private bool includeInObjectClass = true;

        public DirectoryAttributeAttribute(DirectoryAttributeType attributeType)
        {
            this.attributeType = attributeType;
        }

        public DirectoryAttributeType AttributeType
        {
            get { return this.attributeType; }
        }

        public string Name { get; set; }

        public bool Indexed { get; set; }

        /// <summary>
        /// Whether the attribute is part of the object class definition; the bookkeeping
        /// attributes of every entry (DN, UID, context) are not.
        /// </summary>
        public bool IncludeInObjectClass
        {
            get { return this.includeInObjectClass; }
            set { this.includeInObjectClass = value; }
        }
    }

    /// <summary>
    /// The store an entry belongs to, the local host and the object classes read so far.
    /// </summary>
    internal sealed class DirectoryContext
    {
        private readonly SystemServices.PersistentStore1 store;
        private readonly HostId localHostId;
        private readonly ObjectClassCache objectClassCache;

        internal DirectoryContext(SystemServices.PersistentStore1 store, HostId localHostId)
        {
            if (store == null)
                throw new ArgumentNullException("store");
            this.store = store;
            this.localHostId = localHostId;
            // The cache gets a back-reference to this context so class objects it creates use the
            // same store and host.
            this.objectClassCache = new ObjectClassCache(this);
        }

        internal SystemServices.PersistentStore1 Store
        {
            get { return this.store; }
        }

        internal HostId LocalHostId
        {
            get { return this.localHostId; }
        }

        internal ObjectClassCache ObjectClassCache
        {
            get { return this.objectClassCache; }
        }
    }

    /// <summary>
    /// Object class definitions by class name; a class not cached yet is read from the store.
    /// </summary>
    internal sealed class ObjectClassCache
    {
        private readonly DirectoryContext context;
        /// <summary>
        /// Keys compare ordinally ignoring case, so "User" and "user" share one entry.
        /// </summary>
        private readonly Dictionary<string, DirectoryObjectClass> classes = new Dictionary<string, DirectoryObjectClass>(StringComparer.OrdinalIgnoreCase);

        internal ObjectClassCache(DirectoryContext context)
        {
            this.context = context;
        }

        internal DirectoryObjectClass GetObjectClass(string name)
        {
            DirectoryObjectClass objectClass;
            // The class object is constructed while the lock is held, so concurrent callers asking
            // for the same uncached name receive one shared instance, and any work its constructor
            // does delays other lookups.
            lock (this.classes)
            {
                if (!this.classes.TryGetValue(name, out objectClass))
                {
                    objectClass = new DirectoryObjectClass(this.context, name);
                    this.classes[name] = objectClass;
                }
            }
            return objectClass;
        }

        /// <summary>
        /// Looks only in the cache and never creates a class object, unlike GetObjectClass.
        /// </summary>
        internal bool TryGetObjectClass(string name, out DirectoryObjectClass objectClass)
        {
            lock (this.classes)
            {
                return this.classes.TryGetValue(name, out objectClass);
            }
        }

        internal void PreCache(string name, DirectoryObjectClass objectClass)
        {
            lock (this.classes)
            {
                // Overwrites any class already cached under that name.
                this.classes[name] = objectClass;
            }
        }
    }

    /// <summary>
    /// Runs one search on the store and walks its results.
    /// </summary>
    /// <remarks>
    /// The store answers with a count (uint) followed by, per entry, its DN (string), context id
    /// (uint) and entry data (length-prefixed bytes).
    /// </remarks>
    internal sealed class DirectorySearchResultsEnumerator : IEnumerator<DirectoryEntry>
    {
        private readonly DirectoryContext context;
        private readonly List<DirectoryEntry> results = new List<DirectoryEntry>();
        /// <summary>
        /// Starts before the first result, so Current throws until MoveNext has been called.
        /// </summary>
        private int index = -1;

        internal DirectorySearchResultsEnumerator(DirectoryContext context, uint contextId, string distinguishedName,
            DirectorySearchScope scope, string filter, bool readFromCache)
        {
            // A missing context means the caller's entry was never attached, hence
            // InvalidOperationException instead of ArgumentNullException.
            if (context == null)
                throw new InvalidOperationException("This entry is not attached to Persistent Store");
            this.context = context;
            byte[] data;
            // Null DN and filter are sent as empty strings.
            IMAResult result = context.Store.Search(distinguishedName ?? String.Empty, (byte)scope, filter ?? String.Empty,
                contextId, 0, 0, String.Empty, out data, readFromCache);
            // A search that finds nothing leaves an empty result list instead of throwing; any
            // other result goes to IMAException.ThrowIfError.
            if (result == IMAResult.EntryNotFound)
                return;
            IMAException.ThrowIfError(result);
            // A null reply buffer is read as an empty one.
            MessageReader reader = new MessageReader(new MemoryStream(data ?? new byte[0]));
            uint count = reader.ReadUInt();
            // All entries are decoded here in the constructor, so MoveNext and Current only walk
            // the in-memory list and never call the store.
            for (uint i = 0; i < count; i++)
            {
                string dn = reader.ReadString();
                uint cid = reader.ReadUInt();
                DirectoryEntry entry = new DirectoryEntry(cid, dn, reader.ReadByteArray());
                // Attaching each entry lets later operations on it reach the store used for the
                // search.
                entry.AttachToStore(context);
                this.results.Add(entry);
            }
        }

        public DirectoryEntry Current
        {
            get
            {
                if (this.index < 0 || this.index >= this.results.Count)
                    throw new InvalidOperationException("The enumerator is not on an entry");
                return this.results[this.index];
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // The index stops at Count, so calls past the end keep returning false. Example with
            // two results: -1 to 0 true, 1 true, 2 false, then stays 2 and false.
            if (this.index < this.results.Count)
                this.index++;
            return this.index < this.results.Count;
        }

        public void Reset()
        {
            this.index = -1;
        }

        /// <summary>
        /// Nothing to release; results are held in memory and the store belongs to the context.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Connection to the persistent store (the farm's directory): reads entries by DN or UID and
    /// adds new ones. Disposing it releases the store.
    /// </summary>
    public sealed class DirectoryService : IDisposable
    {
        /// <summary>
        /// Not readonly so Dispose can clear it, which makes a second Dispose do nothing.
        /// </summary>
        private SystemServices.PersistentStore1 store;
        private readonly DirectoryContext context;

        internal DirectoryService(SystemServices.PersistentStore1 store, HostId localHostId)
        {
            this.store = store;
            // The context holds the same store reference, so every entry read through this service
            // uses this store.
            this.context = new DirectoryContext(store, localHostId);
        }

        public DirectoryEntry ReadEntry(uint contextId, string distinguishedName, bool readFromCache)
        {
            return new DirectoryEntry(this.context, contextId, distinguishedName, readFromCache);
        }

        public DirectoryEntry ReadEntry(UID uid, bool readFromCache)
        {
            return new DirectoryEntry(this.context, uid, readFromCache);
        }

        /// <summary>
        /// Stores entry as a new entry of this directory; afterwards entry carries the UID the
        /// store assigned.
        /// </summary>
        public void AddEntry(DirectoryEntry entry, bool notifySubscribers)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");
            // Attaching must come before Add, which reaches the store through the attached
            // context.
            entry.AttachToStore(this.context);
            entry.Add(notifySubscribers, DirectoryEntry.LDAP_TRUE_DN);
        }

        public void Dispose()
        {
            if (this.store != null)
            {
                this.store.Dispose();
                this.store = null;
            }
        }
    }
}
