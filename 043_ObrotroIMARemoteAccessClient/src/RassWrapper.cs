/*
 * Wraps native remote access calls in static methods that mostly share one pattern: check a
 * process-wide initiated flag, validate arguments, call the native function, turn its result code
 * into an IMAException, and copy any native output into managed values. InitiateRemoteAccess must
 * succeed before any method that calls CheckNotDisabled will run, and UnInitiateRemoteAccess
 * switches them off again. Enumeration methods receive a native buffer of back-to-back fixed-size
 * structs, walk it by struct size, convert each entry, and free the buffer in a finally block.
 * Send methods take the message handle by ref and zero it once the native call has taken it, and
 * the event methods build a subscription queue from attributes on a handler's type and poll it.
 */
namespace Obrotro.IMA.RemoteAccessClient
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Runtime.InteropServices;
    
    // The SLWrapper and RASSWrapper classes are merged.
    // You still have to take the biggest precaution while shutting down the Client.. as SL's we are
    // calling static methods.
    internal class RassWrapper
    {
        // Storing this variable as static so that multiple requests for Initiation will be blocked.
        private static volatile bool initiated = false;

        // Making it private so that nobody can call this constructor.
        private RassWrapper()
        {
        }

        /// <summary>
        /// Initiate Service locator
        /// </summary>
        /// <param name="server">server name, use null for local</param>
        public static void InitiateRemoteAccess(string server)
        {
            // A second call while the flag is set does nothing. The flag is set only after the
            // result check returns, so a failed native start leaves it false and a later call
            // tries again.
            if (!initiated)
            {
                int result = UnsafeNativeMethods.InitiateRemoteAccess(server);
                CheckAndThrowIMAException(result);
                initiated = true;
            }
        }

        public static void UnInitiateRemoteAccess()
        {
            if (initiated)
            {
                int result = UnsafeNativeMethods.UninitiateRemoteAccess();
                // The flag is cleared before the result check. Even when the native uninitiation
                // reports an error, the wrapper counts as disabled, and every gated method throws
                // from then on.
                initiated = false;
                CheckAndThrowIMAException(result);
            }
        }


        public static HostRecord GetHostRecordByName(string hostName)
        {
            // The disabled check runs before argument validation, so a null hostName on an
            // uninitiated client raises IMAException, not ArgumentNullException.
            CheckNotDisabled();

            if (hostName == null)
            {
                throw new ArgumentNullException("hostName");
            }

            HostRecordStruct record = new HostRecordStruct();
            // The struct's size field is filled from the managed layout's marshaled size before
            // the native call writes the rest of the record.
            record.SizeOfHostRecord = (uint)Marshal.SizeOf(record);

            int result = UnsafeNativeMethods.IMA_GetHostRecordByName(hostName, ref record);
            CheckAndThrowIMAException(result);

            // The conversion runs only after the result check has passed, so a failed lookup never
            // produces a HostRecord.
            return record.ConvertToHostRecord();
        }


        public static HostRecord GetHostRecordById(HostId hostId)
        {
            CheckNotDisabled();

            HostRecordStruct record = new HostRecordStruct();
            record.SizeOfHostRecord = (uint)Marshal.SizeOf(record);

            int result = UnsafeNativeMethods.IMA_GetHostRecordById(hostId, ref record);
            CheckAndThrowIMAException(result);

            return record.ConvertToHostRecord();
        }


        public static HostRecord GetLocalHostRecord()
        {
            CheckNotDisabled();

            HostRecordStruct record = new HostRecordStruct();
            record.SizeOfHostRecord = (uint)Marshal.SizeOf(record);

            int result = UnsafeNativeMethods.IMA_GetLocalHostRecord(ref record);
            CheckAndThrowIMAException(result);

            return record.ConvertToHostRecord();
        }


        public static string GetZoneMaster(string zone)
        {
            CheckNotDisabled();

            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            // Buffer length selected to be 1000 (temporary value)...
            StringBuilder master = new StringBuilder(1000);
            
            // This starts at zero and is passed by ref. Whatever the native call writes back is
            // not read.
            IntPtr replyAckHandle = IntPtr.Zero;
                        
            // The length argument matches the builder's capacity of 1000 characters. The method
            // returns whatever text the native call left in the builder.
            UnsafeNativeMethods.IMA_QueryZoneMaster(zone, master, 1000, ref replyAckHandle);
            
            return master.ToString();
        }


        public static void ForceElection(string zone)
        {
            CheckNotDisabled();

            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            UnsafeNativeMethods.IMA_ForceElection(zone);
        }


        /// <param name="zoneName">Pass empty string to get a list from all zones.</param>
        public static HostRecord[] EnumerateHosts(string zoneName)
        {
            // Only null is rejected. An empty zoneName is passed through to mean all zones.
            CheckNotDisabled();

            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            // The buffer starts at zero so the finally block can tell whether the native call
            // handed over memory that must be freed.
            IntPtr buffer = IntPtr.Zero;
            try
            {
                uint count;
                int result = UnsafeNativeMethods.IMA_EnumerateHosts(zoneName, out buffer, out count);
                CheckAndThrowIMAException(result);

                // It is legitimate for the Service Locator to return success but provide null buffer 
                // if the Zone Name provided is valid but does not have an online master. This is a special 
                // case causing the marshaling logic below to break.
                if (buffer == IntPtr.Zero)
                {
                    // Nothing is freed on this path, because the finally block skips a zero
                    // buffer.
                    return new HostRecord[0];
                }

                // Marshal.PtrToStructure copies each entry into a managed struct inside the
                // helper, before the finally block releases the native buffer.
                return UnmarshalHostRecords(buffer, count);
            }
            finally
            {
                // This also runs when the result check throws, so a buffer returned together with
                // an error code is still released.
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMA_SLFreeMemory(buffer);
                }
            }
        }

        public static HostRecord[] EnumerateAllHosts(bool useCache)
        {
            CheckNotDisabled();

            IntPtr buffer = IntPtr.Zero;

            try
            {
                uint actualZoneCount;
                uint hostCount;
                // useCache is passed straight through. The native call reports a zone count and a
                // host count along with the buffer.
                int result = UnsafeNativeMethods.IMA_EnumerateAllZonesAndServers(useCache, out actualZoneCount, out hostCount, out buffer);
                CheckAndThrowIMAException(result);

                // It is legitimate for the Service Locator to return success but provide null buffer 
                // if the Zone Name provided is valid but does not have an online master. This is a special 
                // case causing the marshaling logic below to break.
                if (buffer == IntPtr.Zero)
                {
                    return new HostRecord[0];
                }

                // The buffer is read as actualZoneCount entries of HostRecordStruct, and hostCount
                // is not used after the call.
                return UnmarshalHostRecords(buffer, actualZoneCount);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMA_SLFreeMemory(buffer);
                }
            }
        }

        public static HostIdAndName[] EnumerateZoneOnlineHosts(string zoneName)
        {
            CheckNotDisabled();

            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            IntPtr buffer = IntPtr.Zero;
            try
            {
                uint count;
                // This follows the same pattern as EnumerateHosts, except the entries are the
                // smaller id-and-name structs.
                int result = UnsafeNativeMethods.IMA_EnumerateOnlineHosts(zoneName, out buffer, out count);
                CheckAndThrowIMAException(result);

                // It is legitimate for the Service Locator to return success but provide null buffer 
                // if the Zone Name provided is valid but does not have an online master. This is a special 
                // case causing the marshaling logic below to break.
                if (buffer == IntPtr.Zero)
                {
                    return new HostIdAndName[0];
                }

                // Each entry is read as a HostIdAndNameStruct and converted with
                // ConvertToHostIdAndName.
                return UnmarshalHostIdAndNameRecords(buffer, count);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMA_SLFreeMemory(buffer);
                }
            }
        }


        /// <summary>
        /// Interpretes the raw buffer bytes
        /// </summary>
        private static HostRecord[] UnmarshalHostRecords(IntPtr buffer, uint count)
        {
            // The callers that check for a zero buffer before this point turn that case into an
            // empty result. EnumerateZones does not check first, so for it a zero buffer ends here
            // as ArgumentNullException.
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            // count comes from the native call and sets the array length. A count of 0 yields an
            // empty array without reading the buffer.
            HostRecord[] records = new HostRecord[count];
            uint offset = 0;
            for (int i = 0; i < count; i++)
            {
                // Adding through ToInt64 keeps the address arithmetic correct for both 32-bit and
                // 64-bit pointers. If the struct were 100 bytes, entry 2 would be read at buffer +
                // 200.
                IntPtr hostAddress = new IntPtr(buffer.ToInt64() + offset);

                // Each call allocates a new managed struct from the bytes at that address, so the
                // result does not alias the native buffer.
                HostRecordStruct recordStruct = (HostRecordStruct)Marshal.PtrToStructure(hostAddress, typeof(HostRecordStruct));

                // Entries are assumed to sit back to back with a stride of exactly Marshal.SizeOf
                // of the struct. A different native packing would shift every entry after the
                // first.
                records[i] = recordStruct.ConvertToHostRecord();

                // Move over the structure
                offset += (uint)Marshal.SizeOf(typeof(HostRecordStruct));
            }
            return records;
        }

        /// <summary>
        /// Interpretes the raw buffer bytes
        /// </summary>
        private static HostIdAndName[] UnmarshalHostIdAndNameRecords(IntPtr buffer, uint count)
        {
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            // This mirrors UnmarshalHostRecords, with HostIdAndNameStruct as the stride.
            HostIdAndName[] records = new HostIdAndName[count];
            uint offset = 0;
            for (int i = 0; i < count; i++)
            {
                IntPtr hostAddress = new IntPtr(buffer.ToInt64() + offset);

                HostIdAndNameStruct recordStruct = (HostIdAndNameStruct)Marshal.PtrToStructure(hostAddress, typeof(HostIdAndNameStruct));

                records[i] = recordStruct.ConvertToHostIdAndName();

                // Move over the structure
                offset += (uint)Marshal.SizeOf(typeof(HostIdAndNameStruct));
            }
            return records;
        }
        
        private static string[] UnmarshalZoneRecords(IntPtr buffer, uint count)
        {
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            // This also throws on a zero buffer, and walks the buffer with ZoneRecordStruct as the
            // stride.
            string[] records = new string[count];
            uint offset = 0;
            for (int i = 0; i < count; i++)
            {
                IntPtr hostAddress = new IntPtr(buffer.ToInt64() + offset);
                ZoneRecordStruct recordStruct = (ZoneRecordStruct)Marshal.PtrToStructure(hostAddress, typeof(ZoneRecordStruct));
                // Only the zone name is kept from each struct, and any other fields are dropped.
                records[i] = recordStruct.ZoneName;

                // Move over the structure
                offset += (uint)Marshal.SizeOf(typeof(ZoneRecordStruct));
            }
            return records;
        }

        private static IList<string> UnmarshalTableRecords(IntPtr buffer, uint count)
        {
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            // A list is used here, although count is known up front, because the second pass
            // rewrites entries in place.
            IList<string> records = new List<string>();
            uint offset = 0;
            for (int i = 0; i < count; i++)
            {
                IntPtr tableAddress = new IntPtr(buffer.ToInt64() + offset);
                // Each table name fills a fixed slot of 256 UTF-16 characters. Reading with an
                // explicit length returns all 256, including the padding nulls after the name.
                string record = Marshal.PtrToStringUni(tableAddress, 256);

                records.Add(record);

                // Move over the structure 256 characters of 2 bytes each.
                offset += 256 * 2;
            }

            // The padding is removed in a separate pass. "Zones" read as 5 letters plus 251 nulls
            // becomes "Zones". Only trailing nulls are stripped, so anything after an embedded
            // null stays.
            for (int i = 0; i < records.Count; i++)
            {
                records[i] = records[i].TrimEnd("\0".ToCharArray());
            }
            return records;
        }

        public static string[] EnumerateZones()
        {
            CheckNotDisabled();

            IntPtr buffer = IntPtr.Zero;

            try
            {
                uint count;
                // The native call returns the buffer and the number of zone structs in it.
                int result = UnsafeNativeMethods.IMA_EnumerateZones(out buffer, out count);
                CheckAndThrowIMAException(result);

                // Unlike the host enumerations, a zero buffer on success is not turned into an
                // empty array. It reaches UnmarshalZoneRecords, which throws
                // ArgumentNullException.
                return UnmarshalZoneRecords(buffer, count);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMA_SLFreeMemory(buffer);
                }
            }
        }


        /// <summary>
        /// The method returns the new message handle and passes back through buffer the native
        /// pointer produced for numBytes of message data. That handle is what the send methods
        /// consume and DeleteMessage releases.
        /// </summary>
        public static IntPtr CreateMessage(ushort sourcePortId, MessageCode msgCode, ushort msgVer, uint numBytes, out IntPtr buffer)
        {
            CheckNotDisabled();

            IntPtr messageHandle;

            int result = UnsafeNativeMethods.IMA_CreateMessage(sourcePortId, msgCode, msgVer, numBytes, out messageHandle, out buffer);
            CheckAndThrowIMAException(result);

            return messageHandle;
        }


        /// <summary>
        /// The reply is built from an existing message handle, so the source handle is validated
        /// before the native call.
        /// </summary>
        public static IntPtr CreateReplyMessage(IntPtr sourceMessage, ushort msgVer, uint numBytes, out IntPtr buffer)
        {
            CheckNotDisabled();

            if (sourceMessage == IntPtr.Zero)
            {
                throw new ArgumentNullException("sourceMessage");
            }

            IntPtr handle;

            int result = UnsafeNativeMethods.IMA_CreateReplyMessage(sourceMessage, msgVer, numBytes, out handle, out buffer);
            CheckAndThrowIMAException(result);

            return handle;
        }


        public static void DeleteMessage(ref IntPtr message)
        {
            CheckNotDisabled();

            if (message == IntPtr.Zero)
            {
                throw new ArgumentNullException("message");
            }
            
            // The caller's variable is cleared before the result check, even when the delete
            // reports an error. Any later use of the same variable then hits a zero-handle check
            // instead of passing the stale handle.
            int result = UnsafeNativeMethods.IMA_DeleteMessage(message);
            message = IntPtr.Zero;

            CheckAndThrowIMAException(result);
        }


        public static void GetMessageCodeAndVersion(IntPtr messageHandle, out MessageCode code, out ushort version)
        {
            CheckNotDisabled();

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }

            int result = UnsafeNativeMethods.IMA_GetMessageCode(messageHandle, out code, out version);
            CheckAndThrowIMAException(result);
        }


        public static uint GetMessageFlags(IntPtr messageHandle)
        {
            CheckNotDisabled();

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }

            uint flags;
            int result = UnsafeNativeMethods.IMA_GetMessageFlags(messageHandle, out flags);
            CheckAndThrowIMAException(result);

            return flags;
        }

        /// <summary>
        /// This sends through a binding handle and waits for a reply. Both the reply handle and a
        /// managed copy of the reply data come back to the caller.
        /// </summary>
        public static void SendMessage(IntPtr bindingHandle, ref IntPtr messageHandle, ushort portId, out IntPtr replyMessageHandle, out byte[] data)
        {
            CheckNotDisabled();

            if (bindingHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("bindingHandle");
            }

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }

            IntPtr replyDataBuffer;
            uint replyDataSize;
            int result = UnsafeNativeMethods.IMA_SendMessage(bindingHandle, messageHandle, portId, out replyMessageHandle,
                                                             out replyDataBuffer, out replyDataSize);
            // The request handle is zeroed whatever the result, because sending hands it to the
            // native side. A later DeleteMessage on the same variable throws ArgumentNullException
            // instead of deleting it twice.
            messageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);

            // The reply bytes are copied into a managed array of exactly replyDataSize. A size of
            // 0 gives an empty array.
            byte[] localBuffer = new byte[replyDataSize];
            Marshal.Copy(replyDataBuffer, localBuffer, 0, (int)replyDataSize);
            data = localBuffer;
        }

        public static void SendMessage(IntPtr bindingHandle, ref IntPtr messageHandle, ushort portId)
        {
            CheckNotDisabled();

            if (bindingHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("bindingHandle");
            }

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }
            // This overload sends without a reply, passing IntPtr.Zero for all three reply
            // outputs.
            int result = UnsafeNativeMethods.IMA_SendMessage(bindingHandle, messageHandle, portId, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            messageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);
        }

        public static void SendMessage(ref IntPtr requestMessageHandle, HostId hostId, ushort portId, out IntPtr replyMessageHandle, out byte[] data, bool deleteRequest)
        {
            CheckNotDisabled();

            if (requestMessageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("requestMessageHandle");
            }

            IntPtr replyDataBuffer;
            uint replyDataSize;
            int result = UnsafeNativeMethods.IMA_SendMessageByHostId(requestMessageHandle, hostId, portId, out replyMessageHandle, out replyDataBuffer, out replyDataSize, deleteRequest);
            // The handle is cleared only when deleteRequest is true, matching the flag given to
            // the native call. With false, the caller still holds a nonzero handle and remains
            // responsible for DeleteMessage.
            if (deleteRequest)
                requestMessageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);

            // The copy happens only after the result check, so on an error data is never assigned
            // and the exception propagates.
            byte[] localBuffer = new byte[replyDataSize];
            Marshal.Copy(replyDataBuffer, localBuffer, 0, (int)replyDataSize);
            data = localBuffer;

        }
 
        public static void SendMessage(ref IntPtr requestMessageHandle, HostId hostId, ushort portId, bool deleteRequest)
        {
            CheckNotDisabled();

            if (requestMessageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("requestMessageHandle");
            }

            int result = UnsafeNativeMethods.IMA_SendMessageByHostId(
                requestMessageHandle, hostId, portId, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, deleteRequest);
            if (deleteRequest)
                requestMessageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);
        }

        public static void SendMessageByServiceId(ServiceId serviceId, ref IntPtr messageHandle)
        {
            CheckNotDisabled();

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }

            // Zero pointers stand in for the reply outputs, so this overload sends without
            // collecting a reply.
            int result = UnsafeNativeMethods.IMA_SendMessageByServiceId(
                serviceId.Value, messageHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            messageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);
        }

        public static void SendMessageByServiceId(ServiceId serviceId, ref IntPtr messageHandle, out IntPtr replyMessageHandle, out byte[] data)
        {
            CheckNotDisabled();

            if (messageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("messageHandle");
            }

            IntPtr replyDataBuffer = IntPtr.Zero;
            uint replyDataSize = 0;
            int result = UnsafeNativeMethods.IMA_SendMessageByServiceId(
                serviceId.Value, messageHandle, out replyMessageHandle, out replyDataBuffer, out replyDataSize);

            // As with the other sends, the handle is given up whatever the native result.
            messageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);

            byte[] localBuffer = new byte[replyDataSize];
            Marshal.Copy(replyDataBuffer, localBuffer, 0, (int)replyDataSize);
            data = localBuffer;
        }


        public static void SendReplyMessage(IntPtr requestMessageHandle, ref IntPtr replyMessageHandle)
        {
            CheckNotDisabled();

            if (requestMessageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("requestMessageHandle");
            }
            if (replyMessageHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("replyMessageHandle");
            }

            // The request handle is passed by value and stays with the caller. Only the reply
            // handle is consumed and zeroed.
            int result = UnsafeNativeMethods.IMA_SendReplyMessage(requestMessageHandle, replyMessageHandle);
            replyMessageHandle = IntPtr.Zero;

            CheckAndThrowIMAException(result);
        }


        public static IntPtr CreateMessagePort(ushort portId)
        {
            CheckNotDisabled();

            IntPtr portHandle;
            // The port is created for portId. The returned handle is what
            // TryWaitForMessagePortMessage reads from and DestroyMessagePort releases.
            int result = UnsafeNativeMethods.IMA_CreateMessagePort(portId, out portHandle);
            CheckAndThrowIMAException(result);
            return portHandle;
        }


        public static void DestroyMessagePort(ref IntPtr handle)
        {
            CheckNotDisabled();

            if (handle == IntPtr.Zero)
            {
                throw new ArgumentNullException("handle");
            }

            // The handle goes by ref, so whatever value the native call writes back reaches the
            // caller's variable.
            int result = UnsafeNativeMethods.IMA_DestroyMessagePort(ref handle);
            CheckAndThrowIMAException(result);
        }


        /// <summary>
        /// This returns the raw native result instead of throwing, so the caller decides what each
        /// non-zero code means. On such results, the out handles hold whatever the native call
        /// wrote.
        /// </summary>
        public static int TryWaitForMessagePortMessage(IntPtr portHandle, out IntPtr replyAckHandle, out IntPtr messageHandle,
                                            out MessageCode messageCode, out ushort messageVersion, out byte[] messageData)
        {
            CheckNotDisabled();
            
            // Reset the data buffer
            messageData = null;

            if (portHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("portHandle");
            }

            IntPtr messageBuffer;
            uint messageDataSize;
            // The reply-ack handle comes back from the same call. Callers pass it to
            // AcknowledgeReplySent once a reply has been sent.
            int result = UnsafeNativeMethods.IMA_WaitForMessagePortMessage(portHandle, out replyAckHandle,
                out messageHandle, out messageCode, out messageVersion, out messageBuffer, out messageDataSize);

            if (result == 0)
            {                
                // A success with no data buffer is treated as no message. The handle is cleared,
                // so the copy below is skipped and messageData stays null.
                if (messageBuffer == IntPtr.Zero)
                {
                    messageHandle = IntPtr.Zero;
                }

                if (messageHandle != IntPtr.Zero)
                {
                    // The data is copied only for a live message handle. A messageDataSize of 0
                    // gives an empty array.
                    messageData = new byte[messageDataSize]; 
                    Marshal.Copy(messageBuffer, messageData, 0, (int)messageDataSize);
                }
            }

            return result;
        }


        public static void AcknowledgeReplySent(ref IntPtr replyAckHandle)
        {
            CheckNotDisabled();
            if (replyAckHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException("replyAckHandle");
            }

            // The handle is traced as its numeric value before the native acknowledgement.
            Trace.WriteLine("Acking: " + replyAckHandle);
            
            int result = UnsafeNativeMethods.IMA_AcknowledgeReplySent(ref replyAckHandle);
            CheckAndThrowIMAException(result);
        }


        public static void RegisterService(ServiceId serviceId, SubSystemId subSystemId)
        {
            CheckNotDisabled();

            // Services are keyed by the numeric value of the ServiceId together with the
            // subsystem, and UnregisterService takes the same pair.
            int result = UnsafeNativeMethods.IMA_RegisterService(serviceId.Value, subSystemId);
            CheckAndThrowIMAException(result);
        }


        public static void UnregisterService(ServiceId serviceId, SubSystemId subSystemId)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_UnregisterService(serviceId.Value, subSystemId);
            CheckAndThrowIMAException(result);
        }


        public static string GetFarmName()
        {
            CheckNotDisabled();

            // The builder's capacity of 128 characters is the room the native call has for the
            // farm name.
            StringBuilder farmName = new StringBuilder(128);

            int result = UnsafeNativeMethods.IMA_GetFarmName(farmName);
            
            CheckAndThrowIMAException(result);

            return farmName.ToString();
        }

        
        /// <summary>
        /// This and the other system-service and event methods below skip CheckNotDisabled, so they
        /// run even when remote access is not initiated.
        /// </summary>
        public static IntPtr QuerySystemService(SystemServiceId id)
        {
            IntPtr address;
            int result = UnsafeNativeMethods.IMA_QuerySystemService((uint) id, out address);

            // EntryNotFound is turned into IntPtr.Zero instead of an exception, so callers can
            // test for an absent service. Every other code goes through the normal result check.
            if ( result == IMAResult.EntryNotFound.Value)
            {
                return IntPtr.Zero;
            }

            CheckAndThrowIMAException(result);
            return address;
        }


        public static void ReleaseSystemService(SystemServiceId id, IntPtr handle)
        {
            int result = UnsafeNativeMethods.IMA_ReleaseSystemService((uint) id, handle);
            CheckAndThrowIMAException(result);
        }

        public static bool RegisterForEvents(object handler, out uint handle)
        {
            // If the handler's type has no event-handler attributes, the method returns false with
            // handle left at 0, and no native queue is created.
            NotificationEventHandlerAttribute[] attList = NotificationEventHandlerAttribute.GetCustomAttributes(handler.GetType());
            handle = 0;
            if (attList.Length == 0)
            {
                return false;
            }

            NotificationEventSettingsAttribute settings = NotificationEventSettingsAttribute.GetCustomAttribute(handler.GetType());
            // The queue length hint defaults to 50 unless the type also carries a settings
            // attribute.
            UInt32 queueLengthHint = 50;
            if (settings != null)
            {
                queueLengthHint = settings.QueueLengthHint;
            }

            // One subscription entry is built per attribute, in attribute order. The source
            // subsystem is narrowed to 16 bits and the scope to 32 bits, to fit the native entry
            // layout.
            SubscribeArrayEntry[] ev = new SubscribeArrayEntry[attList.Length];
            int count;
            for (count = 0; count < attList.Length; count++)
            {
                SubscribeArrayEntry temp = new SubscribeArrayEntry();
                temp.EventId = attList[count].EventId;
                temp.SubsysId = (UInt16)attList[count].SourceSubSystem;
                temp.Scope = (UInt32)attList[count].Scope;
                ev[count] = temp;
            }

            // The returned handle identifies the queue for WaitForEvents and UnregisterForEvents.
            // True is returned only after the native call succeeded.
            int result = UnsafeNativeMethods.IMA_CreateGenericIMAEventQueue(ev, (UInt32)ev.Length, queueLengthHint, out handle);
            CheckAndThrowIMAException(result);

            return true;
        }

        public static void UnregisterForEvents(uint handle)
        {
            int result = UnsafeNativeMethods.IMA_DeleteGenericIMAEventQueue(handle);
            CheckAndThrowIMAException(result);
        }

        /// <summary>
        /// Waits up to a second for the next event of the queue. Returns false when none came; the
        /// queue reports no version, so events carry the default event version 0x0100.
        /// </summary>
        public static bool WaitForEvents(uint handle, out SubSystemId subsystemId, out ushort eventId, out ushort version, out byte[] data)
        {
            ushort subsys;
            uint dataSize;
            IntPtr dataPtr;
            // Each wait is bounded at 1000 milliseconds. The subsystem and version outputs are
            // assigned before the result is inspected, so they hold values even on timeout.
            int result = UnsafeNativeMethods.IMA_WaitGenericIMAEventQueue(handle, 1000, out subsys, out eventId, out dataSize, out dataPtr);
            subsystemId = (SubSystemId)subsys;
            version = 0x0100;
            data = null;
            // A timeout is the only non-zero result that returns false instead of throwing. data
            // stays null in that case.
            if (result == IMAResult.Timeout.Value)
            {
                return false;
            }
            CheckAndThrowIMAException(result);
            try
            {
                // The array is allocated even when dataSize is 0, so a successful wait always
                // yields a non-null, possibly empty, array.
                data = new byte[dataSize];
                if (dataSize > 0)
                {
                    Marshal.Copy(dataPtr, data, 0, (int)dataSize);
                }
            }
            finally
            {
                // Event data is released with IMAFree_RPC_Mem, a different routine from the
                // IMA_SLFreeMemory used for enumeration buffers.
                if (dataPtr != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMAFree_RPC_Mem(dataPtr);
                }
            }
            return true;
        }


        public static IntPtr OpenTable(string tableName)
        {
            CheckNotDisabled();

            IntPtr tableHandle = IntPtr.Zero;

            // The table handle this returns is used by InsertRecord, QueryRecordByName and
            // RemoveRecordByName, and is released with CloseTableHandle.
            int result = UnsafeNativeMethods.IMA_OpenTable(tableName, out tableHandle);
            CheckAndThrowIMAException(result);

            return tableHandle;
        }


        /// <summary>
        ///	If we want non system table access, we may need to call the appropriate table open method.
        /// </summary>
        /// <returns></returns>
        public static IntPtr CreateRecord(string recordName, uint flags, uint numberOFAttributes)
        {
            CheckNotDisabled();

            IntPtr recordHandle = IntPtr.Zero;

            // The record handle is filled with AddAttribute and placed with InsertRecord, and
            // CloseRecordHandle releases it.
            int result = UnsafeNativeMethods.IMA_CreateRecord(recordName, out recordHandle, flags, numberOFAttributes);
            CheckAndThrowIMAException(result);

            return recordHandle;
        }


        public static void AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_AddAttribute(recordHandle, attributeType, attributeName, attributeValue);
            CheckAndThrowIMAException(result);
        }


        public static IntPtr QueryAttributes(IntPtr recordHandle)
        {
            CheckNotDisabled();

            IntPtr attributeSetHandle = IntPtr.Zero;

            // The attribute-set handle is read with GetFirstAttribute and then GetNextAttribute,
            // and CloseAttributeSetHandle releases it.
            int result = UnsafeNativeMethods.IMA_QueryAttributes(recordHandle, out attributeSetHandle);
            CheckAndThrowIMAException(result);
            
            return attributeSetHandle;
        }


        public static void CloseAttributeSetHandle(IntPtr attributeSetHandle)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_CloseAttributeSetHandle(attributeSetHandle);    
            CheckAndThrowIMAException(result);
        }
        
        public static void GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue)
        {
            CheckNotDisabled();
            
            // No result code is special-cased here or in GetNextAttribute, so reaching the end of
            // the set can only show up through how IMAException.ThrowIfError treats the returned
            // code.
            int result = UnsafeNativeMethods.IMA_GetFirstAttribute(attributeSetHandle, out attributeName, out attributeValue);
            CheckAndThrowIMAException(result);
        }


        public static void GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_GetNextAttribute(attributeSetHandle, out attributeName, out attributeValue);
            CheckAndThrowIMAException(result);            
        }


        public static void InsertRecord(IntPtr tableHandle, IntPtr recordHandle)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_InsertRecord(tableHandle, recordHandle);
            CheckAndThrowIMAException(result);
        }

        
        public static void CloseTableHandle(IntPtr tableHandle)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_CloseTableHandle(tableHandle);
            CheckAndThrowIMAException(result);
        }


        public static void CloseRecordHandle(IntPtr recordHandle)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_CloseRecordHandle(recordHandle);
            CheckAndThrowIMAException(result);
        }


        public static IntPtr QueryRecordByName(IntPtr tableHandle, string recordName)
        {
            CheckNotDisabled();

            IntPtr recordHandle = IntPtr.Zero;

            int result = UnsafeNativeMethods.IMA_QueryRecordByName(tableHandle, recordName, out recordHandle);
            CheckAndThrowIMAException(result);
            
            return recordHandle;
        }


        public static void RemoveRecordByName(IntPtr tableHandle, string recordName)
        {
            CheckNotDisabled();

            int result = UnsafeNativeMethods.IMA_RemoveRecordByName(tableHandle, recordName);
            CheckAndThrowIMAException(result);
        }


        public static IList<string> EnumerateTables()
        {
            CheckNotDisabled();

            IntPtr buffer = IntPtr.Zero;

            try
            {
                // This initial empty list is replaced by the unmarshaled one once the native call
                // succeeds.
                IList<string> tables = new List<string>();
                uint count;
                int result = UnsafeNativeMethods.IMA_EnumerateTables(out buffer, out count);
                CheckAndThrowIMAException(result);
                // A zero buffer returned with success reaches UnmarshalTableRecords and raises
                // ArgumentNullException, rather than giving an empty list.
                tables = UnmarshalTableRecords(buffer, count);
                return tables;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IMA_SLFreeMemory(buffer);
                }
            }
        }


        private static void CheckAndThrowIMAException(int imaResultCode)
        {
            // Every native result in this class is judged here, except where a method first maps
            // EntryNotFound or Timeout to an ordinary return value.
            IMAException.ThrowIfError(imaResultCode);
        }


        private static void CheckNotDisabled()
        {
            // This reads the same volatile flag that InitiateRemoteAccess sets and
            // UnInitiateRemoteAccess clears.
            if (!initiated)
            {
                throw new IMAException("Remote Access Client disabled");
            }
        }
    }
}
