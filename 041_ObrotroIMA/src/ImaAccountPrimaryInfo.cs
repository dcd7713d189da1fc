/*
 * Plain record that pairs a primary name with a user name and a numeric account type.
 */
namespace Obrotro.IMA
{
	public class ImaAccountPrimaryInfo : ImaCustomData
	{
		// OPAQUEDATA_ACCOUNTPRIMARYINFO

		#region Properties
		public string PrimaryName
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
		#endregion
	}
}
