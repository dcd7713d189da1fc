using System;
using Obrotro.IMA.Framework;

namespace Obrotro.IMA.SubSystems
{
	/******************************************************************************************
	 *                                                                                        *
	 *    T H I S   F I L E   I S   G E N E R A T E D   B Y   C O D E   P R E P R O C E S S    *
	 *        Do not edit by hand, your work will be lost on the next rebuild!                *
	 *  ->    To change the content:  Edit the ImaToCs files in the IMA_Library project    <- *
	 *  -> To change the header/trailer:  Edit ImaCs.Head and ImaCs.Tail in IMA_Library    <- *
	 *                                                                                        *
	 ******************************************************************************************/

	#region ActiveDirectoryMgmt interface

	[SubSystemInterface( SubSystemId.ADManagement )]
	public interface IActiveDirectoryMgmt
	{
		/*
		 *                            +------------------+--------+--------+----------+
		 *   Active Directory Mgmt     |    Unmanaged     | Native | Native | Distrib. |
		 *   Message Type Relationship |    MessageType   |   Id.  |  Mask  |   Mech.  |
		 *                            +------------------+--------+--------+----------+
		 *                            | FarmGPO          | 1803   | B      | UICC     |
		 *                            | GetFarmGPO       | 1805   | B      | UICC     |
		 *                            | FarmGPO2         | 1807   | B      | UICC     |
		 *                            | GetFarmGPO2      | 1808   | B      | UICC     |
		 *                            | GetFarmGPOChangeId| 1809  | B      | UICC     |
		 *                            +------------------+--------+--------+----------+
		 */
		 
		[EventHandler( (UInt16)1803, Routing=EventRouting.Best )]
		IMAResult SetFarmGpo( byte[] theFarmGpo );

		[EventHandler( (UInt16)1805, Routing=EventRouting.Best )]
		IMAResult GetFarmGpo( out byte[] theFarmGpo );

		[EventHandler( (UInt16)1807, Routing=EventRouting.Best )]
		IMAResult SetFarmGpoWithChangeId( byte[] theFarmGpo, UInt32 theChangeId );

		[EventHandler( (UInt16)1808, Routing=EventRouting.Best )]
		IMAResult GetFarmGpoWithChangeId( out byte[] theFarmGpo, out UInt32 theChangeId );

		[EventHandler( (UInt16)1809, Routing=EventRouting.Best )]
		IMAResult GetFarmGpoChangeId( out UInt32 theChangeId );
	}

	#endregion
}
