/*
 * Plain record of an error status, four ulong byte totals (sent before and after compression,
 * received before and after expansion) and VCCount.
 */
namespace Obrotro.IMA
{
	public class SmcServerCountersResponse : ImaCustomData
	{
		// OPAQUEDATA_GETCOUNTERS_REQ

		#region Properties
		public uint ErrorStatus
		{
			get;
			set;
		}

		public ulong TotalBytesSentPreCompression
		{
			get;
			set;
		}

		public ulong TotalBytesSentPostCompression
		{
			get;
			set;
		}

		public ulong TotalBytesReceivedPreExpansion
		{
			get;
			set;
		}

		public ulong TotalBytesReceivedPostExpansion
		{
			get;
			set;
		}

		public uint VCCount
		{
			get;
			set;
		}
		#endregion
	}
}
