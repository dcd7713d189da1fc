using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.IMA.PersistentStore
{
	///<summary>
	///  <para>Provides an in-memory representation of a schema class used to create a schema entry.</para>
	///</summary>
	///<remarks>
	///  <para>This class is used to define the structure of DirectoryEntries.  It generally  works one-to-one with the DirectoryObject class that is equivalent to this class. Corresponding to each DirectoryObjectClass exists a DirectoryObject. For example, to store server properties in the IMA data store, the C# class CPSServerEntry defines the properties Server Description, Server Port number etc. The CPSserverEntry class can be used to read or update the server properties in the 'serverentry' schema entry in the data store.</para>
	///</remarks>
	///<example>
	///<code>
	///// Examples for creating a user defined DirectoryObject
	///using System;
	///using System.Collections.Generic;
	///using Obrotro.IMA.PersistentStore;
	///using Obrotro.IMA.Schema;
	///using Obrotro.IMA;
	///
	///// Example describes how to create a new Localhost cache entry
	///[DirectoryObjectClass ("imacplhostcache")]
	///public class CPSHostCacheEntry : DirectoryObject
	///{
	///    // Name of the host machine
	///    [DirectoryAttribute (DirectoryAttributeType.String, Indexed = true)]
	///    public string CPS_IMAHostCache_hostname {
	///        get {
	///            return _name;
	///        }
	///        set {
	///            if (value == null) {
	///                throw new ArgumentNullException("value");
	///            }
	///            _name = value;
	///        }
	///    }
	///
	///    // Description of the host
	///    [DirectoryAttribute (DirectoryAttributeType.String)]
	///    public string CPS_IMAHostCache_description {
	///        get {
	///            return _description;
	///        }
	///        set {
	///            if (value == null) {
	///                throw new ArgumentNullException("value");
	///            }
	///            _description = value;
	///        }
	///    }
	///
	///    // Port number on which the CPSHostCache service runs
	///    [DirectoryAttribute (DirectoryAttributeType.UInt32)]
	///    public UInt32 CPS_IMAHostCache_port {
	///        get {
	///            return _port;
	///        }
	///        set {
	///            _port = value;
	///        }
	///    }
	///
	///    // List of services supported by this host
	///    [DirectoryAttribute (DirectoryAttributeType.String)]
	///    public string[] CPS_IMAHostCache_services
	///    {
	///        get {
	///            return _services;
	///        }
	///        set {
	///            if (value == null) {
	///                throw new ArgumentNullException("value");
	///            }
	///            _services = value;
	///        }
	///    }
	///
	///    // List of service objects
	///    [DirectoryAttribute (DirectoryAttributeType.DirectoryObject)]
	///    public DirectoryObject[] CPS_IMAHostCache_SERVICEINFO_LIST
	///    {
	///        get {
	///            return _serviceobj;
	///        }
	///        set {
	///            if (value == null) {
	///                throw new ArgumentNullException("value");
	///            }
	///            _serviceobj = value;
	///        }
	///    }
	///}
	///
	/// // Example describes how to build the object class of the user defined Localhost cache entry
	/// DirectoryObjectClass DClass = DirectoryObjectClass.FromDirectoryEntryType(typeof(CPSHostCacheEntry));
	///</code>
	///</example>
	/// <seealso cref="DirectoryEntry"/>
	/// <seealso cref="DirectoryObject"/>
	/// <seealso cref="DirectoryObjectClassAttribute"/>
	/// <seealso cref="DirectoryContext"/>
	/// <seealso cref="DirectoryAttribute"/>
	/// <seealso cref="ObrotroSchema"/>
	/// <seealso cref="DirectoryAttributeType"/>
	public class DirectoryObjectClass : DirectoryEntry
	{
        private const string ObjectClassClass = "classdefine";
        private const string SchemaRDN = "IMASchema";

        private string className;

        ///<summary>
        ///Initializes a new instance of the DirectoryObjectClass class.
        ///</summary>
        public DirectoryObjectClass (string name) : base()
        {
            ObjectClass = ObjectClassClass;
            className = name;
            // The schema entry lives at IMASchema/<name> under the root context, so it is
            // addressed by DN.
            DistinguishedName = SchemaRDN + "/" + name;
            ContextId = RootContextId;
            EstablishDefaultAttributes();
        }

        internal DirectoryObjectClass (DirectoryContext ctxt, string name) : base() 
        {
            AttachToStore (ctxt);
            ObjectClass = ObjectClassClass;
            className = name;
            DistinguishedName = SchemaRDN + "/" + name;
            ContextId = RootContextId;
            EstablishDefaultAttributes();
            // The error result is ignored: a class not yet in the store keeps its default
            // attributes.
            this.TrySync(true);
        }

        ///<summary>
        ///Initializes a new instance of the DirectoryObjectClass class.
        ///</summary>
		public DirectoryObjectClass (DirectoryObjectClass toCopy) : base (toCopy)
		{
			if (toCopy == null) {
				throw new ArgumentNullException("toCopy");
			}
            className = toCopy.className;
		}

        ///<summary>
        ///Gets or sets the type id of the directory object
        ///</summary>
		public UInt16 TypeId
		{
			get {
				DirectoryAttribute attr;
				if (Attributes.TryGetValue(DirectoryEntry.AttrClassType, out attr)) {
					return (UInt16)attr.SingleValue;
				}
				return 0;
			}
			set {
				// Throws KeyNotFoundException if the attribute is missing; entries built by the
				// constructors always have it.
				Attributes[DirectoryEntry.AttrClassType].SingleValue = value;
			}
		}
		
        ///<summary>
        ///Gets or sets the id of the Sub System that the object type belongs to.
        ///</summary>
		public Obrotro.IMA.SubSystemId SubSystemId
		{
			get {
				DirectoryAttribute attr;
				if (Attributes.TryGetValue(DirectoryEntry.AttrSubSystemID, out attr)) {
					return (Obrotro.IMA.SubSystemId)attr.SingleValue;
				}
				// ReservedLow is returned when the attribute is missing; Register writes that same
				// default.
				return Obrotro.IMA.SubSystemId.ReservedLow;
			}
			set {
                Attributes[DirectoryEntry.AttrSubSystemID].SingleValue = value;
            }
        }

        ///<summary>
        ///Gets the collection of Attributes associated with the directory obejct.
        ///</summary>
		public IDictionary<string, DirectoryAttributeType> ObjectClassAttributes {
            get {
                    // A live view: changes made through it go straight into the 'classdefine'
                    // attribute values.
                    return new DirectoryObjectClassAttributeCollection(Attributes[ObjectClassClass]);
            }
        }

        ///<summary>
        ///Gets the collection of attributes that are indexed.
        ///</summary>
        public IList<string> IndexedAttributes {
            get {
                // Also a live view; an Add goes into the 'indexon' values.
                return new TypeSafeListWrapper<string>(Attributes[DirectoryEntry.AttrIndexOn].Values);
            }
        }

        /// <summary>
        ///Sets the DirectoryEntryObject based on the properties specified in the class parameter
        ///</summary>
        ///<param name="entryType">Type of the DirectorEntry object</param>
		public static DirectoryObjectClass FromDirectoryEntryType (Type entryType)
		{
			if (entryType == null) {
				throw new ArgumentNullException ("entryType");
			}

			Attribute attr = Attribute.GetCustomAttribute (entryType, typeof(DirectoryObjectClassAttribute), true);
            // A type without the attribute gives null here, and the next line throws
            // NullReferenceException.
            DirectoryObjectClassAttribute objAttr = (DirectoryObjectClassAttribute)attr;
            
            DirectoryObjectClass objectClass = new DirectoryObjectClass (objAttr.Name);
            objectClass.SubSystemId = objAttr.SubSystem;
            objectClass.TypeId = objAttr.TypeId;
			
            MemberInfo[] members = entryType.FindMembers (MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance, null, null);
			foreach (MemberInfo info in members) {
                attr = Attribute.GetCustomAttribute(info, typeof(DirectoryAttributeAttribute), true);
                DirectoryAttributeAttribute attrInfo = (DirectoryAttributeAttribute)attr;

                // Properties with IncludeInObjectClass false, such as the DN and UID on
                // DirectoryObject, are left out of the class definition.
                if (attrInfo != null && attrInfo.IncludeInObjectClass) {
                    string name = attrInfo.Name;
                    if (name == null || name.Length == 0) {
                        name = info.Name;
                    }

                    // The indexer replaces an existing definition, so a duplicate name does not
                    // throw.
                    objectClass.ObjectClassAttributes[name] = attrInfo.AttributeType;
                    if (attrInfo.Indexed) {
                        objectClass.IndexedAttributes.Add (name);
                    }
                }
            }
            return objectClass;
		}
		
		///<summary>
		///This method registers the object class. It calls 'RegObjectClass' in the store.
		///</summary>
        ///<seealso cref="Obrotro.IMA.IMAException">IMA Exception could be thrown</seealso>
		internal void Register()
		{
            // Empty attributes are filled with placeholders before registering, which suggests the
            // store wants a value in each.
            if (Attributes [DirectoryEntry.AttrDefLocal].ValueCount < 1) {
                Attributes[DirectoryEntry.AttrDefLocal].SingleValue = "";
            }
            if (Attributes[DirectoryEntry.AttrIndexOn].ValueCount < 1) {
				Attributes[DirectoryEntry.AttrIndexOn].SingleValue = "";
			}
            if (Attributes[DirectoryEntry.AttrSuper].ValueCount < 1) {
				Attributes[DirectoryEntry.AttrSuper].SingleValue = "";
			}
            if (Attributes[DirectoryEntry.AttrSubSystemID].ValueCount < 1) {
				Attributes[DirectoryEntry.AttrSubSystemID].SingleValue = Obrotro.IMA.SubSystemId.ReservedLow;
			}

			// Throws if there is no context; only the constructor that takes a context attaches
			// one.
			IMAResult result = directoryContext.Store.RegObjectClass (className, 0, 0, ToByteArray(ModificationOperation.Add));
			IMAException.ThrowIfError (result);

            // Cached only after the store accepts the class, so a failed registration leaves the
            // cache unchanged.
            directoryContext.ObjectClassCache.PreCache(className, this);
		}
		
        private void EstablishDefaultAttributes()
        {
            IDictionary<string, DirectoryAttribute> attrList = Attributes;
            attrList[DirectoryEntry.AttrClassType] = new DirectoryAttribute (DirectoryEntry.AttrClassType, DirectoryAttributeType.UInt16);
            attrList[ObjectClassClass] = new DirectoryAttribute(ObjectClassClass, DirectoryAttributeType.String);
			attrList[DirectoryEntry.AttrSuper] = new DirectoryAttribute(DirectoryEntry.AttrSuper, DirectoryAttributeType.String);
			attrList[DirectoryEntry.AttrSubSystemID] = new DirectoryAttribute(DirectoryEntry.AttrSubSystemID, DirectoryAttributeType.UInt32);
			attrList[DirectoryEntry.AttrDefLocal] = new DirectoryAttribute(DirectoryEntry.AttrDefLocal, DirectoryAttributeType.String);
			attrList[DirectoryEntry.AttrIndexOn] = new DirectoryAttribute(DirectoryEntry.AttrIndexOn, DirectoryAttributeType.String);
            // Every class starts by declaring the DN as 'css' and the context id as 'uint32',
            // written in the "name::type" format.
            attrList[ObjectClassClass].Values.Add(DirectoryEntry.AttrDN + "::css");
            attrList[ObjectClassClass].Values.Add(DirectoryEntry.AttrContextID + "::uint32");
        }
	}
}
