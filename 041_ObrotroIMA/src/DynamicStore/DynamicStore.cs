/*
 * Declares the attribute value kinds and comparison operators, each enum with its default at zero.
 */
using System;

namespace Obrotro.IMA.DynamicStore
{
	/// <summary>
	/// AttributeType.
	/// </summary>
	public enum AttributeType
	{
		None   = 0,
		String = 1,
		UINT32 = 2
	}
	

	/// <summary>
	/// Comparator.
	/// </summary>
	public enum Comparator
	{
		MatchAll		= 0,
		/// <summary>
		/// Numbered implicitly after MatchAll, so Exists is 1 and LessThanOrEqual is 6; reordering
		/// changes these values.
		/// </summary>
		Exists,
		EqualsIgnoreCase,
		NotEqualIgnoreCase,
		NotEqual,
		Equal,
		LessThanOrEqual
	}
}
