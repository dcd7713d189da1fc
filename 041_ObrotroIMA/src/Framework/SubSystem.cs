using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obrotro.IMA.Framework
{
    /// <summary>
    /// Base of a class that serves one or more SAL interfaces (those marked with
    /// SubSystemInterfaceAttribute). A request is matched by its message code to the interface
    /// method whose EventHandler attribute gives that code, unmarshalled, run on this instance and
    /// answered with the marshalled result.
    /// </summary>
    public abstract class SubSystem : IDisposable
    {
        private MessagePort port;
        private SystemServiceRegistrar systemServices;
        private EventNotificationContext eventContext;
        private Dictionary<MessageCode, MethodInfo> handlers;

        public SubSystemId Id
        {
            get
            {
                SubSystemAttribute attribute = SubSystemAttribute.GetCustomAttribute(GetType());
                return attribute == null ? SubSystemId.ReservedLow : attribute.Id;
            }
        }

        protected SystemServiceRegistrar SystemServices
        {
            get { return this.systemServices; }
        }

        internal void DoInitialize(MessagePort port, SystemServiceRegistrar systemServices)
        {
            this.port = port;
            this.systemServices = systemServices;
            port.Owner = this;
        }

        internal void DoPostInitialize(EventNotificationContext eventContext)
        {
            this.eventContext = eventContext;
        }

        internal void DoUninitialize()
        {
            if (this.eventContext != null)
            {
                this.eventContext.Dispose();
                this.eventContext = null;
            }
        }

        /// <summary>
        /// Runs the handler for request and returns the reply to send, or null when the handler
        /// is declared NoReply. A code no interface method handles throws IMAException; an
        /// exception thrown by the handler reaches the caller as TargetInvocationException.
        /// </summary>
        public Message HandleMessage(Message request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            MethodInfo method;
            if (!Handlers.TryGetValue(request.MessageCode.AsRequest(), out method))
                throw new IMAException(IMAResult.EntryNotFound, "No handler for message " + request.MessageCode + " in " + GetType().Name);

            EventHandlerAttribute attribute = EventHandlerAttribute.GetCustomAttribute(method);
            int firstArg = attribute.Routing == EventRouting.Explicit ? 1 : 0;
            EventMarshaller marshaller = EventMarshaller.SelectMarshaller(method, null);
            object[] args = new object[method.GetParameters().Length];
            ImaCustomData.Serving = true;
            try
            {
                marshaller.UnMarshalRequest(request, args, firstArg);
            }
            finally
            {
                ImaCustomData.Serving = false;
            }

            object returnValue = method.Invoke(this, args);
            if (attribute.NoReply)
                return null;
            ImaCustomData.Serving = true;
            try
            {
                return marshaller.MarshalResponse(returnValue, args, firstArg, request);
            }
            finally
            {
                ImaCustomData.Serving = false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.port != null)
            {
                this.port.Dispose();
                this.port = null;
            }
        }

        private Dictionary<MessageCode, MethodInfo> Handlers
        {
            get
            {
                if (this.handlers == null)
                {
                    Dictionary<MessageCode, MethodInfo> map = new Dictionary<MessageCode, MethodInfo>();
                    foreach (Type contract in GetType().GetInterfaces())
                    {
                        if (SubSystemInterfaceAttribute.GetCustomAttribute(contract) == null)
                            continue;
                        InterfaceMapping mapping = GetType().GetInterfaceMap(contract);
                        for (int i = 0; i < mapping.InterfaceMethods.Length; i++)
                        {
                            if (EventHandlerAttribute.GetCustomAttribute(mapping.InterfaceMethods[i]) == null)
                                continue;
                            MessageCode code = EventHandlerAttribute.GetMessageCode(mapping.InterfaceMethods[i]);
                            // The interface method carries the attributes and dispatches to this instance.
                            map[code] = mapping.InterfaceMethods[i];
                        }
                    }
                    this.handlers = map;
                }
                return this.handlers;
            }
        }
    }
}
