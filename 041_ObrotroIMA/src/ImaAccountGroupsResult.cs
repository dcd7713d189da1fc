/*
 * Reads a list of account groups, each preceded by an int marker. Like ImaAccountGroup, it only
 * supports reading.
 */
using System.Collections.Generic;

namespace Obrotro.IMA
{
	public class ImaAccountGroupsResult : ICustomMarshalledType
	{
		#region Properties
		public ImaAccountGroup[] Groups
		{
			get;
			set;
		}
		#endregion

		#region ICustomMarshalledType Members
		public void Marshal(MessageWriter writer)
		{
			throw new System.NotSupportedException();
		}

		public void UnMarshal(MessageReader reader)
		{
			int accountCount = reader.ReadInt();
			List<ImaAccountGroup> groupList = new List<ImaAccountGroup>();
			// The value is used as a flag rather than a count: any nonzero value means a group
			// follows, and 0 ends the list. For example, the sequence 1, group, 5, group, 0 yields
			// two groups.
			while (accountCount != 0)
			{
				ImaAccountGroup group = reader.Read<ImaAccountGroup>();
				groupList.Add(group);
				accountCount = reader.ReadInt();
			}

			Groups = groupList.ToArray();
		}
		#endregion
	}
}
