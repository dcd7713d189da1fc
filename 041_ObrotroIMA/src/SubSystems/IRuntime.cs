/*
 * Declares three DynamicStoreAlias calls with decimal codes, for the farm name, servers by zone
 * and a zone's master host name.
 */
using Obrotro.IMA;

namespace Obrotro.IMA.SubSystems 
{
    [SubSystemInterface(SubSystemId.DynamicStoreAlias)]
    public interface IRuntime 
    {
        /// <summary>
        /// Returns void and is marked NoImaResult, unlike the other two.
        /// </summary>
        [EventHandler(200, Routing = EventRouting.Best)]
        [NoImaResult]
		[CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        void GetFarmName(
			[NotNullTerminated]
				out string farmName
		);
        
       
		[EventHandler(304, Routing = EventRouting.Best)]
		IMAResult EnumerateAllServersInAllZones(out ImaZoneData[] zones);

		[EventHandler(5, Routing = EventRouting.Best)]
		IMAResult AdminToolQueryMaster(
			string zoneName,
			out string hostName
		);
				
    }
}
