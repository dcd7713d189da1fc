/*
 * Holds one server name string, with no logic of its own.
 */
namespace Obrotro.IMA
{
	public class ImaServerName : ImaCustomData
	{
		// OPAQUEDATA_RESOLVEHOSTNAME

		#region Properties
		public string Name
		{
			get;
			set;
		}
		#endregion
	}
}
