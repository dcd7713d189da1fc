using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Collections 
{
	/// <summary>
	/// Provide a base class for the reverse dictionary where swapping both values and keys are
	/// interesting.
	/// </summary>
	public class ReverseDictionary<TFirst, TSecond> : IDictionary<TSecond, TFirst> 
	{
	    /// <summary>
	    /// Single backing store; all writes go through the virtual Internal hooks, while reads use
	    /// this dictionary directly.
	    /// </summary>
	    private readonly Dictionary<TSecond, TFirst> _dictionary = new Dictionary<TSecond, TFirst>();

		#region Addition of Items in Dictionary
	
		/// <summary>
		/// Clear the internal data.  At this level there are no constraints so anything goes.
		/// </summary>
		protected virtual void InternalClear() 
		{
			_dictionary.Clear();
		}

		/// <summary>
		/// Add the internal data.  At this level there are no constraints so anything goes.
		/// </summary>
		protected virtual void InternalAdd(TFirst value, TSecond key) 
		{
			// Dictionary.Add throws ArgumentException when the key is already present; the indexer
			// setter overwrites instead.
			_dictionary.Add(key, value);
		}

		/// <summary>
		/// Remove the value from the present position.  In cases where Node1 is connected
		/// to Node2 and vice versa, only one arrow is removed.
		/// </summary>
		protected virtual bool InternalRemove(TFirst value, TSecond key) 
		{
			// Removes by key alone; the value argument is there for overrides that track it.
			return _dictionary.Remove(key);
		}

		/// <summary>
		/// Set the value that is stored with the key.  Because of the nature of these two
		/// dictionaries, we can't guarantee our dictionary's validity in the Indexer set,
		/// so we need to violently break the other dictionary.
		/// </summary>
		protected virtual void InternalSetValue(TFirst value, TSecond key) 
		{
			_dictionary[key] = value;
		}

		#endregion

		#region IDictionary<TSecond, TFirst> Members

		#region ICollection<KeyValuePair<TSecond,TFirst>> Members

		/// <summary>
		/// Clears the entire mapping.
		/// </summary>
		public void Clear() 
		{
			InternalClear();
		}

		/// <summary>
		/// Define a collection adder.
		/// </summary>
		void ICollection<KeyValuePair<TSecond, TFirst>>.Add(KeyValuePair<TSecond, TFirst> item) 
		{
			// The value comes first because the hooks take the value before the key.
			InternalAdd(item.Value, item.Key);
		}

		/// <summary>
		/// Define a Collection.Remove definition for this dictionary.
		/// </summary>
		bool ICollection<KeyValuePair<TSecond, TFirst>>.Remove(KeyValuePair<TSecond, TFirst> item) 
		{
			// The pair reaches the hook only when both its key and value match a stored entry.
			return ((ICollection<KeyValuePair<TSecond, TFirst>>)this).Contains(item)
				&& InternalRemove(item.Value, item.Key);
		}

		#endregion

		#region IDictionary<TFirst, TSecond> Members

		/// <summary>
		/// Add an item to the current dictionary.
		/// </summary>
		/// <param name="key">The key of the object as known by Value</param>
		/// <param name="value">The value stored in the collection.</param>
		public void Add(TSecond key, TFirst value) 
		{
			InternalAdd(value, key);
		}

		/// <summary>
		/// Remove an object from the current dictionary.
		/// </summary>
		/// <param name="key">The key to disassociate with the value.</param>
		/// <returns>True if it exists in the dictionary, false if not.</returns>
		public bool Remove(TSecond key) 
		{
			TFirst value;
			// Looks up the stored value so the hook receives both halves; an absent key returns
			// false without calling InternalRemove.
			return TryGetValue(key, out value)
				&& InternalRemove(value, key);
		}

		/// <summary>
		/// Get the value stored at the Key.
		/// </summary>
		/// <param name="key">The key to look up.</param>
		/// <returns>The object stored at the key.</returns>
		public TFirst this[TSecond key] 
		{
			get 
			{
				// Bypasses the hooks and throws KeyNotFoundException for a missing key.
				return _dictionary[key];
			}
			set 
			{
				// Adds or overwrites through the hook, so in the base class it never throws for a
				// missing key.
				InternalSetValue(value, key);
			}
		}
		
		#endregion

		#region IEnumerable<KeyValuePair<TSecond,TFirst>> Members

		/// <summary>
		/// Get the enumerator for this dictionary.
		/// </summary>
		/// <returns>An IEnumerator.</returns>
		public IEnumerator<KeyValuePair<TSecond, TFirst>> GetEnumerator() 
		{
			return _dictionary.GetEnumerator();
		}
		
		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() 
		{
			return GetEnumerator();
		}
		
		#endregion

		#region ICollection<KeyValuePair<TSecond,TFirst>> Members

		/// <summary>
		/// Redefine the collection without a public method.  This is the return of <code>ContainsKey</code>
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes"
			, Justification="This method is invisible to match Dictionary<,>")]
		bool ICollection<KeyValuePair<TSecond, TFirst>>.Contains(KeyValuePair<TSecond, TFirst> item) 
		{
			// Matches on key and value, using the default equality comparer for the value.
			return ((ICollection<KeyValuePair<TSecond, TFirst>>)_dictionary).Contains(item);
		}

		/// <summary>
		/// Copy the array.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes"
			, Justification="This method is invisible to match Dictionary<,>")]
		void ICollection<KeyValuePair<TSecond, TFirst>>.CopyTo(KeyValuePair<TSecond, TFirst>[] array, int arrayIndex) 
		{
			((ICollection<KeyValuePair<TSecond, TFirst>>)_dictionary).CopyTo(array, arrayIndex);
		}

		#endregion

		#region ICollection<KeyValuePair<TSecond,TFirst>> Members

		/// <summary>
		/// Return the Count of current entries.
		/// </summary>
		public int Count 
		{
			get 
			{
				return _dictionary.Count;
			}
		}

		/// <summary>
		/// Association to match Dictionary&lt;&gt;
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes"
			, Justification="This method is invisible to match Dictionary<,>")]
		bool ICollection<KeyValuePair<TSecond, TFirst>>.IsReadOnly 
		{
			get 
			{
				return ((ICollection<KeyValuePair<TSecond, TFirst>>)_dictionary).IsReadOnly;
			}
		}

		#endregion

		#region IDictionary<TSecond,TFirst> Members

		/// <summary>
		/// The <code>ContainsKey</code> functions just like Dictionary&lt;,&gt;
		/// </summary>
		public bool ContainsKey(TSecond key) 
		{
			return _dictionary.ContainsKey(key);
		}

		/// <summary>
		/// Because both dictionaries are enforced, only one of the dictionaries is required
		/// for this return value.
		/// </summary>
		public bool TryGetValue(TSecond key, out TFirst value) 
		{
			return _dictionary.TryGetValue(key, out value);
		}

		/// <summary>
		/// The Keys property obtains the Key collection
		/// </summary>
		public ICollection<TSecond> Keys 
		{
			get 
			{
				// Live view of the backing dictionary; it reflects later changes, and changing the
				// dictionary while enumerating it throws.
				return _dictionary.Keys;
			}
		}

		/// <summary>
		/// The Values property obtains the value collection
		/// </summary>
		public ICollection<TFirst> Values 
		{
			get 
			{
				return _dictionary.Values;
			}
		}
	
		#endregion

		#endregion
	}

}
