/*
 * Plain record for one account: a DN, a user name, a numeric account type, an LDAP DN and two
 * further name strings.
 */
namespace Obrotro.IMA
{
	public class ImaAccountInfo : ImaCustomData
	{
		// OPAQUEDATA_GETACCOUNTINFO

		#region Properties
		public string DN
		{
			get;
			set;
		}

		public string UserName
		{
			get;
			set;
		}

		public uint AccountType
		{
			get;
			set;
		}

		public string LdapDN
		{
			get;
			set;
		}

		public string OtherName1
		{
			get;
			set;
		}

		public string OtherName2
		{
			get;
			set;
		}
		#endregion
	}
}
