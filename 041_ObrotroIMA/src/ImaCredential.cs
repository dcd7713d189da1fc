/*
 * Holds a user name, raw password bytes and an AA name.
 */
namespace Obrotro.IMA
{
	public class ImaCredential : ImaCustomData
	{
		// OPAQUEDATA_CREDENTIAL

		#region Constructors
		public ImaCredential()
		{
			// New instances get a single space for both names and an empty byte array, so no field
			// starts out null.
			this.UserName = " ";
			this.AAName = " ";
			this.PasswordBytes = new byte[0];
		}
		#endregion

		#region Properties
		public string UserName
		{
			get;
			set;
		}

		public byte[] PasswordBytes
		{
			get;
			set;
		}

		public string AAName
		{
			get;
			set;
		}
		#endregion
	}
}
