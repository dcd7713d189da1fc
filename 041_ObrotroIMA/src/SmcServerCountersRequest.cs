/*
 * Send-only request with no fields: Marshal writes the fixed uint pair 0 then 48 whatever the
 * state, and UnMarshal throws NotSupportedException.
 */
namespace Obrotro.IMA
{
	public class SmcServerCountersRequest : ICustomMarshalledType
	{
		// OPAQUEDATA_GETCOUNTERS_REQ

		#region ICustomMarshalledType Members
		public void Marshal(MessageWriter writer)
		{
			writer.Write((uint)0);
			writer.Write((uint)48);
		}

		public void UnMarshal(MessageReader reader)
		{
			throw new System.NotSupportedException();
		}
		#endregion
	}
}
