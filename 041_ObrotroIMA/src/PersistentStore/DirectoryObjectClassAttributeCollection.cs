using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.IMA.PersistentStore
{
    /// <summary>IDictionary&lt;string, DirectoryAttributeType&gt; represents a collection of name-value pairs of attributes which
    /// comprise an object class.
    /// This collection object represents a name-value list of attributes and their associated types.
    /// This collection is placed in the 'classdefine' attribute of the 'schemaclass' in the persistent store
    /// during the process of registering a new directory object type.</summary>
    public sealed class
		DirectoryObjectClassAttributeCollection : IDictionary<string, DirectoryAttributeType>
    {
        private DirectoryAttribute attribute;

        internal DirectoryObjectClassAttributeCollection(DirectoryAttribute attribute)
        {
            this.attribute = attribute;
        }

        /// <summary>Adds the specified item, and associated data type, to the collection.</summary>
        public void Add(string key, DirectoryAttributeType value)
        {
            if (ContainsKey (key)) {
                throw new InvalidOperationException("This attribute has already been defined");
            }

            attribute.Values.Add(MakeValue (key, value));
        }

        /// <summary>Determines whether the IDictionary<string, DirectoryAttributeType> contains an element with the specified key</summary>
        public bool ContainsKey(string key)
        {
			int indx;
			return (TryGetIndexOfKey(key, out indx));
        }

        /// <summary>Gets an System.Collections.Generic.ICollection<string> containing the keys of the
		/// System.Collections.Generic.IDictionary<string, KeyValuePair<string,
		/// Obrotro.IMA.PersistentStore.DirectoryAttributeType>.</summary>
        public ICollection<string> Keys
        {
            get {
                string[] keys = new string[attribute.ValueCount];
				for (int i = 0; i < keys.Length; i++) {
					keys[i] = SplitValueName((string)attribute.Values[i]);
				}
                return keys;
            }
        }

        /// <summary>Removes the element with the specified key from the IDictionary<string, DirectoryAttributeType>.</summary>
        /// <returns>true if the element is successfully removed, otherwise false.  This
        /// method also returns false if key was not found in the original IDictionary.</returns>
        public bool Remove(string key)
        {
			int indx;
            if (TryGetIndexOfKey(key, out indx)) {
                attribute.Values.RemoveAt(indx);
                return true;
			}
			return false;
        }

        /// <summary>Gets the associated value with the specified key.</summary>
        public bool TryGetValue(string key, out DirectoryAttributeType value)
        {
			int indx;
			if (TryGetIndexOfKey(key, out indx)) {
				string el = (string)attribute.Values[indx];
				value = SplitValueType(el);
				return true;
			}
            value = DirectoryAttributeType.None;
            return false;
        }

        /// <summary>Gets an System.Collections.Generic.ICollection<string> containing
		/// the values in the System.Collections.Generic.IDictionary<string,
		/// KeyValuePair<string, Obrotro.IMA.PersistentStore.DirectoryAttributeType>.</summary>
        public ICollection<DirectoryAttributeType> Values
        {
            get {
                DirectoryAttributeType[] values = new DirectoryAttributeType[attribute.ValueCount];
				for (int i = 0; i < values.Length; i++) {
					values[i] = SplitValueType((string)attribute.Values[i]);
				}
                return values;
            }
        }

        /// <summary>Gets or sets the element with the specified key.</summary>
        /// <remarks>The get accessor retrieves item[key] as the value associated with the
        /// specified key.</remarks>
        public DirectoryAttributeType this[string key]
        {
            get {
                DirectoryAttributeType value;
                if (TryGetValue (key, out value)) {
                    return value;
                }
                return DirectoryAttributeType.None;
            }
            set {
				int indx;
				if (TryGetIndexOfKey (key, out indx)) {
					attribute.Values[indx] = MakeValue (key, value);
				}
				else {
					attribute.Values.Add (MakeValue (key, value));
				}
            }
        }

        /// <summary>Adds an item to the DictionaryObjectClassAttributes.  The item is a KeyValuePair<string,DirectoryAttributeType>
		/// that specifies the name of the attribute and its associated DirectoryAttributeType.</summary>
		/// <remarks>The method adds the item as a single object in the 'classdefine' attribute of the 'schemaclass'
		/// in the persistent store during the process of registering a new directory object type.</remarks>
        public void Add (KeyValuePair<string, DirectoryAttributeType> item)
        {
			int indx;
			if (TryGetIndexOfKey(item.Key, out indx)) {
				throw new ArgumentException ("The attribute " + item.Key + " is already defined");
			}

			attribute.Values.Add (MakeValue (item.Key, item.Value));
        }

        /// <summary>Removes all items from the DictionaryObjectClassAttributeCollection.</summary>
        public void Clear()
        {
            attribute.Values.Clear();
        }

        /// <summary>Determines whether the DictionaryObjectClassAttributeCollection contains a specific
		/// value.  The value is the KeyValuePair<string,DirectoryAttributeType> that specifies
		/// the attribute name and its associated DirectoryAttributeType.</summary>
        /// <remarks>This method returns true if the item is found in the 'classdefine' 
		/// attribute of the 'schemaclass' in the persistent store, otherwise it returns false.</remarks>
        public bool Contains (KeyValuePair<string, DirectoryAttributeType> item)
        {
            return attribute.Values.Contains(MakeValue (item.Key, item.Value));
        }

        /// <summary>Copies the elements of the DictionaryObjectClassAttributeCollection to a one-dimensional
		/// System.Array, starting at a particular System.Array index.</summary>
        /// <remarks>This method throws 'ArgumentNullException' when 'array' is set to a null
		/// reference (Nothing in Visual Basic).  This method throws 'ArgumentException' when
		/// the number of elements in the source DictionaryObjectClassAttributeCollection is
		/// greater than the available space from 'arrayIndex' to the end of the destination array.</remarks>
		public void CopyTo(KeyValuePair<string, DirectoryAttributeType>[] array, int arrayIndex)
        {
            if (array == null) {
                throw new ArgumentNullException ("array");
            }
            if (arrayIndex + attribute.ValueCount > array.Length) {
                throw new ArgumentException ("Destination array is too small");
            }

			for (int i = 0; i < attribute.ValueCount; i++) {
				string key = (string)attribute.Values[i];
				array[i + arrayIndex] = new KeyValuePair<string,DirectoryAttributeType>(
					SplitValueName(key), SplitValueType(key));
			}
        }

        /// <summary>Gets the number of elements contained in the
        /// DictionaryObjectClassAttributeCollection.</summary>
        public int Count
        {
            get {
                return attribute.ValueCount;
            }
        }

        /// <summary>Gets whether the IDictionary<string,
		/// KeyValuePair<string,DirectoryAttributeType>> is read-only.</summary>
		/// <remarks>Always returns false in this implementation.</remarks>
        public bool IsReadOnly
        {
            get {
                return false;
            }
        }

        /// <summary>Removes the first occurrence of an item from the
        /// DictionaryObjectClassAttributeCollection.</summary>
		/// <remarks>This method returns true if the DictionaryObjectClassAttributeCollection
		/// item was successfully removed. This method also returns false if item is not
		/// found in the DictionaryObjectClassAttributeCollection.</remarks>
        public bool Remove(KeyValuePair<string, DirectoryAttributeType> item)
        {
			string s = MakeValue (item.Key, item.Value);
			int indx = attribute.Values.IndexOf(s);
			if (indx >= 0) {
				attribute.Values.RemoveAt (indx);
				return true;
			}
			return false;
        }

        /// <summary>Returns an enumerator that iterates through the
		/// DictionaryObjectClassAttributeCollection.</summary>
        public IEnumerator<KeyValuePair<string, DirectoryAttributeType>> GetEnumerator()
        {
			foreach (string val in attribute.Values) {
				yield return new KeyValuePair<string,DirectoryAttributeType>(SplitValueName(val), SplitValueType(val));
			}
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (string val in attribute.Values) {
                yield return new KeyValuePair<string,DirectoryAttributeType>(SplitValueName(val), SplitValueType(val));
            }
        }

        private bool TryGetIndexOfKey(string name, out int index)
        {
            for (int i = 0; i < attribute.ValueCount; i++) {
                // The prefix match includes the "::" separator, so "foo" does not match
                // "foobar::uint32". Only the first match counts.
                if (((string)attribute.Values[i]).StartsWith(name + "::")) {
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
        }

        private string MakeValue(string name, DirectoryAttributeType type)
        {
            return name + "::" + DirectoryAttribute.ConvertDataTypeToString(type);
        }

        private string SplitValueName(string value)
        {
            string[] tokens = value.Split(new string[] {"::"}, StringSplitOptions.None);
			return tokens[0];
        }

        private DirectoryAttributeType SplitValueType(string value)
        {
            string[] tokens = value.Split(new string[] {"::"}, StringSplitOptions.None);
            // A value without "::" makes tokens[1] throw IndexOutOfRangeException.
            return DirectoryAttribute.ConvertStringToDataType(tokens[1]);
        }
	}
}
