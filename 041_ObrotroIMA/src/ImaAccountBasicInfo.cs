/*
 * Holds a user name and a numeric account type; ImaAccountGroup reads one of these per account.
 */
namespace Obrotro.IMA
{
	public class ImaAccountBasicInfo : ImaCustomData
	{
		// OPAQUEDATA_ACCOUNTBASICINFO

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
		#endregion
	}
}
