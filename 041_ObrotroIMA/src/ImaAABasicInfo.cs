/*
 * Plain holder of a type description and primary name, with no marshalling code.
 */
namespace Obrotro.IMA
{
	public class ImaAABasicInfo : ImaCustomData
	{
		// OPAQUEDATA_AABASICINFO

		#region Properties
		public string TypeDesc
		{
			get;
			set;
		}

		public string PrimaryName
		{
			get;
			set;
		}
		#endregion
	}
}
