// Stand-in for the native 64-bit IMA remote access client libraries (ImaRaClient64 and
// ImaRpcClient64) and for the XenApp farm they talk to, neither of which can be had here.
//
// Design (the smallest that keeps the client assembly's own code on the path): the client's
// UnsafeNativeMethods picks UnsafeNativeMethods64 in a 64-bit process (x86-64 and Arm64 both are).
// That class is supplied here, with the same entry points and signatures as the 32-bit import
// class, but instead of calling into a native DLL each entry point is served by the in-process
// farm in ImaFarm.cs. Everything above it (RassWrapper, the message and port implementations,
// the SAL proxies and marshallers) runs unchanged. Message payloads, reply payloads and the
// record arrays of the enumerations live in native memory (AllocHGlobal), because the client
// copies them with Marshal.Copy / PtrToStructure exactly as it would from the real library.
using System;
using System.Runtime.InteropServices;
using System.Text;
using Obrotro.Stubs.ImaRaClient;

namespace Obrotro.IMA.RemoteAccessClient
{
    public static class UnsafeNativeMethods64
    {
        private static ImaFarm Farm
        {
            get { return ImaFarm.Current; }
        }

        public static int InitiateRemoteAccess(string serverName) { return Farm.Initiate(serverName); }
        public static int UninitiateRemoteAccess() { return Farm.Uninitiate(); }

        public static int IMA_CreateMessage(ushort sourcePortId, MessageCode messageCode, ushort messageVersion, uint dataSize, out IntPtr messageHandle, out IntPtr messageData)
        {
            return Farm.CreateMessage(sourcePortId, messageCode, messageVersion, IntPtr.Zero, dataSize, null, out messageHandle, out messageData);
        }

        public static int IMA_CreateMessageEx(ushort sourcePortId, MessageCode messageCode, ushort messageVersion, IntPtr messageData, uint dataSize, out IntPtr messageHandle)
        {
            IntPtr data;
            return Farm.CreateMessage(sourcePortId, messageCode, messageVersion, messageData, dataSize, null, out messageHandle, out data);
        }

        public static int IMA_CreateReplyMessage(IntPtr sourceMessage, ushort messageVersion, uint dataSize, out IntPtr messageHandle, out IntPtr messageData)
        {
            return Farm.CreateReply(sourceMessage, messageVersion, IntPtr.Zero, dataSize, out messageHandle, out messageData);
        }

        public static int IMA_CreateReplyMessageEx(IntPtr sourceMessage, ushort messageVersion, IntPtr messageData, uint dataSize, out IntPtr messageHandle)
        {
            IntPtr data;
            return Farm.CreateReply(sourceMessage, messageVersion, messageData, dataSize, out messageHandle, out data);
        }

        public static int IMA_DeleteMessage(IntPtr messageHandle) { return Farm.DeleteMessage(messageHandle); }

        public static int IMA_SendMessage(IntPtr DestinationHostBinding, IntPtr MessageHandle, ushort DestPortId, out IntPtr ReplyMessage, out IntPtr ReplyMessageData, out uint ReplyMessageDataSize)
        {
            return Farm.Send(MessageHandle, Farm.HostForBinding(DestinationHostBinding), DestPortId, true, out ReplyMessage, out ReplyMessageData, out ReplyMessageDataSize);
        }

        public static int IMA_SendMessage(IntPtr DestinationHostBinding, IntPtr MessageHandle, ushort DestPortId, IntPtr pReplyMessage, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize)
        {
            IntPtr reply, data;
            uint size;
            return Farm.Send(MessageHandle, Farm.HostForBinding(DestinationHostBinding), DestPortId, false, out reply, out data, out size);
        }

        public static int IMA_SendReplyMessage(IntPtr OriginalMessageHandle, IntPtr ReplyMessageHandle) { return Farm.SendReply(OriginalMessageHandle, ReplyMessageHandle); }
        public static int IMA_GetMessageCode(IntPtr messageHandle, out MessageCode messageCode, out ushort messageVersion) { return Farm.GetMessageCode(messageHandle, out messageCode, out messageVersion); }
        public static int IMA_SetMessageFlags(IntPtr messageHandle, uint flags) { return Farm.SetMessageFlags(messageHandle, flags); }
        public static int IMA_GetMessageFlags(IntPtr messageHandle, out uint flags) { return Farm.GetMessageFlags(messageHandle, out flags); }

