using System;
using System.Reflection;

namespace Obrotro.IMA.PersistentStore
{
    /// <summary>Represents an object stored as an entry in the directory.</summary>
    /// <remarks>
    /// <para>Represents an entry in the directory. Common Attributes:
    /// ATTRIBUTE-imadn       Distinguished name of the entry.
    /// 
    /// ContextId           In order to locate an object, its contextId
    /// must be specified in addition to its distinguished name.
    /// The contextId is the identifier of the farm in which
    /// the object was originally created.
    /// 
    /// UID                 Unique identifier (OID) assigned to the object
    /// when it was created in the Store.
    /// Regarded as an opaque identifier.
    /// 
    /// UpdateCount         Version counter.  Incremented whenever an
    /// object is persisted to the Store.</para>
    /// </remarks>
    public abstract class DirectoryObject
    {
        private uint contextId;
        private string distinguishedName;
        private uint updateCount;
        private UID uid;

        /// <summary>
        /// Initializes a new instance of the DirectoryObject class.
        /// </summary>
        protected DirectoryObject()
        {
            distinguishedName = "";
        }

        /// <summary>Initialize instance by copying from existing DirectoryEntry</summary>
        public void Unpack(DirectoryEntry entry)
        {
            DirectoryObjectClassAttribute classAttr = ObjectClassAttribute;
            if (classAttr.Name != entry.ObjectClass) {
                string s = string.Format("The entry is of type '{0}', expected '{1}'" , entry.ObjectClass, classAttr.Name);
                throw new ArgumentException (s, "entry");
            }

            PropertyInfo propInfo;
            foreach (DirectoryAttribute attr in entry.Attributes.Values) {
                // A property matches only if both the name and the type match; a type mismatch is
                // treated as unknown.
                propInfo = FindProperty (attr.Name, attr.DirectoryValueType);
                if (propInfo != null) {
                    if (propInfo.PropertyType.IsArray) {
                        // The array element type comes from the attribute values, so it has to be
                        // assignable to the property's array type or SetValue throws.
                        Array values = Array.CreateInstance(attr.Values.ElementType, attr.ValueCount);
                        attr.Values.CopyTo(values, 0);
                        propInfo.SetValue (this, values, null);
                    }
                    else {
                        propInfo.SetValue (this, attr.SingleValue, null);
                    }
                }
                else {
                    object[] values = new object [attr.ValueCount];
                    attr.Values.CopyTo (values, 0);
                    OnUnknownAttribute (attr.Name, attr.DirectoryValueType, values);
                }
            }
        }

        /// <summary>Creates a DirectoryEntry object from this instance by marshalling its properties into attributes.</summary>
        public DirectoryEntry Pack()
        {
            DirectoryEntry entry = new DirectoryEntry(ContextId, DistinguishedName);

            Type type = GetType();
            DirectoryObjectClassAttribute classAttr = ObjectClassAttribute;
            entry.ObjectClass = classAttr.Name;

            MemberInfo[] properties = type.FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance, null, null);
            foreach (MemberInfo info in properties) {
                PropertyInfo propInfo = (PropertyInfo)info;
                Attribute attr = Attribute.GetCustomAttribute(info, typeof(DirectoryAttributeAttribute));
                if (attr != null) {
                    DirectoryAttributeAttribute dattr = (DirectoryAttributeAttribute)attr;

                    string name = dattr.Name;
                    if (dattr.Name == null || dattr.Name.Length == 0) {
                        name = info.Name;
                    }

                    DirectoryAttribute da;
                    if (propInfo.PropertyType.IsArray) {
                        Array values = (Array)propInfo.GetValue(this, null);
                        // A null array property is packed as an attribute with no values.
                        object[] attrValues = new object[values == null ? 0 : values.GetLength(0)];
                        for (int i = 0; i < attrValues.Length; i++) {
                            attrValues[i] = values.GetValue(i);
                        }
                        da = new DirectoryAttribute(name, dattr.AttributeType, dattr.Indexed, attrValues);
                    }
                    else {
                        da = new DirectoryAttribute(name, dattr.AttributeType, dattr.Indexed, new object[] { propInfo.GetValue (this, null) });
                    }
                    // The indexer replaces an attribute if a later property maps to the same name.
                    entry.Attributes[name] = da;
                }
            }
            return entry;
        }

