using System;
using System.Runtime.InteropServices;
using Obrotro.IMA.Framework;

namespace Obrotro.IMA.RemoteAccessClient.FrameworkImpl
{
    /// <summary>
    /// This class represents an Xml/Soap/TCP transport-based message.
    /// </summary>
    internal sealed class RemoteAccessMessageImpl : MessageImpl
    {
        /// <summary>
        /// Native handle of an incoming message this instance owns; IntPtr.Zero when it owns none.
        /// Dispose deletes it when it is non-zero.
        /// </summary>
        private IntPtr handle;

        /// <summary>
        /// Allocates a new message with associated code and version.
        /// </summary>
        /// <param name="code">Message code.</param>
        /// <param name="version">Version for this message.</param>
        public RemoteAccessMessageImpl(MessageCode code, ushort version) : base(code, version)
        {
        }

        /// <summary>
        /// Builds a reply paired with requestMessage; SendReply reads that request's handle through
        /// ReplyFor.
        /// </summary>
        public RemoteAccessMessageImpl(MessageImpl requestMessage, ushort version) : base(requestMessage, version)
        {
        }
   
        /// <summary>
        /// Allocates a message with the given code and version that packages
        /// the incoming message with given handle and data buffer.
        /// </summary>
        /// <param name="handle">Handle for the incoming message, or System.IntPtr.Zero if
        /// no explicit handle is available.</param>
        /// <param name="buffer">Payload buffer for the incoming message.</param>
        /// <param name="code">Message code for the incoming message.</param>
        /// <param name="version">Version number for the incoming message.</param>
        public RemoteAccessMessageImpl(IntPtr handle, byte[] buffer, MessageCode code, ushort version) : base(code, version)
        {
            // The buffer is set before the handle is taken, so a throw here leaves the object
            // owning no native handle.
            SetBuffer(buffer);
            this.handle = handle;
        }

        /// <summary>
        /// Marks that this instance no longer owns the InternalClientMessage handle.
        /// Called by the incoming message dispatching code.
        /// </summary>
        public void DropHandle()
        {
            // After this, Dispose no longer deletes the native message, so ownership has passed
            // elsewhere and the handle is not freed twice.
            this.handle = IntPtr.Zero;
        }

        /// <summary>
        /// Allocates a reply message that is paired with this message.
        /// </summary>
        /// <param name="version">Version number of the reply message.</param>
        /// <returns></returns>
        public override MessageImpl CreateReply(ushort version)
        {
            // The reply keeps a link to this message, so this message's handle must stay valid
            // until SendReply has run.
            return new RemoteAccessMessageImpl(this, version);
        }

        /// <summary>
        /// Sends a message synchronously to the specified host and
        /// given destination port, waiting for a response.
        /// </summary>
        /// <param name="sourcePortId">Source port ID for the reply.</param>
        /// <param name="destHost">Host ID of the destination host, where the destination port is located.</param>
        /// <param name="destPortId">Destination port ID for this message.</param>
        /// <returns>The reply message.</returns>
        public override MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId)
        {
            // Replies with no pool choice go through the general thread pool.
            return Send(sourcePortId, destHost, destPortId, ThreadPoolType.IMAThreadPool);
        }