        public static int IMA_SendMessageByHostId(IntPtr requestMessage, HostId destHostId, ushort destPortId, out IntPtr replyMessageHandle, out IntPtr replyMessageData, out UInt32 replyMessageDataSize, [MarshalAs(UnmanagedType.Bool)] bool deleteRequestMessage)
        {
            return Farm.Send(requestMessage, Farm.HostForId(destHostId), destPortId, true, out replyMessageHandle, out replyMessageData, out replyMessageDataSize);
        }

        public static int IMA_SendMessageByHostId(IntPtr requestMessage, HostId destHostId, ushort destPortId, IntPtr pReplyMessageHandle, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize, [MarshalAs(UnmanagedType.Bool)] bool deleteRequestMessage)
        {
            IntPtr reply, data;
            uint size;
            return Farm.Send(requestMessage, Farm.HostForId(destHostId), destPortId, false, out reply, out data, out size);
        }

        public static int IMA_SendMessageByServiceId(uint serviceId, IntPtr messageHandle, out IntPtr replyMessageHandle, out IntPtr replyMessageData, out UInt32 replyMessageDataSize)
        {
            return Farm.Send(messageHandle, Farm.ConnectedHost, Farm.PortForService(serviceId), true, out replyMessageHandle, out replyMessageData, out replyMessageDataSize);
        }

        public static int IMA_SendMessageByServiceId(uint serviceId, IntPtr messageHandle, IntPtr pReplyMessageHandle, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize)
        {
            IntPtr reply, data;
            uint size;
            return Farm.Send(messageHandle, Farm.ConnectedHost, Farm.PortForService(serviceId), false, out reply, out data, out size);
        }

        public static int IMA_CreateMessagePort(ushort portId, out IntPtr messagePortHandle) { return Farm.CreatePort(portId, out messagePortHandle); }
        public static int IMA_DestroyMessagePort(ref IntPtr messagePortHandle) { return Farm.DestroyPort(ref messagePortHandle); }

        public static int IMA_WaitForMessagePortMessage(IntPtr messagePortHandle, out IntPtr replyAckHandle, out IntPtr messageHandle, out MessageCode messageCode, out ushort messageVersion, out IntPtr messageData, out uint messageSize)
        {
            return Farm.WaitForPortMessage(messagePortHandle, out replyAckHandle, out messageHandle, out messageCode, out messageVersion, out messageData, out messageSize);
        }

        public static int IMA_AcknowledgeReplySent(ref IntPtr replyAckHandle) { return Farm.AcknowledgeReply(ref replyAckHandle); }
        public static int IMA_RegisterService(uint serviceId, SubSystemId subSystemId) { return Farm.RegisterService(serviceId, subSystemId); }
        public static int IMA_UnregisterService(uint serviceId, SubSystemId subSystemId) { return Farm.UnregisterService(serviceId, subSystemId); }

        public static int IMA_GetHostRecordByName(string hostName, ref HostRecordStruct hostRecord) { return Farm.GetHostRecord(Farm.HostForName(hostName), ref hostRecord); }
        public static int IMA_GetHostRecordById(HostId hostId, ref HostRecordStruct hostRecord) { return Farm.GetHostRecord(Farm.HostForId(hostId), ref hostRecord); }
        public static int IMA_GetLocalHostRecord(ref HostRecordStruct hostRecord) { return Farm.GetHostRecord(Farm.ConnectedHost, ref hostRecord); }
        public static int IMA_EnumerateHosts(string zoneName, out IntPtr hostRecordPointer, out UInt32 numberOfHosts) { return Farm.EnumerateHosts(zoneName, false, out hostRecordPointer, out numberOfHosts); }
        /// <summary>
        /// Frees with Marshal.FreeHGlobal, so any pointer given here must have come from
        /// Marshal.AllocHGlobal; a buffer from another allocator cannot be freed this way.
        /// </summary>
        public static void IMA_SLFreeMemory(IntPtr ptr) { Marshal.FreeHGlobal(ptr); }

        public static uint IMA_QueryZoneMaster(string zoneName, StringBuilder hostName, uint hostNameSize, ref IntPtr bindingHandle)
        {
            uint hostId;
            return (uint)Farm.QueryZoneMaster(zoneName, hostName, hostNameSize, ref bindingHandle, out hostId);
        }

        public static uint IMA_QueryZoneMaster2(string zoneName, StringBuilder hostName, ref IntPtr bindingHandle, out uint hostId, bool waitForElection)
        {
            return (uint)Farm.QueryZoneMaster(zoneName, hostName, (uint)hostName.Capacity, ref bindingHandle, out hostId);
        }

