/*
 * Turns one event registration handle into calls on a handler object. The constructor starts a
 * background thread that loops on RassWrapper.WaitForEvents. Each event the thread receives is
 * queued to run asynchronously in DispatchMessage. DispatchMessage finds a public handler method
 * whose NotificationEventHandlerAttribute matches the event, unmarshals the event data into its
 * arguments and invokes it. Dispose and the thread share the stopping flag: Dispose sets it,
 * unregisters the handle once and, on explicit disposal, waits for the loop to end.
 */
using System;
using System.Reflection;
using System.Threading;

using Obrotro.IMA.Framework;

// DO NOT INSTRUMENT - THIS IS PRODUCT INFRASTRUCTURE
namespace Obrotro.IMA.RemoteAccessClient.FrameworkImpl
{
    public sealed class
    EventNotificationContextImpl : EventNotificationContext
    {
        /// <summary>
        /// Same signature as DispatchMessage, so each event can be started with BeginInvoke and the
        /// collector thread can return to waiting at once.
        /// </summary>
        private delegate void
        MessageDispatcher(SubSystemId subsystemId,
                      ushort eventId,
                      ushort version,
                      byte[] data);

        private uint handle;

        private Thread thread;
        /// <summary>
        /// Marked volatile because Dispose, or the finalizer thread, writes it while the collector
        /// thread reads it on every loop pass.
        /// </summary>
        private volatile bool stopping;

        /// <summary>
        /// Ensures UnregisterForEvents runs at most once, even if Dispose is called again or the
        /// finalizer runs after an explicit Dispose.
        /// </summary>
        private bool disposed;
        private object handler;
        
        public
        EventNotificationContextImpl(uint handle, object handler)
        {
            this.handle = handle;
            this.handler = handler;

            thread = new Thread(ThreadProc);
            thread.IsBackground = true;
      // The thread name carries the handle, so handle 7 yields a name ending in "(handle 7)".
      thread.Name = "Notification Event Collector (handle " + handle + ")";
            thread.Start();
        }

        ~EventNotificationContextImpl()
        {
            Dispose(false);
        }

        protected override void
        Dispose(bool disposing)
        {
            // Set before unregistering, so a wait that returns or throws because of the
            // unregistration ends the loop quietly.
            stopping = true;

            if (!disposed)
            {
                RassWrapper.UnregisterForEvents(handle);
                disposed = true;

                // Only explicit disposal blocks until the collector thread exits, so the finalizer
                // never waits on it.
                if (disposing)
                    thread.Join();
            }

            // Once disposed explicitly, nothing is left for the finalizer to do.
            if (disposing)
                GC.SuppressFinalize(this);
        }

        private void
        ThreadProc()
        {
            try
            {
                while (!stopping)
                {
                    SubSystemId subsystemId;
                    ushort eventId,
                        version;
                    byte[] data;

                    bool rc = RassWrapper.WaitForEvents(
                        handle,
                        out subsystemId,
                        out eventId,
                        out version,
                        out data);

                    // Checked again after the wait, so an event that arrives while shutting down
                    // is not dispatched.
                    if (rc && !stopping)
                    {
                        MessageDispatcher dispatcher = this.DispatchMessage;
                        dispatcher.BeginInvoke(
                            subsystemId,
                            eventId,
                            version,
                            data,
                            null, null);
                    }
                }
            }
            catch (Exception e)
            {
                if (!stopping) //If we are not stopping, this is technically the original exception not the result of stopping
                {
                    System.Diagnostics.Trace.WriteLine("Failure processing notification event loop, assuming that IMA is dead so terminating: " + e.ToString());
                    stopping = true;
                }
            }
        }

        private void
        DispatchMessage(SubSystemId subsystemId,
                        ushort eventId,
                        ushort version,
                        byte[] data)
        {
            try
            {
            
                // Looks up the runtime type of the handler. GetMethods() without flags returns
                // only public methods, so handler methods must be public.
                Type handlerType = handler.GetType();
                MethodInfo[] methods = handlerType.GetMethods();

                foreach (MethodInfo methodInfo in methods)
                {
                    NotificationEventHandlerAttribute[] attributes = 
                        NotificationEventHandlerAttribute.GetCustomAttributes(
                            methodInfo);
                    
                    foreach (NotificationEventHandlerAttribute attribute in
                                 attributes)
                    {
                        // All three values must match. A method marked for version 1 is skipped
                        // for a version 2 event of the same id. The first match found handles the
                        // event, and the search stops there.
                        if (attribute.SourceSubSystem == subsystemId &&
                            attribute.EventId == eventId &&
                            attribute.Version == version)
                        {
                            // Create a buffered message that we can unmarshal
                            // easily.  Cannot use RemoteAccessMessageImpl
                            // since need to use virgin constructor.
                            BufferedMessageImpl buffered =
                                new BufferedMessageImpl(
                                    new MessageCode(subsystemId, eventId),
                                    version,
                                    data);
                            
                            EventMarshaller marshaller = 
                                EventMarshaller.SelectMarshaller(methodInfo, null);

                            // The array is sized to the method's parameter count, and the
                            // marshaller fills it from offset 0 of the event data.
                            object[] args = 
                                new Object[methodInfo.GetParameters().Length];
                            marshaller.UnMarshalRequest(
                                new Message(buffered, 0),
                                args,
                                0);

                            methodInfo.Invoke(handler, args);
                            return;
                        }
                    }
                }
            
                // Reached only when no attribute matched. The trace gives the subsystem and event
                // id but not the version.
                System.Diagnostics.Trace.WriteLine(
                    "Error, failed to locate handler for notification event("
                    + subsystemId + "," + eventId + ")");
        }
        catch (Exception e)
        {
          // Reflection, unmarshalling and handler failures end up here. A handler's own exception
          // arrives wrapped by Invoke. Nothing observes the asynchronous call, so the error is
          // only traced.
          System.Diagnostics.Trace.WriteLine("Error processing notification event: " + e.ToString());
        }
    }
    }
}