        //-----------------------------------------------------------------//
        // Properties
        //-----------------------------------------------------------------//
        /// <summary>Gets and sets distinguished name of the object in the store.</summary>
        /// <remarks>Distinguished names are static paths in the directory which locate
        /// objects in the directory. However, it is not necessary that an object have a
        /// distinguished name.  Objects may be uniquely identified in the Store by
        /// their ContextId plus UID.  Alternatively, a DirectoryObject can have a
        /// distinguished name and reside in a hierarchy of objects.  In order for
        /// a DirectoryObject to have a DN, all parents contained within the
        /// distinguished name of the object must already exist in the Store.</remarks>
        [DirectoryAttributeAttribute(DirectoryAttributeType.String, Name = DirectoryEntry.AttrDN, IncludeInObjectClass = false)]
        public string DistinguishedName
        {
            get {
                return distinguishedName;
            }
            set {
                distinguishedName = value;
            }
        }

        /// <summary>Gets the assigned unique identifier for this Object.</summary>
        /// <remarks>This uid is unique within 1 single installation or farm.  All uids
        /// are assigned by the Store.  The Store assigns a unique number whenever a new
        /// DirectoryObject is created.</remarks>
        [DirectoryAttributeAttribute(DirectoryAttributeType.UID, Name = DirectoryEntry.AttrUID, IncludeInObjectClass = false)]
        public UID UID
        {
            get {
                return uid;
            }
            set {
                uid = value;
            }
        }

        /// <summary>Gets and sets the Context Id of this object</summary>
        /// <remarks>Provides local context to the object.  Typically used when
        /// the Store is in 'standalone' mode or when you anticipate 1+ farms coexisting within a single Store.</remarks>
        [DirectoryAttributeAttribute(DirectoryAttributeType.UInt32, Name = DirectoryEntry.AttrContextID, IncludeInObjectClass = false)]
        public uint ContextId
        {
            get {
                return contextId;
            }
            set {
                contextId = value;
            }
        }

        /// <summary>Gets the number of times this directory object has been persisted in the Store</summary>
        /// <remarks>This property provides a way to track how often this object is updated</remarks>
        [DirectoryAttributeAttribute(DirectoryAttributeType.UInt32, Name = DirectoryEntry.AttrUpdateCount, IncludeInObjectClass = false)]
        public uint UpdateCount
        {
            get {
                return updateCount;
            }
            set {
                updateCount = value;
            }
        }

        /// <summary>Called when an unknown attribute has been read from the Store</summary>
        /// <remarks>
        /// 
        ///<para>An attribute is 'unknown' when no property of the DirectoryObject matches its name and type.
        /// For example, if an attribute named "Colour" that was unrecognized in a particular DirectoryObject then this
        /// function is called.</para>
        /// 
        ///<para>The reason this function exists is to ensure that the read operation succeeds even when the Store contains
        /// attributes not expected by the DirectoryObject during unpack.  For example, this can happen when the structure
        /// of a DirectoryObject has changed.</para>
        /// </remarks>
        public virtual void OnUnknownAttribute (string name, DirectoryAttributeType type, object[] value)
        {
        }

        /// <summary>Given the name and type of the attribute, find a reflected Property in the instance that describes the target of the attribute.</summary>
        private PropertyInfo FindProperty (string attrName, DirectoryAttributeType attrType)
        {
            Type type = GetType ();
            MemberInfo[] members = type.FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance, null, null);
            foreach (MemberInfo info in members) {
                Attribute attr = Attribute.GetCustomAttribute(info, typeof(DirectoryAttributeAttribute));
                if (attr != null) {
                    DirectoryAttributeAttribute dattr = (DirectoryAttributeAttribute)attr;

                    string name = dattr.Name;
                    if (dattr.Name == null || dattr.Name.Length == 0) {
                        name = info.Name;
                    }

                    if (name == attrName && dattr.AttributeType == attrType) {
                        return (PropertyInfo) info;
                    }
                }
            }
            return null;
        }

        private DirectoryObjectClassAttribute ObjectClassAttribute {
            get {
                // Looks up with the default inheritance, so a subclass of an annotated type still
                // resolves to its base's class name.
                Attribute attr = Attribute.GetCustomAttribute (GetType(), typeof(DirectoryObjectClassAttribute));
                if (attr == null) {
                    throw new InvalidOperationException ("No DirectoryObjectClass attribute has been specified");
                }
                return (DirectoryObjectClassAttribute)attr;
            }
        }
    }
}
