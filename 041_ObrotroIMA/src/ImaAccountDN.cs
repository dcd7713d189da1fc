/*
 * Holds a single account DN string, with no behaviour of its own.
 */
namespace Obrotro.IMA
{
	public class ImaAccountDN : ImaCustomData
	{
		// OPAQUEDATA_GETACCOUNTDN

		#region Properties
		public string AcctDN
		{
			get;
			set;
		}
		#endregion
	}
}
