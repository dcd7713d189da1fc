/*
 * Plain policy record with no logic. It holds identity fields (version, uid, name, description,
 * priority and enabled), user allow and deny lists, and filter groups for users, client IPs,
 * client names and access conditions.
 */
namespace Obrotro.IMA
{
	public class ImaPolicy : ImaCustomData
	{
		// OPAQUEDATA_POLICY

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

		/// <summary>
		/// Each filter group below pairs a FilterBy flag with allow-all flags or allowed and denied
		/// string lists. The class stores these settings but applies none of them.
		/// </summary>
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

		public bool FilterByAccessCondition
		{
			get;
			set;
		}

		/// <summary>
		/// This is a single byte rather than a bool like its neighbours, and it is stored with no
		/// range check.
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
