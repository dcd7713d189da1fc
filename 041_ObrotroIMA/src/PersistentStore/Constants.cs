using System;

namespace Obrotro.IMA.PersistentStore
{
	/// <summary>
	/// Scope for a directory search request.  OneLevel means that the search is
	/// limited to the base object; three levels means search the base object and
	/// two child objects
	/// </summary>
	public enum DirectorySearchScope : byte
	{
		OneLevel = 1,
		/// <summary>
		/// Recursive is implicitly 2, so TwoLevels is 3 and ThreeLevels 4; reordering these changes
		/// their values.
		/// </summary>
		Recursive, // recursive to end of tree
		TwoLevels,
		ThreeLevels
	}

	/// <summary>
	/// Indicates a type of data in an attribute
	/// </summary>
	public enum DirectoryAttributeType : ushort
	{
		/// <summary>
		/// No type (illegal)
		/// </summary>
		None = 0,
		/// <summary>
		/// Deprecated - the LDAP server maintains the highest uniquifier for an object
		/// </summary>
		UID_unused_ = 5,
		/// <summary>
		/// DWord follows UID_unused_ and so is 6, making String 7; 8 stays unassigned because
		/// Binary is fixed at 9.
		/// </summary>
		DWord,
		/// <summary>
		/// String
		/// </summary>
		String, // 4 byte length plus unicode
		/// <summary>
		/// Byte data buffer up to 2^32 bytes in size (probably not greater than 2^16)
		/// </summary>
		Binary = 9,
		/// <summary>
		/// Counted on from Binary: UInt8 is 10, UID 16, HostId 23, IgnoreCaseString 24; inserting a
		/// member here shifts every later value.
		/// </summary>
		UInt8,
		UInt16,
		UInt32,
		Int8,
		Int16,
		Int32,
		UID, // prior to Northstar, was stored as a UID
		EventId,
		SubsystemId,
		UserData, // byte buffer of unknown/unspecified length
		Int64,
		UInt64,
		HostId,
		/// <summary>
		/// The same as a string, except that the DS will create an case-insensitive index (if this is the naming attrib)
		/// </summary>
		IgnoreCaseString,
		/// <summary>
		/// Fixed at 255, well above the counted values.
		/// </summary>
		Unknown	= 0xFF
	}

	/// <summary>
	/// Describes what operation is being performed against an existing directory
	/// object (if any)
	/// </summary>
	public enum ModificationOperation : byte
	{
		/// <summary>
		/// All operations can Add new attributes to a directory object
		/// </summary>
		Add,
		/// <summary>
		/// The Delete operation removes an attribute, it is not a mask used to control an operation.
		/// </summary>
		Delete,
		/// <summary>
		/// ImaDS_ReplaceAttributes and ImaDS_ReplaceObject can use the replace modification type -
		/// At the attribute level this method is used to completely replace the value of an attribute to the new value
		/// </summary>
		Replace,
		/// <summary>
		/// The attribute is left as it is
		/// </summary>
		NoChange = 0x0F
	}
}
