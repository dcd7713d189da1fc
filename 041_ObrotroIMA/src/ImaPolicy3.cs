/*
 * Holds the same policy record as ImaPolicy plus a server filter: FilterByServer with allowed and
 * disallowed server lists. These sit between the client-name lists and the access-condition
 * fields.
 */
namespace Obrotro.IMA
{
	public class ImaPolicy3 : ImaCustomData
	{
		// OPAQUEDATA_POLICY_VER3

		#region Properties
		public int Version
		{
			get;
			set;
		}

		public ulong Uid
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public int Priority
		{
			get;
			set;
		}

		public bool Enabled
		{
			get;
			set;
		}

		public string[] AllowedList
		{
			get;
			set;
		}

		public string[] DeniedList
		{
			get;
			set;
		}

		public bool ExtEnabled
		{
			get;
			set;
		}

		public bool PartialMatch
		{
			get;
			set;
		}

		public bool FilterByUser
		{
			get;
			set;
		}

		public bool AllowAuthenticatedUsers
		{
			get;
			set;
		}

		public bool AllowAnonymousUsers
		{
			get;
			set;
		}

		public bool FilterByClientIP
		{
			get;
			set;
		}

		public bool AllowAllClientIPs
		{
			get;
			set;
		}

		public string[] AllowedIPList
		{
			get;
			set;
		}

		public string[] DeniedIPList
		{
			get;
			set;
		}

		public bool FilterByClientName
		{
			get;
			set;
		}

		public bool AllowAllClientNames
		{
			get;
			set;
		}

		public string[] AllowedClientNameList
		{
			get;
			set;
		}

		public string[] DeniedClientNameList
		{
			get;
			set;
		}

		/// <summary>
		/// This server filter group is absent from ImaPolicy. Its deny list is named
		/// DisallowedServerList, not Denied as in the other groups.
		/// </summary>
		public bool FilterByServer
		{
			get;
			set;
		}

		public string[] AllowedServerList
		{
			get;
			set;
		}

		public string[] DisallowedServerList
		{
			get;
			set;
		}

		public bool FilterByAccessCondition
		{
			get;
			set;
		}

		/// <summary>
		/// As in ImaPolicy, this is a byte option rather than a bool, stored as is with no range
		/// check.
		/// </summary>
		public byte AccessConditionOption
		{
			get;
			set;
		}

		public string[] AccessSessionConditions
		{
			get;
			set;
		}
		#endregion
	}
}
