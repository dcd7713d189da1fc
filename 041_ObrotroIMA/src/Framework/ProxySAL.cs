using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Obrotro.IMA.Framework
{
    /// <summary>
    /// Service access layer proxy: implements a SAL interface by turning each call into a request
    /// message (built by the method's EventMarshaller), sending it to the subsystem port named by
    /// the message code and unmarshalling the reply into the return value and out parameters.
    /// </summary>
    /// <remarks>
    /// Destination: with Explicit routing the first argument is the host; with ByHostIdParam the
    /// first HostId argument; otherwise the host the proxy was made for, and the local host
    /// (the server the transport is connected to) when that is Unknown.
    /// </remarks>
    public class ProxySAL : DispatchProxy
    {
        private IMessageFactory messageFactory;
        private HostId destHost;
        private readonly ConcurrentDictionary<MethodInfo, EventMarshaller> marshallers = new ConcurrentDictionary<MethodInfo, EventMarshaller>();

        public static object Create(Type interfaceType, IMessageFactory messageFactory, HostId destHost)
        {
            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");
            if (messageFactory == null)
                throw new ArgumentNullException("messageFactory");
#if NET48
            // The net48 package has only the generic Create<T, TProxy>.
            ProxySAL proxy = (ProxySAL)typeof(DispatchProxy).GetMethod("Create").MakeGenericMethod(interfaceType, typeof(ProxySAL)).Invoke(null, null);
#else
            ProxySAL proxy = (ProxySAL)DispatchProxy.Create(interfaceType, typeof(ProxySAL));
#endif
            proxy.messageFactory = messageFactory;
            proxy.destHost = destHost;
            return proxy;
        }

        public static T Create<T>(IMessageFactory messageFactory, HostId destHost)
        {
            return (T)Create(typeof(T), messageFactory, destHost);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            EventHandlerAttribute handler = EventHandlerAttribute.GetCustomAttribute(targetMethod);
            if (handler == null)
                throw new NotSupportedException(targetMethod.DeclaringType + "." + targetMethod.Name + " has no EventHandlerAttribute");

            EventMarshaller marshaller = this.marshallers.GetOrAdd(targetMethod,
                m => EventMarshaller.SelectMarshaller(m, this.messageFactory));
            int firstArg = handler.Routing == EventRouting.Explicit ? 1 : 0;
            HostId target = Destination(targetMethod, handler, args);

            ThreadPoolAttribute threadPool = (ThreadPoolAttribute)Attribute.GetCustomAttribute(targetMethod, typeof(ThreadPoolAttribute));

            Message request = marshaller.MarshalRequest(args, firstArg);
            try
            {
                ushort destPort = (ushort)request.MessageCode.Authority;
                if (handler.NoReply)
                {
                    request.SendNoReply(target, destPort);
                    return null;
                }
                Message reply = threadPool == null
                    ? request.Send(target, destPort)
                    : request.Send(target, destPort, threadPool.DestinationThreadPool);
                if (reply == null)
                    throw new IMAException(IMAResult.Failure, "No reply to " + targetMethod.Name);
                object result = marshaller.UnMarshalResponse(args, firstArg, reply);
                // An error reply fills no outputs: a value-type output left null goes back as its
                // default, since the proxy cannot hand null to it.
                ParameterInfo[] parameters = targetMethod.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (args[i] == null && type.IsByRef && type.GetElementType().IsValueType)
                        args[i] = Activator.CreateInstance(type.GetElementType());
                }
                // A caller-marshalled method gets the reply itself and owns it from here.
                if (!ReferenceEquals(result, reply))
                    reply.Dispose();
                return result;
            }
            finally
            {
                request.Dispose();
            }
        }

        private HostId Destination(MethodInfo method, EventHandlerAttribute handler, object[] args)
        {
            HostId target = this.destHost;
            if (handler.Routing == EventRouting.Explicit)
            {
                target = (HostId)args[0];
            }
            else if (handler.Routing == EventRouting.ByHostIdParam)
            {
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType == typeof(HostId) && args[i] != null)
                    {
                        target = (HostId)args[i];
                        break;
                    }
                }
            }
            else if (handler.Routing == EventRouting.Local)
            {
                target = HostId.Local;
            }
            return target == HostId.Unknown ? HostId.Local : target;
        }
    }
}
