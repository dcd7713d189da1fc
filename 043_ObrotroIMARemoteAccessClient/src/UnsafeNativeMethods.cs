/*
 * Routes each native API call to one of two binding classes, UnsafeNativeMethods32 or
 * UnsafeNativeMethods64, chosen by the pointer size of the running process. Every public method is
 * static and has the same shape: test the cached is32Bit flag, forward all arguments unchanged,
 * and hand back the callee's return value. Callers therefore use one set of signatures whatever
 * the process bitness. The methods are grouped into messaging, census, event-queue and
 * key-value-store regions. Many of them return handles or buffers through out parameters and
 * accept IntPtr handles as inputs. The class stores none of these values, so the caller holds each
 * handle between calls, and the only shared state is is32Bit, which is fixed once the type is
 * initialized.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Obrotro.IMA.RemoteAccessClient
{

    /// <summary>
    /// Has no instance state: every member is static and is reached through the type name, so
    /// behaviour depends only on the arguments and the bitness flag.
    /// </summary>
    internal class UnsafeNativeMethods
    {
        /// <summary>
        /// Private so that no code outside the class can create an instance of a type that holds
        /// only static dispatch methods.
        /// </summary>
        private UnsafeNativeMethods()
        {

        }

        /// <summary>
        /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this is true only when
        /// the process itself runs as 32-bit, even on a 64-bit OS. For example, in a 64-bit process
        /// 8 == 4 is false, and every wrapper takes its 64-bit branch. As a static field
        /// initializer it is evaluated once, before the class is first used, and it is never
        /// reassigned.
        /// </summary>
        static bool is32Bit = IntPtr.Size == 4;

        #region Common IMA APIs

        /// <summary>
        /// Passes serverName straight to the selected binding. The int status comes back unchanged,
        /// and the wrapper adds no checks or exceptions of its own, so failures surface only
        /// through that return value.
        /// </summary>
        public static int InitiateRemoteAccess(string serverName)
        {
            // This two-way test recurs in every method below: true selects the 32-bit binding
            // class, and any other pointer size, such as 8, falls to the 64-bit one.
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.InitiateRemoteAccess(serverName);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.InitiateRemoteAccess(serverName);
            }
        }

        /// <summary>
        /// Takes no arguments and returns the binding's int status as is. Like every wrapper here,
        /// it leaves is32Bit untouched, so both this call and later calls keep targeting the same
        /// binding.
        /// </summary>
        public static int UninitiateRemoteAccess()
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.UninitiateRemoteAccess();
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.UninitiateRemoteAccess();
            }
        }

        #region IMA Messaging functions

        /// <summary>
        /// The binding produces both messageHandle and messageData. C# requires out parameters to
        /// be assigned on every path before return, and each branch meets that by passing them
        /// straight through to the callee. dataSize is a uint, so sizes above int.MaxValue can be
        /// expressed.
        /// </summary>
        public static int IMA_CreateMessage(ushort sourcePortId, MessageCode messageCode, ushort messageVersion, uint dataSize, out IntPtr messageHandle, out IntPtr messageData)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateMessage(sourcePortId, messageCode, messageVersion, dataSize, out messageHandle, out messageData);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateMessage(sourcePortId, messageCode, messageVersion, dataSize, out messageHandle, out messageData);
            }
        }

        /// <summary>
        /// Unlike IMA_CreateMessage, the caller supplies the data pointer and its size as inputs
        /// here, and only messageHandle comes back as an out parameter.
        /// </summary>
        public static int IMA_CreateMessageEx(ushort sourcePortId, MessageCode messageCode, ushort messageVersion, IntPtr messageData, uint dataSize, out IntPtr messageHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateMessageEx(sourcePortId, messageCode, messageVersion, messageData, dataSize, out messageHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateMessageEx(sourcePortId, messageCode, messageVersion, messageData, dataSize, out messageHandle);
            }
        }

        /// <summary>
        /// sourceMessage is an existing handle passed by value as an input. A new handle and a data
        /// pointer come back through out parameters, sized by dataSize.
        /// </summary>
        public static int IMA_CreateReplyMessage(IntPtr sourceMessage, ushort messageVersion, uint dataSize, out IntPtr messageHandle, out IntPtr messageData)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateReplyMessage(sourceMessage, messageVersion, dataSize, out messageHandle, out messageData);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateReplyMessage(sourceMessage, messageVersion, dataSize, out messageHandle, out messageData);
            }
        }

        /// <summary>
        /// Reply counterpart of IMA_CreateMessageEx: the caller provides messageData and dataSize,
        /// and only the new messageHandle is returned through out.
        /// </summary>
        public static int IMA_CreateReplyMessageEx(IntPtr sourceMessage, ushort messageVersion, IntPtr messageData, uint dataSize, out IntPtr messageHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateReplyMessageEx(sourceMessage, messageVersion, messageData, dataSize, out messageHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateReplyMessageEx(sourceMessage, messageVersion, messageData, dataSize, out messageHandle);
            }
        }

        /// <summary>
        /// The handle is passed by value, so the caller's variable still holds the same IntPtr
        /// after the call whatever the binding does with it.
        /// </summary>
        public static int IMA_DeleteMessage(IntPtr messageHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_DeleteMessage(messageHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_DeleteMessage(messageHandle);
            }
        }

        /// <summary>
        /// Overload with three out results: the reply handle, the reply data pointer and the data
        /// size. The compiler picks this overload when the caller passes out arguments, and the
        /// other one when the caller passes plain IntPtr values.
        /// </summary>
        public static int IMA_SendMessage(IntPtr DestinationHostBinding, IntPtr MessageHandle, ushort DestPortId, out IntPtr ReplyMessage, out IntPtr ReplyMessageData, out uint ReplyMessageDataSize)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessage(DestinationHostBinding, MessageHandle, DestPortId, out ReplyMessage, out ReplyMessageData, out ReplyMessageDataSize);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessage(DestinationHostBinding, MessageHandle, DestPortId, out ReplyMessage, out ReplyMessageData, out ReplyMessageDataSize);
            }
        }

        /// <summary>
        /// Pointer overload: the caller passes the addresses where the three reply results should
        /// be written, for example memory it allocated itself, and reads them after the call.
        /// Nothing here inspects or validates those addresses before forwarding.
        /// </summary>
        public static int IMA_SendMessage(IntPtr DestinationHostBinding, IntPtr MessageHandle, ushort DestPortId, IntPtr pReplyMessage, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessage(DestinationHostBinding, MessageHandle, DestPortId, pReplyMessage, pReplyMessageData, pReplyMessageDataSize);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessage(DestinationHostBinding, MessageHandle, DestPortId, pReplyMessage, pReplyMessageData, pReplyMessageDataSize);
            }
        }

        /// <summary>
        /// Takes two handles by value, the original message and the reply. Neither caller variable
        /// is changed, and the status is returned unchanged.
        /// </summary>
        public static int IMA_SendReplyMessage(IntPtr OriginalMessageHandle, IntPtr ReplyMessageHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendReplyMessage(OriginalMessageHandle, ReplyMessageHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendReplyMessage(OriginalMessageHandle, ReplyMessageHandle);
            }
        }

        /// <summary>
        /// messageCode arrives already typed as the MessageCode enum, and messageVersion as a
        /// ushort, both through out parameters. The wrapper performs no conversion or range check
        /// on the code value.
        /// </summary>
        public static int IMA_GetMessageCode(IntPtr messageHandle, out MessageCode messageCode, out ushort messageVersion)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetMessageCode(messageHandle, out messageCode, out messageVersion);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetMessageCode(messageHandle, out messageCode, out messageVersion);
            }
        }

        /// <summary>
        /// flags is forwarded as a raw uint. This wrapper neither combines nor checks bits, so
        /// whatever mask the caller builds reaches the binding unchanged.
        /// </summary>
        public static int IMA_SetMessageFlags(IntPtr messageHandle,uint flags)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SetMessageFlags(messageHandle, flags);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SetMessageFlags(messageHandle, flags);
            }
        }

        /// <summary>
        /// Read side of IMA_SetMessageFlags, with the same uint width. The value returned through
        /// out is whatever the binding wrote.
        /// </summary>
        public static int IMA_GetMessageFlags(IntPtr messageHandle, out uint flags)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetMessageFlags(messageHandle, out flags);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetMessageFlags(messageHandle, out flags);
            }
        }

        /// <summary>
        /// HostId is passed by value, so the binding receives a copy and the caller's struct stays
        /// unchanged. deleteRequestMessage is forwarded as given. The reply handle, data pointer
        /// and size come back through out parameters, which also selects this overload over the
        /// pointer form.
        /// </summary>
        public static int IMA_SendMessageByHostId(IntPtr requestMessage, HostId destHostId, ushort destPortId, out IntPtr replyMessageHandle, out IntPtr replyMessageData, out UInt32 replyMessageDataSize, [MarshalAs(UnmanagedType.Bool)]bool deleteRequestMessage)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessageByHostId(requestMessage, destHostId, destPortId, out replyMessageHandle, out replyMessageData, out replyMessageDataSize, deleteRequestMessage);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessageByHostId(requestMessage, destHostId, destPortId, out replyMessageHandle, out replyMessageData, out replyMessageDataSize, deleteRequestMessage);
            }
        }

        /// <summary>
        /// Pointer form of IMA_SendMessageByHostId. The three reply locations are caller-chosen
        /// addresses rather than out variables, and all arguments are forwarded in the same order
        /// as in the out overload.
        /// </summary>
        public static int IMA_SendMessageByHostId(IntPtr requestMessage, HostId destHostId, ushort destPortId, IntPtr pReplyMessageHandle, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize, [MarshalAs(UnmanagedType.Bool)]bool deleteRequestMessage)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessageByHostId(requestMessage, destHostId, destPortId, pReplyMessageHandle, pReplyMessageData, pReplyMessageDataSize, deleteRequestMessage);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessageByHostId(requestMessage, destHostId, destPortId, pReplyMessageHandle, pReplyMessageData, pReplyMessageDataSize, deleteRequestMessage);
            }
        }

        /// <summary>
        /// Addresses the message by a uint serviceId instead of a host binding or HostId. The reply
        /// handle, data and size come back through out parameters.
        /// </summary>
        public static int IMA_SendMessageByServiceId(uint serviceId, IntPtr messageHandle, out IntPtr replyMessageHandle, out IntPtr replyMessageData, out UInt32 replyMessageDataSize)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessageByServiceId(serviceId, messageHandle, out replyMessageHandle, out replyMessageData, out replyMessageDataSize);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessageByServiceId(serviceId, messageHandle, out replyMessageHandle, out replyMessageData, out replyMessageDataSize);
            }
        }

        /// <summary>
        /// Same call as the out overload above, but the reply destinations are addresses the caller
        /// provides. The compiler chooses it when plain IntPtr arguments are passed in place of out
        /// variables.
        /// </summary>
        public static int IMA_SendMessageByServiceId(uint serviceId, IntPtr messageHandle, IntPtr pReplyMessageHandle, IntPtr pReplyMessageData, IntPtr pReplyMessageDataSize)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_SendMessageByServiceId(serviceId, messageHandle, pReplyMessageHandle, pReplyMessageData, pReplyMessageDataSize);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_SendMessageByServiceId(serviceId, messageHandle, pReplyMessageHandle, pReplyMessageData, pReplyMessageDataSize);
            }
        }

        /// <summary>
        /// portId is the only input; the port handle is returned through out. That is the same
        /// IntPtr kind that IMA_DestroyMessagePort and IMA_WaitForMessagePortMessage accept.
        /// </summary>
        public static int IMA_CreateMessagePort(ushort portId, out IntPtr messagePortHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateMessagePort(portId, out messagePortHandle); 
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateMessagePort(portId, out messagePortHandle); 
            }
        }

        /// <summary>
        /// Takes the handle by ref, so the caller must assign its variable before the call. Any
        /// value the binding writes back is then visible in that variable afterwards, unlike the
        /// by-value handle parameters elsewhere in this class.
        /// </summary>
        public static int IMA_DestroyMessagePort(ref IntPtr messagePortHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_DestroyMessagePort(ref messagePortHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_DestroyMessagePort(ref messagePortHandle);
            }
        }

        /// <summary>
        /// One input and six out results: the reply acknowledgement handle, the message handle, its
        /// code, its version, a data pointer and its size. All six are assigned by the forwarded
        /// call in either branch.
        /// </summary>
        public static int IMA_WaitForMessagePortMessage(IntPtr messagePortHandle, out IntPtr replyAckHandle, out IntPtr messageHandle, out MessageCode messageCode, out ushort messageVersion, out IntPtr messageData, out uint messageSize)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_WaitForMessagePortMessage(messagePortHandle, out replyAckHandle, out messageHandle, out messageCode, out messageVersion, out messageData, out messageSize);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_WaitForMessagePortMessage(messagePortHandle, out replyAckHandle, out messageHandle, out messageCode, out messageVersion, out messageData, out messageSize);
            }
        }

        /// <summary>
        /// ref for the same reason as IMA_DestroyMessagePort: the caller's replyAckHandle variable
        /// goes in, and it carries back whatever value the binding stores into it.
        /// </summary>
        public static int IMA_AcknowledgeReplySent(ref IntPtr replyAckHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_AcknowledgeReplySent(ref replyAckHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_AcknowledgeReplySent(ref replyAckHandle);
            }
        }

        /// <summary>
        /// serviceId and the SubSystemId value are forwarded as they are. This is the same pair of
        /// arguments that IMA_UnregisterService takes, so a caller can pass the same values to
        /// both.
        /// </summary>
        public static int IMA_RegisterService(uint serviceId, SubSystemId subSystemId)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_RegisterService(serviceId, subSystemId);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_RegisterService(serviceId, subSystemId);
            }
        }

        /// <summary>
        /// Mirror of IMA_RegisterService with identical parameter types. The status from the
        /// binding is returned without interpretation.
        /// </summary>
        public static int IMA_UnregisterService(uint serviceId, SubSystemId subSystemId)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_UnregisterService(serviceId, subSystemId);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_UnregisterService(serviceId, subSystemId);
            }
        }
        #endregion

        #region Census APIs

        /// <summary>
        /// HostRecordStruct is a value type, so ref is what lets the binding's writes reach the
        /// caller's variable; passing it by value would fill only a copy. The caller must also
        /// initialize the struct before the call, because ref requires it.
        /// </summary>
        public static int IMA_GetHostRecordByName(string hostName, ref HostRecordStruct hostRecord)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetHostRecordByName(hostName, ref hostRecord);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetHostRecordByName(hostName, ref hostRecord);
            }
        }

        /// <summary>
        /// Same ref struct handling as the by-name lookup, but keyed by a HostId passed by value.
        /// </summary>
        public static int IMA_GetHostRecordById(HostId hostId, ref HostRecordStruct hostRecord)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetHostRecordById(hostId, ref hostRecord);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetHostRecordById(hostId, ref hostRecord);
            }
        }

        /// <summary>
        /// No lookup key at all: only the ref record is forwarded, so the caller's struct is both
        /// the input and the result holder.
        /// </summary>
        public static int IMA_GetLocalHostRecord(ref HostRecordStruct hostRecord)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetLocalHostRecord(ref hostRecord);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetLocalHostRecord(ref hostRecord);
            }
        }



        /// <summary>
        /// Returns a pointer to host records plus a count through out parameters. The wrapper does
        /// not read the records, so the caller walks the buffer using numberOfHosts.
        /// </summary>
        public static int IMA_EnumerateHosts(string zoneName, out IntPtr hostRecordPointer, out UInt32 numberOfHosts)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_EnumerateHosts(zoneName, out hostRecordPointer, out numberOfHosts);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_EnumerateHosts(zoneName, out hostRecordPointer, out numberOfHosts);
            }
        }

        /// <summary>
        /// Returns void, so no status is available. Each branch ends with an explicit return
        /// immediately after forwarding ptr.
        /// </summary>
        public static void IMA_SLFreeMemory(IntPtr ptr)
        {
            if(is32Bit) 
            {
                // 32 bit code
                RemoteAccessClient.UnsafeNativeMethods32.IMA_SLFreeMemory(ptr);
                // Leaves the method as soon as the 32-bit binding has been called.
                return;
            }
            else
            {
                // 64 bit code
                RemoteAccessClient.UnsafeNativeMethods64.IMA_SLFreeMemory(ptr);
                // Leaves the method as soon as the 64-bit binding has been called.
                return;
            }

        }

        /// <summary>
        /// Returns uint rather than the int used by most methods here. hostNameSize is forwarded
        /// separately from the hostName builder, so nothing in this wrapper ties it to the
        /// builder's capacity. bindingHandle is ref, so the caller's value goes in and any
        /// replacement comes back.
        /// </summary>
        public static uint IMA_QueryZoneMaster(string zoneName, StringBuilder hostName, uint hostNameSize, ref IntPtr bindingHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_QueryZoneMaster(zoneName, hostName, hostNameSize, ref bindingHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_QueryZoneMaster(zoneName, hostName, hostNameSize, ref bindingHandle);
            }
        }

        /// <summary>
        /// Differs from IMA_QueryZoneMaster: it has no size argument for the hostName builder, it
        /// adds an out hostId and a waitForElection flag, and it keeps the ref bindingHandle and
        /// the uint return.
        /// </summary>
        public static uint IMA_QueryZoneMaster2(string zoneName, StringBuilder hostName, ref IntPtr bindingHandle, out uint hostId, bool waitForElection)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_QueryZoneMaster2(zoneName, hostName, ref bindingHandle, out hostId, waitForElection);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_QueryZoneMaster2(zoneName, hostName, ref bindingHandle, out hostId, waitForElection);
            }
        }

        /// <summary>
        /// Produces a record pointer and a uint count through out parameters. The records stay
        /// unread here and are interpreted by whoever receives the pointer.
        /// </summary>
        public static int IMA_EnumerateZones(out IntPtr zoneRecords, out uint count)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_EnumerateZones(out zoneRecords, out count);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_EnumerateZones(out zoneRecords, out count);
            }
        }

        /// <summary>
        /// Yields two separate counts, count and zonesCount, together with one hostRecords pointer.
        /// bReadFromCache is forwarded as given, so the wrapper has no say in where the data comes
        /// from.
        /// </summary>
        public static int IMA_EnumerateAllZonesAndServers(bool bReadFromCache, out uint count, out uint zonesCount, out IntPtr hostRecords)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_EnumerateAllZonesAndServers(bReadFromCache, out count, out zonesCount, out hostRecords);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_EnumerateAllZonesAndServers(bReadFromCache, out count, out zonesCount, out hostRecords);
            }
        }

        /// <summary>
        /// Only zoneName is forwarded, and the int status is returned unchanged.
        /// </summary>
        public static int IMA_ForceElection(string zoneName)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_ForceElection(zoneName);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_ForceElection(zoneName);
            }
        }

        /// <summary>
        /// Same out pattern as IMA_EnumerateHosts, a buffer pointer plus a count, for the zone
        /// named by zoneName.
        /// </summary>
        public static int IMA_EnumerateOnlineHosts(string zoneName, out IntPtr buffer, out uint count)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_EnumerateOnlineHosts(zoneName, out buffer, out count);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_EnumerateOnlineHosts(zoneName, out buffer, out count);
            }
        }

        /// <summary>
        /// The caller allocates the StringBuilder, and the binding writes into it. No size argument
        /// goes with it, so the builder's own capacity is the only bound visible in this signature.
        /// </summary>
        public static int IMA_GetFarmName(StringBuilder farmName)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetFarmName(farmName);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetFarmName(farmName);
            }
        }

        /// <summary>
        /// The interface pointer comes back through out, keyed by interfaceId.
        /// IMA_ReleaseSystemService takes that same pair of values.
        /// </summary>
        public static int IMA_QuerySystemService(uint interfaceId, out IntPtr interfacePointer)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_QuerySystemService(interfaceId, out interfacePointer);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_QuerySystemService(interfaceId, out interfacePointer);
            }
        }

        /// <summary>
        /// Takes both the id and the pointer by value, matching the two values produced by
        /// IMA_QuerySystemService.
        /// </summary>
        public static int IMA_ReleaseSystemService(uint interfaceId, IntPtr interfacePointer)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_ReleaseSystemService(interfaceId, interfacePointer);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_ReleaseSystemService(interfaceId, interfacePointer);
            }
        }

        #endregion
        #region IMA Event Queue functions

        /// <summary>
        /// numEvents is forwarded separately from eventArray, and this wrapper never compares it
        /// with eventArray.Length. For example, a three-entry array would normally be paired with
        /// numEvents 3. queueHandle is a uint, not an IntPtr, so its width is the same in 32- and
        /// 64-bit processes.
        /// </summary>
        public static int IMA_CreateGenericIMAEventQueue(SubscribeArrayEntry[] eventArray, uint numEvents, uint maxNumberOfEvents, out uint queueHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateGenericIMAEventQueue(eventArray, numEvents, maxNumberOfEvents, out queueHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateGenericIMAEventQueue(eventArray, numEvents, maxNumberOfEvents, out queueHandle);
            }
        }

        /// <summary>
        /// Takes the uint queue handle from IMA_CreateGenericIMAEventQueue and a uint timeout. It
        /// reports the subsystem id, event id, data size and data pointer through out parameters.
        /// </summary>
        public static int IMA_WaitGenericIMAEventQueue(uint queueHandle, uint timeout, out ushort subsysId, out ushort eventId, out uint eventDataSize, out IntPtr eventDataPtr)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_WaitGenericIMAEventQueue(queueHandle, timeout, out subsysId, out eventId, out eventDataSize, out eventDataPtr);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_WaitGenericIMAEventQueue(queueHandle, timeout, out subsysId, out eventId, out eventDataSize, out eventDataPtr);
            }
        }

        /// <summary>
        /// The queue handle is passed by value as a uint, so the caller's copy keeps its value
        /// after the call.
        /// </summary>
        public static int IMA_DeleteGenericIMAEventQueue(uint queueHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_DeleteGenericIMAEventQueue(queueHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_DeleteGenericIMAEventQueue(queueHandle);
            }
        }

        /// <summary>
        /// Void like IMA_SLFreeMemory: no status comes back, and each branch returns right after
        /// forwarding ptr.
        /// </summary>
        public static void IMAFree_RPC_Mem(IntPtr ptr)
        {
            if(is32Bit) 
            {
                // 32 bit code
                RemoteAccessClient.UnsafeNativeMethods32.IMAFree_RPC_Mem(ptr);
                // Ends the method once the 32-bit binding has been called.
                return;
            }
            else
            {
                // 64 bit code
                RemoteAccessClient.UnsafeNativeMethods64.IMAFree_RPC_Mem(ptr);
                // Ends the method once the 64-bit binding has been called.
                return;
            }
        }
        #endregion
        #endregion

        #region Key Value Store APIs

        /// <summary>
        /// Opens by name and returns the table handle through out. IMA_InsertRecord,
        /// IMA_QueryRecordByName, IMA_RemoveRecordByName and IMA_CloseTableHandle all accept a
        /// handle of this kind.
        /// </summary>
        public static int IMA_OpenTable(string tableName, out IntPtr tableHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_OpenTable(tableName, out tableHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_OpenTable(tableName, out tableHandle);
            }
        }

        /// <summary>
        /// Note that recordHandle is the second argument here, placed between recordName and the
        /// flags, and this order is kept exactly when forwarding. numberOFAttributes is forwarded
        /// as a plain uint with no check.
        /// </summary>
        public static int IMA_CreateRecord(string recordName, out IntPtr recordHandle, uint flags, uint numberOFAttributes)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CreateRecord(recordName, out recordHandle, flags, numberOFAttributes);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CreateRecord(recordName, out recordHandle, flags, numberOFAttributes);
            }
        }

        /// <summary>
        /// attributeType and attributeName are both uints, and the value is a managed string. All
        /// four arguments are forwarded in the order received.
        /// </summary>
        public static int IMA_AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_AddAttribute(recordHandle, attributeType, attributeName, attributeValue);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_AddAttribute(recordHandle, attributeType, attributeName, attributeValue);
            }
        }

        /// <summary>
        /// Produces an attribute set handle through out. IMA_GetFirstAttribute,
        /// IMA_GetNextAttribute and IMA_CloseAttributeSetHandle accept this kind of handle.
        /// </summary>
        public static int IMA_QueryAttributes(IntPtr recordHandle, out IntPtr attributeSetHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_QueryAttributes(recordHandle, out attributeSetHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_QueryAttributes(recordHandle, out attributeSetHandle);
            }
        }

        /// <summary>
        /// The handle is passed by value, so the caller's variable keeps its old IntPtr after the
        /// call.
        /// </summary>
        public static int IMA_CloseAttributeSetHandle(IntPtr attributeSetHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CloseAttributeSetHandle(attributeSetHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CloseAttributeSetHandle(attributeSetHandle);
            }
        }

        /// <summary>
        /// attributeValue is an out string, so the binding's result arrives as a managed string
        /// rather than a raw pointer. attributeName comes back as a uint.
        /// </summary>
        public static int IMA_GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetFirstAttribute(attributeSetHandle, out attributeName, out attributeValue);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetFirstAttribute(attributeSetHandle, out attributeName, out attributeValue);
            }
        }

        /// <summary>
        /// Same outputs as IMA_GetFirstAttribute, taken from the same kind of attribute set handle.
        /// Together the two names point to a first-then-next read over one set.
        /// </summary>
        public static int IMA_GetNextAttribute(IntPtr attributeSetHandle,out uint attributeName, out string attributeValue)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_GetNextAttribute(attributeSetHandle, out attributeName, out attributeValue);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_GetNextAttribute(attributeSetHandle, out attributeName, out attributeValue);
            }
        }

        /// <summary>
        /// Both handles are passed by value: the table handle and the record handle. Only the int
        /// status comes back.
        /// </summary>
        public static int IMA_InsertRecord(IntPtr tableHandle, IntPtr recordHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_InsertRecord(tableHandle, recordHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_InsertRecord(tableHandle, recordHandle);
            }
        }

        /// <summary>
        /// The record handle is passed by value, so the caller's variable is not cleared by this
        /// call.
        /// </summary>
        public static int IMA_CloseRecordHandle(IntPtr recordHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CloseRecordHandle(recordHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CloseRecordHandle(recordHandle);
            }
        }

        /// <summary>
        /// Same by-value handling as IMA_CloseRecordHandle, applied to a table handle.
        /// </summary>
        public static int IMA_CloseTableHandle(IntPtr tableHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_CloseTableHandle(tableHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_CloseTableHandle(tableHandle);
            }
        }

        /// <summary>
        /// Looks up by recordName in the given table and returns the found record handle through
        /// out.
        /// </summary>
        public static int IMA_QueryRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_QueryRecordByName(tableHandle, recordName, out recordHandle);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_QueryRecordByName(tableHandle, recordName, out recordHandle);
            }
        }

        /// <summary>
        /// Takes the table handle and the name by value and returns only the status. No handle is
        /// produced.
        /// </summary>
        public static int IMA_RemoveRecordByName(IntPtr tableHandle, string recordName)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_RemoveRecordByName(tableHandle, recordName);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_RemoveRecordByName(tableHandle, recordName);
            }
        }

        /// <summary>
        /// Returns a table record pointer and numberOFTables through out parameters, the same shape
        /// as the zone and host enumerations above.
        /// </summary>
        public static int IMA_EnumerateTables(out IntPtr tableRecords, out uint numberOFTables)
        {
            if(is32Bit) 
            {
                // 32 bit code
                return RemoteAccessClient.UnsafeNativeMethods32.IMA_EnumerateTables(out tableRecords, out numberOFTables);
            }
            else
            {
                // 64 bit code
                return RemoteAccessClient.UnsafeNativeMethods64.IMA_EnumerateTables(out tableRecords, out numberOFTables);
            }
        }

        #endregion
    }
}
