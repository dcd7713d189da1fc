/*
 * Plain record holding a version and two settings, worker-group preference and streamed app
 * delivery. Each setting has an int value, a ulong search reference and a detail field: a worker
 * group UID list or a delivery option.
 */
namespace Obrotro.IMA
{
	public class ImaPolicyBody : ImaCustomData
	{
		// OPAQUEDATA_POLICY_BODY

		#region Properties
		public int Version
		{
			get;
			set;
		}

		// Preferences and Failover

		public int WorkerGroupPreferenceAndFailover
		{
			get;
			set;
		}

		public ulong WorkerGroupPreferenceAndFailoverSearchReference
		{
			get;
			set;
		}

		public string[] WorkerGroupPreferenceAndFailoverWorkerGroupUidList
		{
			get;
			set;
		}

		// Application Streaming

		public int StreamedAppDelivery
		{
			get;
			set;
		}

		public ulong StreamedAppDeliverySearchReference
		{
			get;
			set;
		}

		public int StreamedAppDeliveryDeliveryOption
		{
			get;
			set;
		}
		#endregion
	}
}
