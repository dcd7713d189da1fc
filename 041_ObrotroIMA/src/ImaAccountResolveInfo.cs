/*
 * Holds the same fields as ImaAccountInfo except DN: user name, account type, LDAP DN and two
 * other names.
 */
namespace Obrotro.IMA
{
	public class ImaAccountResolveInfo : ImaCustomData
	{
		// OPAQUEDATA_RESOLVEACCOUNT

		#region Properties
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