        public static int IMA_EnumerateZones(out IntPtr zoneRecords, out uint count) { return Farm.EnumerateZones(out zoneRecords, out count); }

        public static int IMA_EnumerateAllZonesAndServers(bool bReadFromCache, out uint count, out uint zonesCount, out IntPtr hostRecords)
        {
            zonesCount = (uint)Farm.ZoneCount;
            return Farm.EnumerateHosts(String.Empty, false, out hostRecords, out count);
        }

        public static int IMA_ForceElection(string zoneName) { return Farm.ForceElection(zoneName); }
        public static int IMA_EnumerateOnlineHosts(string zoneName, out IntPtr buffer, out uint count) { return Farm.EnumerateHosts(zoneName, true, out buffer, out count); }
        public static int IMA_GetFarmName(StringBuilder farmName) { return Farm.GetFarmName(farmName); }
        public static int IMA_QuerySystemService(uint interfaceId, out IntPtr interfacePointer) { return Farm.QuerySystemService(interfaceId, out interfacePointer); }
        public static int IMA_ReleaseSystemService(uint interfaceId, IntPtr interfacePointer) { return Farm.ReleaseSystemService(interfaceId, interfacePointer); }

        public static int IMA_CreateGenericIMAEventQueue(SubscribeArrayEntry[] eventArray, uint numEvents, uint maxNumberOfEvents, out uint queueHandle) { return Farm.CreateEventQueue(eventArray, numEvents, maxNumberOfEvents, out queueHandle); }
        public static int IMA_WaitGenericIMAEventQueue(uint queueHandle, uint timeout, out ushort subsysId, out ushort eventId, out uint eventDataSize, out IntPtr eventDataPtr) { return Farm.WaitEventQueue(queueHandle, timeout, out subsysId, out eventId, out eventDataSize, out eventDataPtr); }
        public static int IMA_DeleteGenericIMAEventQueue(uint queueHandle) { return Farm.DeleteEventQueue(queueHandle); }
        /// <summary>
        /// Frees with Marshal.FreeHGlobal, so any pointer given here must have come from
        /// Marshal.AllocHGlobal.
        /// </summary>
        public static void IMAFree_RPC_Mem(IntPtr ptr) { Marshal.FreeHGlobal(ptr); }

        public static int IMA_OpenTable(string tableName, out IntPtr tableHandle) { return Farm.Tables.OpenTable(tableName, out tableHandle); }
        public static int IMA_CreateRecord(string recordName, out IntPtr recordHandle, uint flags, uint numberOFAttributes) { return Farm.Tables.CreateRecord(recordName, out recordHandle, flags, numberOFAttributes); }
        public static int IMA_AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue) { return Farm.Tables.AddAttribute(recordHandle, attributeType, attributeName, attributeValue); }
        public static int IMA_QueryAttributes(IntPtr recordHandle, out IntPtr attributeSetHandle) { return Farm.Tables.QueryAttributes(recordHandle, out attributeSetHandle); }
        public static int IMA_CloseAttributeSetHandle(IntPtr attributeSetHandle) { return Farm.Tables.CloseHandle(attributeSetHandle); }
        public static int IMA_GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue) { return Farm.Tables.NextAttribute(attributeSetHandle, true, out attributeName, out attributeValue); }
        public static int IMA_GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue) { return Farm.Tables.NextAttribute(attributeSetHandle, false, out attributeName, out attributeValue); }
        public static int IMA_InsertRecord(IntPtr tableHandle, IntPtr recordHandle) { return Farm.Tables.InsertRecord(tableHandle, recordHandle); }
        public static int IMA_CloseRecordHandle(IntPtr recordHandle) { return Farm.Tables.CloseHandle(recordHandle); }
        public static int IMA_CloseTableHandle(IntPtr tableHandle) { return Farm.Tables.CloseHandle(tableHandle); }
        public static int IMA_QueryRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle) { return Farm.Tables.QueryRecordByName(tableHandle, recordName, out recordHandle); }
        public static int IMA_RemoveRecordByName(IntPtr tableHandle, string recordName) { return Farm.Tables.RemoveRecordByName(tableHandle, recordName); }
        public static int IMA_EnumerateTables(out IntPtr tableRecords, out uint numberOFTables) { return Farm.Tables.EnumerateTables(out tableRecords, out numberOFTables); }
    }
}