       public override MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId, ThreadPoolType tptype)
        {
            return SendImpl(sourcePortId, destHost, destPortId, true, tptype);
        }

        /// <summary>
        /// Sends a message synchronously to the specified service
        /// and waits for a response.
        /// </summary>
        /// <param name="sourcePortId">Source port ID for the reply.</param>
        /// <param name="serviceId">Service ID for which this message is intended.</param>
        /// <returns>The reply message.</returns>
        public override MessageImpl Send(ushort sourcePortId, ServiceId serviceId)
        {
            return SendImpl(sourcePortId, serviceId, true);
        }

        /// <summary>
        /// Sends a message synchronously to the specified host and
        /// given destination port, but without waiting for a response.
        /// </summary>
        /// <param name="sourcePortId">Source port ID for the reply.</param>
        /// <param name="destHost">Host ID of the destination host, where the destination port is located.</param>
        /// <param name="destPortId">Destination port ID for this message.</param>
        public override void SendNoReply(ushort sourcePortId, HostId destHost, ushort destPortId)
        {
            SendImpl(sourcePortId, destHost, destPortId, false);
        }

        /// <summary>
        /// Sends a message synchronously to the specified
        /// destination service but without waiting for a response.
        /// </summary>
        /// <param name="sourcePortId">Source port ID for the reply.</param>
        /// <param name="serviceId">Service ID for which this message it intended.</param>
        public override void SendNoReply(ushort sourcePortId, ServiceId serviceId)
        {
            SendImpl(sourcePortId, serviceId, false);
        }

        /// <summary>
        /// Sends a reply to a message originating from this host.
        /// This method can only send replies.
        /// </summary>
        public override void SendReply()
        {
            // The cast assumes the request was a RemoteAccessMessageImpl; a reply for any other
            // kind of message throws InvalidCastException here.
            RemoteAccessMessageImpl inMsg = (RemoteAccessMessageImpl) this.ReplyFor;
            byte[] bufCopy = GetBuffer();
            IntPtr replyPayloadBufPtr;
            // The native reply is sized to the managed payload, which is then copied into the
            // buffer it returns.
            IntPtr hOutMsg = RassWrapper.CreateReplyMessage(inMsg.handle, Version, (uint)bufCopy.Length, out replyPayloadBufPtr);
            try
            {
                // The copy runs inside the try so a failed copy still deletes hOutMsg in the
                // finally.
                Marshal.Copy(bufCopy, 0, replyPayloadBufPtr, bufCopy.Length);
                // On success the wrapper is expected to set hOutMsg to zero, which the finally
                // uses to tell success from failure.
                RassWrapper.SendReplyMessage(inMsg.handle, ref hOutMsg);
            }
            finally
            {
                //
                // If IMA_SendReplyMessage failed, then the output message
                // handle isn't going to be nullified; we need to explicitly
                // destroy it in this case.
                //
                if (hOutMsg != IntPtr.Zero)
                    RassWrapper.DeleteMessage(ref hOutMsg);
            }
        }

        /// <summary>
        /// Errors from deleting the native message are swallowed so the handle is still cleared and
        /// base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (handle != IntPtr.Zero)
                {
                    try
                    {
                        RassWrapper.DeleteMessage(ref handle);
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                handle = IntPtr.Zero;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Sends without a pool choice use the general thread pool.
        /// </summary>
        private MessageImpl SendImpl(ushort sourcePortId, HostId destHost, ushort destPortId, bool expectReply)
        {
            return SendImpl(sourcePortId, destHost, destPortId, expectReply, ThreadPoolType.IMAThreadPool);
        }

        /// <summary>
        /// Sends the same way whether or not a reply is expected; without a reply, hInMsg stays
        /// zero and the result is null.
        /// </summary>
        private MessageImpl SendImpl(ushort sourcePortId, HostId destHost, ushort destPortId, bool expectReply, ThreadPoolType threadPoolType)
        {
            byte[] bufCopy = GetBuffer();
            IntPtr payloadBufPtr;
            // The request form of the code is always sent, even when this message was built from
            // another code.
            IntPtr hOutMsg = RassWrapper.CreateMessage(sourcePortId, MessageCode.AsRequest(), Version, (uint)bufCopy.Length, out payloadBufPtr);
            // Only the latency pool sets a message flag; every other pool type leaves the flags as
            // they are.
            if (threadPoolType == ThreadPoolType.RT_Latency)
            {
                //
                // Mark this Message with a latency thread pool flag.
                //
                UnsafeNativeMethods.IMA_SetMessageFlags(hOutMsg, 2u);
            }
            // The flag is set before this try, so a throw from IMA_SetMessageFlags skips the
            // finally and does not delete hOutMsg.
            try
            {
                Marshal.Copy(bufCopy, 0, payloadBufPtr, bufCopy.Length);
                IntPtr hInMsg = IntPtr.Zero;
                byte[] payloadRecv = null;
                try
                {
                    if (expectReply)
                    {
                        if (destHost == HostId.Local)
                        {
                            // A handle of -1 is passed as the destination when sending to the
                            // local host instead of routing by host ID.
                            IntPtr destHandle = new IntPtr(-1);
                            RassWrapper.SendMessage(destHandle, ref hOutMsg, destPortId, out hInMsg, out payloadRecv);
                        }
                        else
                        {
                            RassWrapper.SendMessage(ref hOutMsg, destHost, destPortId, out hInMsg, out payloadRecv, true);   
                        }                        
                    }
                    else
                    {
                        if (destHost == HostId.Local)
                        {
                            IntPtr destHandle = new IntPtr(-1);
                            RassWrapper.SendMessage(destHandle, ref hOutMsg, destPortId);
                        }
                        else
                        {
                            RassWrapper.SendMessage(ref hOutMsg, destHost, destPortId, true);                            
                        }
                    }
                    // WrapResponse clears hInMsg when it takes ownership, so the inner finally
                    // deletes the handle only if wrapping failed.
                    return WrapResponse(ref hInMsg, payloadRecv);
                }
                finally
                {
                    if (hInMsg != IntPtr.Zero)
                        RassWrapper.DeleteMessage(ref hInMsg);
                }
            }
            finally
            {
                // Each send takes hOutMsg by ref, so it is deleted here only if the send did not
                // clear it.
                if (hOutMsg != IntPtr.Zero)
                    RassWrapper.DeleteMessage(ref hOutMsg);
            }
        }

        /// <summary>
        /// Same ownership rules as the host-based SendImpl, but routed by service ID, with no
        /// thread pool choice.
        /// </summary>
        private MessageImpl SendImpl(ushort sourcePortId, ServiceId serviceId, bool expectReply)
        {
            byte[] bufCopy = GetBuffer();
            IntPtr payloadBufPtr;
            IntPtr hOutMsg = RassWrapper.CreateMessage(sourcePortId, MessageCode.AsRequest(), Version, (uint)bufCopy.Length, out payloadBufPtr);
            try
            {
                Marshal.Copy(bufCopy, 0, payloadBufPtr, bufCopy.Length);
                IntPtr hInMsg = IntPtr.Zero;
                byte[] payloadRecv = null;
                try
                {
                    if (expectReply)
                    {
                        RassWrapper.SendMessageByServiceId(serviceId, ref hOutMsg, out hInMsg, out payloadRecv);
                    }
                    else
                    {
                        RassWrapper.SendMessageByServiceId(serviceId, ref hOutMsg);                        
                    }
                    return WrapResponse(ref hInMsg, payloadRecv);
                }
                finally
                {
                    if (hInMsg != IntPtr.Zero)
                        RassWrapper.DeleteMessage(ref hInMsg);
                }
            }
            finally
            {
                if (hOutMsg != IntPtr.Zero)
                    RassWrapper.DeleteMessage(ref hOutMsg);
            }
        }

        /// <summary>
        /// This method is used to wrap a response message returned from
        /// Soap/Xml into a message. If input is zero, it returns NULL.
        /// This routine is used when returning immediately due to a Fail,
        /// or when returning a MessageActionReceived or MessageActionReplyExpected
        /// and the message is the return value.
        /// </summary>
        /// <param name="replyMsgHandle">Response message handle, may be NULL. Is cleared on successful return.</param>
        /// <param name="replyData">Response message payload.</param>
        /// <returns></returns>
        private static MessageImpl WrapResponse(ref IntPtr replyMsgHandle, byte[] replyData)
        {
            // A zero handle means there is no reply, as with a no-reply send, so null is returned.
            if (replyMsgHandle != IntPtr.Zero)
            {
                MessageCode replyCode;
                ushort replyVersion;
                RassWrapper.GetMessageCodeAndVersion(replyMsgHandle, out replyCode, out replyVersion);
                var retVal = new RemoteAccessMessageImpl(replyMsgHandle, replyData, replyCode, replyVersion);
                // The new message now owns the handle; zeroing the caller's copy stops the
                // caller's finally from deleting it.
                replyMsgHandle = IntPtr.Zero;   // give it away
                return retVal;
            }
            return null;
        }
    }
}
