/*
 * Declares the managed entry points for calling two native libraries, ImaRaClient and
 * ImaRpcClient, through platform invoke, grouped into connection control, messaging, system
 * services, event queues and data store access. Every string goes over as UTF-16, and native
 * handles and buffers come back as IntPtr values that the caller keeps and passes into later
 * calls. Handles link the calls into sequences: a message handle from a create call goes to a send
 * call, a port handle to the wait call, and a table handle and a record handle to the insert call.
 * Several entry points are declared twice, once with out parameters and once with raw IntPtr
 * parameters, so callers can pass a null pointer for results they do not want.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.IMA.RemoteAccessClient
{
	/// <summary>
	/// Holds only static extern declarations, and the private constructor keeps anything outside
	/// the class from creating an instance. Each routine returns its native result code unchanged,
	/// so callers must check the code themselves.
	/// </summary>
	internal class UnsafeNativeMethods32
	{
		#region Controlling routines

		/// <summary>
		/// Takes the server name as a UTF-16 string. The result code is returned as given.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "InitiateRemoteAccess",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 InitiateRemoteAccess(String serverName);

		[DllImport("ImaRaClient", EntryPoint = "UninitiateRemoteAccess",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 UninitiateRemoteAccess();

		#endregion
		
		#region Messaging routines
		
		/// <summary>
		/// The native side allocates a message of dataSize bytes and returns two pointers: the
		/// message handle, and messageData, which points into that message for the caller to write
		/// the payload.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateMessage(
			UInt16 sourcePortId,
			MessageCode messageCode,
			UInt16 messageVersion,
			UInt32 dataSize,
			out IntPtr /* PVOID * */ messageHandle,
			out IntPtr /* PVOID * */ messageData);

		/// <summary>
		/// Unlike IMA_CreateMessage, the caller passes its own payload pointer and length, and only
		/// the message handle comes back.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateMessageEx",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateMessageEx(
			UInt16 sourcePortId,
			MessageCode messageCode,
			UInt16 messageVersion,
			IntPtr /* PVOID */ messageData,
			UInt32 dataSize,
			out IntPtr /* PVOID * */ messageHandle);

		/// <summary>
		/// Builds a reply tied to sourceMessage, a handle from an earlier message, and hands back a
		/// data pointer for the caller to fill, as IMA_CreateMessage does.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateReplyMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateReplyMessage(
			IntPtr /* PVOID */ sourceMessage,
			UInt16 messageVersion,
			UInt32 dataSize,
			out IntPtr /* PVOID * */ messageHandle,
			out IntPtr /* PVOID * */ messageData);

		/// <summary>
		/// The reply counterpart of IMA_CreateMessageEx: the payload comes from the caller's buffer
		/// instead of being written into the returned message.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateReplyMessageEx",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateReplyMessageEx(
			IntPtr /* PVOID */ sourceMessage,
			UInt16 messageVersion,
			IntPtr /* PVOID */ messageData,
			UInt32 dataSize,
			out IntPtr /* PVOID * */ messageHandle);

		[DllImport("ImaRaClient", EntryPoint = "IMA_DeleteMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_DeleteMessage(
			IntPtr /* PVOID */ messageHandle);

		/// <summary>
		/// Sends a message and waits for the reply; the reply handle, its data pointer and its byte
		/// count come back through out parameters.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessage(
			IntPtr /* HANDLE */ DestinationHostBinding,
			IntPtr /* PVOID */ MessageHandle,
			UInt16 DestPortId,
			out IntPtr /* PVOID * */ ReplyMessage,
			out IntPtr /* PVOID * */ ReplyMessageData,
			out UInt32 ReplyMessageDataSize);

		/// <summary>
		/// Binds the same native entry point as the previous overload, but takes the three reply
		/// slots as raw pointers. Passing IntPtr.Zero for them needs this form, because out
		/// parameters always marshal a valid address.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessage(
			IntPtr /* HANDLE */ DestinationHostBinding,
			IntPtr /* PVOID */ MessageHandle,
			UInt16 DestPortId,
			// NULL if we don't want a reply.
			IntPtr pReplyMessage,
			IntPtr pReplyMessageData,
			IntPtr pReplyMessageDataSize);

		[DllImport("ImaRaClient", EntryPoint = "IMA_SendReplyMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendReplyMessage(
			IntPtr /* PVOID */ OriginalMessageHandle,
			IntPtr /* PVOID */ ReplyMessageHandle);

		/// <summary>
		/// Reads a message's code and version through out parameters; MessageCode is marshalled
		/// with the size of its underlying enum type.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetMessageCode",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetMessageCode(
			IntPtr /* PVOID */ messageHandle,
			out MessageCode messageCode,
			out UInt16 messageVersion);
		
		[DllImport("ImaRaClient", EntryPoint = "IMA_SetMessageFlags",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SetMessageFlags(
			IntPtr /* PVOID */ messageHandle,
			UInt32 flags);

		[DllImport("ImaRaClient", EntryPoint = "IMA_GetMessageFlags",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetMessageFlags(
			IntPtr /* PVOID */ messageHandle,
			out UInt32 flags);

		/// <summary>
		/// Addresses the destination by HostId, not by a binding handle. deleteRequestMessage is
		/// marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessageByHostId",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessageByHostId(
			IntPtr /* PVOID */ requestMessage,
			HostId destHostId,
			UInt16 destPortId,
			out IntPtr /* PVOID */ replyMessageHandle,
			out IntPtr /* PVOID */ replyMessageData,
			out UInt32 replyMessageDataSize,
			[MarshalAs(UnmanagedType.Bool)] Boolean deleteRequestMessage);

		/// <summary>
		/// Same entry point with raw pointer reply slots, so IntPtr.Zero can be passed when no
		/// reply is wanted, as for IMA_SendMessage.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessageByHostId",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessageByHostId(
			IntPtr /* PVOID */ requestMessage,
			HostId destHostId,
			UInt16 destPortId,
			IntPtr pReplyMessageHandle,
			IntPtr pReplyMessageData,
			IntPtr pReplyMessageDataSize,
			[MarshalAs(UnmanagedType.Bool)] Boolean deleteRequestMessage);

		/// <summary>
		/// Sends to a numeric service id; the reply comes back through three out values, as in the
		/// other send calls.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessageByServiceId",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessageByServiceId(
			UInt32 serviceId,
			IntPtr /* P_VOID */ messageHandle,
			out IntPtr /* P_VOID */ replyMessageHandle,
			out IntPtr /* P_VOID */ replyMessageData,
			out UInt32 replyMessageDataSize);

		/// <summary>
		/// Raw-pointer form of the service-id send, for callers that pass null reply slots.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SendMessageByServiceId",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_SendMessageByServiceId(
			UInt32 serviceId,
			IntPtr /* P_VOID */ messageHandle,
			IntPtr pReplyMessageHandle,
			IntPtr pReplyMessageData,
			IntPtr pReplyMessageDataSize);
		
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateMessagePort",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateMessagePort(
			UInt16 portId,
			out IntPtr /* PVOID */ messagePortHandle);

		/// <summary>
		/// Takes the port handle by ref, so the native side can write a new value back into the
		/// caller's variable.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_DestroyMessagePort",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_DestroyMessagePort(
			ref IntPtr /* PVOID */ messagePortHandle);

		/// <summary>
		/// Blocks on a port from IMA_CreateMessagePort. It returns the received message's handle,
		/// code, version, data pointer and size, plus a separate replyAckHandle, all through out
		/// parameters.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_WaitForMessagePortMessage",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_WaitForMessagePortMessage(
			IntPtr /* PVOID */ messagePortHandle,
			out IntPtr /* PVOID */ replyAckHandle,
			out IntPtr /* PVOID */ messageHandle,
			out MessageCode messageCode,
			out UInt16 messageVersion,
			out IntPtr messageData,
			out UInt32 messageSize);

		/// <summary>
		/// Takes by ref the same IntPtr type that IMA_WaitForMessagePortMessage returns as
		/// replyAckHandle, so the native side can update the caller's variable.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_AcknowledgeReplySent",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_AcknowledgeReplySent(
			ref IntPtr /* PVOID */ replyAckHandle);

		/// <summary>
		/// Service ids here are uint, matching the UInt32 serviceId taken by
		/// IMA_SendMessageByServiceId.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_RegisterService",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_RegisterService(
			uint serviceId,
			SubSystemId subSystemId);

		[DllImport("ImaRaClient", EntryPoint = "IMA_UnregisterService",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_UnregisterService(
			uint serviceId,
			SubSystemId subSystemId);

		#endregion

		#region System services routines

		/// <summary>
		/// HostRecordStruct goes by ref, so the caller's struct is marshalled in and the native
		/// side's changes are copied back into it.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetHostRecordByName",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetHostRecordByName(
			String hostName,
			ref HostRecordStruct hostRecord);
		
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetHostRecordById",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetHostRecordById(
			HostId hostId,
			ref HostRecordStruct hostRecord);

		[DllImport("ImaRaClient", EntryPoint = "IMA_GetLocalHostRecord",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetLocalHostRecord(
			ref HostRecordStruct hostRecord);

		/// <summary>
		/// Returns a native buffer pointer and a record count instead of a managed array. The
		/// caller must walk the pointer with Marshal methods to read each host record.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_EnumerateHosts",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_EnumerateHosts(
			String zoneName,
			out IntPtr hostRecordPointer,
			out UInt32 numberOfHosts);

		/// <summary>
		/// Takes a pointer and returns nothing, so any failure is invisible to the caller.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_SLFreeMemory",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern void IMA_SLFreeMemory(
			IntPtr ptr);

		/// <summary>
		/// Returns UInt32, where most routines here return Int32. hostNameSize tells the native
		/// side how large the caller's StringBuilder is, so pass its capacity.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_QueryZoneMaster",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern UInt32 IMA_QueryZoneMaster(
			String zoneName,
			StringBuilder hostName,
			UInt32 hostNameSize,
			ref IntPtr bindingHandle);

		/// <summary>
		/// Takes no size for hostName, so the StringBuilder's capacity must be set before the call.
		/// waitForElection has no MarshalAs, but the default Boolean marshalling for platform
		/// invoke is also a 4-byte BOOL.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_QueryZoneMaster2",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern UInt32 IMA_QueryZoneMaster2(
			String zoneName,
			StringBuilder hostName,
			ref IntPtr bindingHandle,
			out UInt32 hostId,
			Boolean waitForElection);

		/// <summary>
		/// Returns a native array pointer and its element count; records must be read from the
		/// pointer by the caller.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_EnumerateZones",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_EnumerateZones(
			out IntPtr zoneRecords,
			out UInt32 count);
		
		/// <summary>
		/// Both counts and the record pointer are outputs. The bReadFromCache flag is the only
		/// input.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_EnumerateAllZonesAndServers",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_EnumerateAllZonesAndServers(
			[MarshalAs(UnmanagedType.Bool)] Boolean bReadFromCache,	// IN
			out UInt32 count,	// OUT
			out UInt32 zonesCount,	// OUT
			out IntPtr hostRecords	// OUT
			);

		[DllImport("ImaRaClient", EntryPoint = "IMA_ForceElection",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_ForceElection(
			String zoneName);

		/// <summary>
		/// Same pointer-plus-count shape as IMA_EnumerateHosts, scoped to a zone name.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_EnumerateOnlineHosts",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_EnumerateOnlineHosts(
			String zoneName,
			out IntPtr buffer,
			out UInt32 count);

		/// <summary>
		/// No buffer length is passed, so the StringBuilder's capacity must be set before the call.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetFarmName",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetFarmName(
			StringBuilder farmName);

		/// <summary>
		/// Returns an interface pointer chosen by interfaceId. IMA_ReleaseSystemService takes the
		/// same id and pointer pair back.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_QuerySystemService",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_QuerySystemService(
			uint interfaceId,
			out IntPtr interfacePointer);

		[DllImport("ImaRaClient", EntryPoint = "IMA_ReleaseSystemService",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_ReleaseSystemService(
			uint interfaceId,
			IntPtr interfacePointer);

		#endregion

		#region EventManagement routines

		/// <summary>
		/// Loaded from ImaRpcClient, not ImaRaClient. The SubscribeArrayEntry array is marshalled
		/// as a pointer to its first element, and numEvents must give how many entries to read. The
		/// queue handle is a UInt32 rather than an IntPtr.
		/// </summary>
		[DllImport("ImaRpcClient", EntryPoint = "IMA_CreateGenericIMAEventQueue",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateGenericIMAEventQueue(
			SubscribeArrayEntry[] eventArray,
			System.UInt32 numEvents,
			System.UInt32 maxNumberOfEvents,
			out System.UInt32 queueHandle);

		/// <summary>
		/// Takes the UInt32 handle from IMA_CreateGenericIMAEventQueue and a timeout, and returns
		/// the event's subsystem id, event id, data size and a native data pointer.
		/// </summary>
		[DllImport("ImaRpcClient", EntryPoint = "IMA_WaitGenericIMAEventQueue",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_WaitGenericIMAEventQueue(
			System.UInt32 queueHandle,
			System.UInt32 timeout,
			out System.UInt16 subsysId,
			out System.UInt16 eventId,
			out System.UInt32 eventDataSize,
			out IntPtr eventDataPtr);

		[DllImport("ImaRpcClient", EntryPoint = "IMA_DeleteGenericIMAEventQueue",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_DeleteGenericIMAEventQueue(
			System.UInt32 queueHandle);

		/// <summary>
		/// Declared without CharSet because it takes only a pointer; it lives in the same library
		/// as the event queue routines.
		/// </summary>
		[DllImport("ImaRpcClient", EntryPoint = "IMAFree_RPC_Mem")]
		public static extern void IMAFree_RPC_Mem(
			IntPtr ptr);

		#endregion

		#region Data Store routines

		/// <summary>
		/// The table handle returned here is the one IMA_InsertRecord, IMA_QueryRecordByName,
		/// IMA_RemoveRecordByName and IMA_CloseTableHandle take.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_OpenTable",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_OpenTable(
			String tableName,
			out IntPtr tableHandle);

		/// <summary>
		/// Creates a record handle apart from any table. It is attached to a table only by
		/// IMA_InsertRecord.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_CreateRecord",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CreateRecord(
			String recordName,
			out IntPtr recordHandle,
			UInt32 flags,
			UInt32 numberOFAttributes);

		/// <summary>
		/// The attribute name is a numeric id, not a string. Only the value is passed as UTF-16
		/// text.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_AddAttribute",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_AddAttribute(
			IntPtr recordHandle,
			UInt32 attributeType,
			UInt32 attributeName,
			String attributeValue);

		/// <summary>
		/// Produces an attribute set handle that the first and next attribute calls read from and
		/// IMA_CloseAttributeSetHandle ends.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_QueryAttributes",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_QueryAttributes(
			IntPtr recordHandle,
			out IntPtr attributeSetHandle);

		[DllImport("ImaRaClient", EntryPoint = "IMA_CloseAttributeSetHandle",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CloseAttributeSetHandle(
			IntPtr attributeSetHandle);

		/// <summary>
		/// attributeValue is an out String, so the marshaller builds a managed string from the
		/// returned native pointer and then frees that pointer with CoTaskMemFree.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetFirstAttribute",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetFirstAttribute(
			IntPtr attributeSetHandle,
			out UInt32 attributeName,
			out String attributeValue);

		/// <summary>
		/// Called after IMA_GetFirstAttribute on the same set handle to step through later
		/// attributes, with the same string marshalling.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_GetNextAttribute",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_GetNextAttribute(
			IntPtr attributeSetHandle,
			out UInt32 attributeName,
			out String attributeValue);

		/// <summary>
		/// Joins a record handle from IMA_CreateRecord to a table handle from IMA_OpenTable.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_InsertRecord",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_InsertRecord(
			IntPtr tableHandle,
			IntPtr recordHandle);

		[DllImport("ImaRaClient", EntryPoint = "IMA_CloseRecordHandle",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CloseRecordHandle(
			IntPtr recordHandle);

		[DllImport("ImaRaClient", EntryPoint = "IMA_CloseTableHandle",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_CloseTableHandle(
			IntPtr tableHandle);

		/// <summary>
		/// Looks up a record by name within an open table and returns its handle through an out
		/// parameter.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_QueryRecordByName",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_QueryRecordByName(
			IntPtr tableHandle,
			String recordName,
			out IntPtr recordHandle);

		[DllImport("ImaRaClient", EntryPoint = "IMA_RemoveRecordByName",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_RemoveRecordByName(
			IntPtr tableHandle,
			String recordName);
			
		/// <summary>
		/// Returns a native array pointer and a table count, read by the caller as with the
		/// enumerate routines above.
		/// </summary>
		[DllImport("ImaRaClient", EntryPoint = "IMA_EnumerateTables",
			CharSet = CharSet.Unicode, BestFitMapping = true)]
		public static extern Int32 IMA_EnumerateTables(
			out IntPtr tableRecords,
			out UInt32 numberOFTables);

		#endregion

		/// <summary>
		/// Private, so nothing outside the class can create an instance.
		/// </summary>
		private UnsafeNativeMethods32()
		{
		}

	} // class UnsafeNativeMethods32
} // namespace Obrotro.IMA.RemoteAccessClient
