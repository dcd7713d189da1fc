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

	#region AdminTool interface

	[SubSystemInterface( SubSystemId.AdminTool )]
	public interface IAdminTool
	{
		/*
		 *                            +------------------+--------+--------+----------+
		 *   IAdminTool                |    Unmanaged     | Native | Native | Distrib. |
		 *   Message Type Relationship |    MessageType   |   Id.  |  Mask  |   Mech.  |
		 *                            +------------------+--------+--------+----------+
		 *                            | AdminGetPerms    | 91     | B      | UICC     |
		 *                            | EnumerateAdmins3 | 90     |        |          |
		 *                            | AdminAddUsers3   | 87     |        |          |
		 *                            | AdminGetPrivs3   | 89     |        |          |
		 *                            | AdminSetPrivs3   | 88     |        |          |
		 *                            | AdminGetNameXlat | 93     |        |          |
		 *                            | AdminXlatName    | 94     |        |          |
		 *                            | AdminRemoveUsers | 27     |        |          |
		 *                            +------------------+--------+--------+----------+
		 */
		 
		[EventHandler( (UInt16)91, Routing=EventRouting.Best )]
		IMAResult GetPermissionsForCurrentUser( out ImaFolderTask[] folders );

		[EventHandler( (UInt16)90 )]
		IMAResult EnumerateObrotroAdmins2( Boolean enabledAdminOnly, Boolean readFromPS, out ImaAdminEnumInfo[] users );

		[EventHandler( (UInt16)87 )]
		IMAResult AddUsers3( ImaAdminCreateInfo[] admins, ImaFolderTask[] folders );

		[EventHandler( (UInt16)89 )]
		IMAResult GetPrivilege3( UInt64 uid, out ImaAdminUpdateInfo admin );

		[EventHandler( (UInt16)88 )]
		IMAResult SetPrivilege3( UInt64 uid, ImaAdminUpdateInfo admin );

		[EventHandler( (UInt16)93 )]
		IMAResult GetAdminUidByName( String dn, String friendlyName, out UInt64 uid );

		[EventHandler( (UInt16)94 )]
		IMAResult GetAdminNameByUid( UInt64 uid, out String dn, out String friendlyName );

		[EventHandler( (UInt16)27 )]
		IMAResult DeleteUser( UInt64[] uids );
	}

	#endregion
}
