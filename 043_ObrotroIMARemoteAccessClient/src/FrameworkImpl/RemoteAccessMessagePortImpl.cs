/*
 * Receives messages on a numbered native message port and hands each one to the base class's
 * OnMessageReceived through an asynchronous delegate call. The constructor creates the native
 * port; Start launches one background pump thread that waits on it, and Stop joins that thread.
 * ThreadMain wraps every received message together with its native handle and its
 * reply-acknowledgement handle. DispatchMessage runs the handler, acknowledges the reply, releases
 * the message's handle and disposes it. Dispose destroys the port handle first and, only when
 * disposing, then joins the pump.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Obrotro.IMA.Framework;

namespace Obrotro.IMA.RemoteAccessClient.FrameworkImpl
{
    internal sealed class RemoteAccessMessagePortImpl : MessagePortImpl
    {
        private IntPtr handle;
        Thread receivePump;
        /// <summary>
        /// Only numbers the trace lines of each dispatch; concurrent dispatches increment it from
        /// different threads.
        /// </summary>
        volatile int dispIdx = 0;

        public RemoteAccessMessagePortImpl(ushort portId)
            :
                base(portId)
        {
            // This handle is what the pump waits on and what Dispose destroys.
            handle = RassWrapper.CreateMessagePort(portId);
        }

        public override void Start()
        {
            // A second Start while a pump thread exists does nothing, so there is at most one pump
            // per port.
            if (receivePump == null)
            {
                receivePump = new Thread(new ThreadStart(ThreadMain));
                receivePump.Name = "MessagePort(" + PortId + ")";
                // As a background thread the pump does not keep the process alive on exit.
                receivePump.IsBackground = true;
                receivePump.Start();
            }
        }

        public void Stop()
        {
            if (receivePump != null)
            {
                // Blocks until ThreadMain leaves its loop, which happens only on the shutdown
                // code, an error result other than a timeout, or an IMAException from the wait.
                receivePump.Join();
                receivePump = null;
            }
        }

        /// <summary>
        /// Requests that this object dispose any unmanaged resources it is holding.
        /// </summary>
        /// <param name="disposing">True if called from Dispose(), false if called from finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (handle != IntPtr.Zero)
                {
                    try
                    {
                        // Only IMAException is caught and traced here; other exceptions propagate,
                        // but the finally still clears the handle.
                        RassWrapper.DestroyMessagePort(ref handle);
                    }
                    catch (IMAException ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }

                // The pump is joined only on explicit Dispose, not when called from the finalizer.
                if (disposing)
                {
                    Stop();
                }
            }
            finally
            {
                handle = IntPtr.Zero;
            }
        }

        private delegate void MessageDispatcher(RemoteAccessMessageImpl msg, IntPtr replyAckHandle);

        private void ThreadMain()
        {
            while (true)
            {
                IntPtr messageHandle, responseHandle;
                MessageCode code;
                ushort version;
                byte[] buffer;

                int rc = 0;
                try
                {
                    // A timeout comes back as an error result rather than an exception, and the
                    // loop simply waits again.
                    rc = RassWrapper.TryWaitForMessagePortMessage(handle, out responseHandle, out messageHandle, out code, out version, out buffer);
                }
                catch (IMAException)
                {
                    // Unexpected error.  End this message loop.
                    break;
                }
                IMAResult rcEnum = new IMAResult(rc);
                if (!rcEnum.IsError)
                {
                    // A successful wait can return without a message handle; nothing is dispatched
                    // then, but the code is still checked.
                    if (messageHandle != IntPtr.Zero)
                    {
                        RemoteAccessMessageImpl msg = new RemoteAccessMessageImpl(messageHandle, buffer, code, version);

                        MessageDispatcher delegateDispatcher = DispatchMessage;
                        try
                        {
                            // If starting the asynchronous call throws, the reply handle is still
                            // acknowledged and cleared so it is not left pending.
                            delegateDispatcher.BeginInvoke(msg, responseHandle, null, null);
                        }
                        catch
                        {
                            if (responseHandle != IntPtr.Zero)
                            {
                                RassWrapper.AcknowledgeReplySent(ref responseHandle);
                                responseHandle = IntPtr.Zero;
                            }
                        }
                    }

                    // The loop ends after any dispatch of this message has started, letting a
                    // pending Stop return.
                    if (code == new MessageCode(SubSystemId.RemoteAccess, 2) /* Shutdown message */)
                    {
                        break;
                    }
                }
                else
                {
                    if (rcEnum != IMAResult.Timeout)
                    {
                        // Got something unknown
                        break;
                    }
                }
            }
        }

        private void DispatchMessage(RemoteAccessMessageImpl msg, IntPtr replyAckHandle)
        {
            try
            {
                string tmsg = "IMA Msg: " + msg.MessageCode + " (" + (dispIdx++) + ")";

                Trace.WriteLine(tmsg + "  In DispatchMessage");

                try
                {
                    try
                    {
                        // Handler exceptions are traced and swallowed so acknowledgement and
                        // disposal below still run.
                        OnMessageReceived(msg);
                    }
                    catch (Exception ex)
                    {
                        // We really can't do anything about exceptions here.
                        Trace.WriteLine(tmsg + "  Handling for message " + msg.MessageCode + " failed: " + ex);
                    }
                }
                finally
                {
                    try
                    {
                        if (replyAckHandle != IntPtr.Zero)
                        {
                            Trace.WriteLine(tmsg + "  Acknowledging reply");
                            // Acknowledgement happens whether or not the handler succeeded.
                            RassWrapper.AcknowledgeReplySent(ref replyAckHandle);
                            replyAckHandle = IntPtr.Zero;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(tmsg + "  Error acknowledging reply: " + ex);
                        // Don't care if this fails, we can't do anything anyway
                    }

                    // Clears the message's handle so msg.Dispose below does not call DeleteMessage
                    // on the incoming handle.
                    msg.DropHandle();
                }
                Trace.WriteLine(tmsg + "  Processing complete");
            }
            finally
            {
                msg.Dispose();
            }
        }
    }
}
