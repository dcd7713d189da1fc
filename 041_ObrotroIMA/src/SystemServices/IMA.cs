using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;


namespace Obrotro.IMA.SystemServices
{
    /// <summary>
    /// This is the store contract exposed as a system service. Each entry can be addressed by a dn
    /// plus cid, or by the uid that AddEntry returns.
    /// </summary>
    [SystemService(SystemServiceId.PersistentStore1)]
    public abstract class PersistentStore1 : SystemService, SubSystems.IPersistentStore
    {
        #region IPersistentStore Members

        public abstract IMAResult BindLDAP(string contextName, out uint cid);
        public abstract IMAResult RegObjectClass(string className, ushort uidType,
                                                ushort subsystemId,
                                                byte[] definition);
        public abstract IMAResult AddEntry(string dn, uint cid, byte dnFlag,
                                        uint userData, byte[] data,
                                        out ulong uid, uint notifySubscribers);
        public abstract IMAResult DelEntry(string dn, uint cid, uint notifySubscribers);
        public abstract IMAResult DelEntry(ulong uid, uint notifySubscribers);
        public abstract IMAResult ReadEntry(string dn, out byte[] data,
                                            uint cid, bool readFromCache);
        public abstract IMAResult ReadEntry(ulong uid, out byte[] data, bool readFromCache);
        public abstract IMAResult UpdateEntry(string dn, uint cid, byte[] data,
                                              uint notifySubscribers);
        public abstract IMAResult UpdateEntry(ulong uid, byte[] data, uint notifySubscribers);
        public abstract IMAResult DoesEntryExist(string dn, uint cid);
        public abstract IMAResult DoesEntryExist(ulong uid);
        public abstract IMAResult ReadAttribute(string dn, string attrName, out byte[] data, uint cid);
        public abstract IMAResult ReadAttribute(ulong uid, string attrName, out byte[] data);
        public abstract IMAResult UpdateAttribute(string dn, string attrName, byte[] data, uint cid);
        public abstract IMAResult UpdateAttribute(ulong uid, string attrName, byte[] data);
        public abstract IMAResult AddAttributeValue(string dn, uint notifySubscribers,
                                                    string attrName, uint cid,
                                                    byte[] value);
        public abstract IMAResult AddAttributeValue(ulong uid, uint notifySubscribers,
                                                    string attrName,
                                                    byte[] value);
        public abstract IMAResult DelAttributeValue(string dn, uint notifySubscribers,
                                                    string attrName, uint cid,
                                                    byte[] value);
        public abstract IMAResult DelAttributeValue(ulong uid, uint notifySubscribers,
                                                    string attrName, byte[] value);
        public abstract IMAResult Search(string baseDN, byte scope, string filter,
                                uint cid, uint maxNum, uint startNum, string attrList,
                                out byte[] resultData, bool readFromCache);
        public abstract IMAResult CreateDataContext(string name, string dn);
        public abstract IMAResult DestroyDataContext(string name);
        public abstract IMAResult GetContextChangeNumber(uint cid, out uint changeNumber);
        public abstract IMAResult GetContextEntryChangeInfo(string baseDN, uint cid, byte scope,
                                             string filter, out byte[] buffer);

        public abstract IMAResult SetPSOption(byte lhcPSFlag, uint optionId, byte[] data);
        public abstract IMAResult SetLHCOption(byte lhcPSFlag, uint optionId, byte[] data);
    #endregion
    }
    /// <summary>
    /// Every member forwards unchanged to the wrapped store, so results and out values are exactly
    /// those of the inner implementation.
    /// </summary>
    internal class PersistentStoreWrapperImpl : PersistentStore1
    {
        SubSystems.IPersistentStore wrapped;
        /// <summary>
        /// The wrapped store is not checked for null. A null store fails on the first call instead
        /// of here.
        /// </summary>
        public PersistentStoreWrapperImpl(SubSystems.IPersistentStore toWrap)
        {
            wrapped = toWrap;
        }
        public override IMAResult BindLDAP(string contextName, out uint cid)
        {
            return wrapped.BindLDAP(contextName, out cid);
        }

        public override IMAResult RegObjectClass(string className, ushort uidType, ushort subsystemId, byte[] definition)
        {
            return wrapped.RegObjectClass(className, uidType, subsystemId, definition);
        }

        public override IMAResult AddEntry(string dn, uint cid, byte dnFlag, uint userData, byte[] data, 
                                        out ulong uid, uint notifySubscribers)
        {
            return wrapped.AddEntry(dn, cid, dnFlag, userData, data, out uid, notifySubscribers);
        }

        public override IMAResult DelEntry(string dn, uint cid, uint notifySubscribers)
        {
            return wrapped.DelEntry(dn, cid, notifySubscribers);
        }

        public override IMAResult DelEntry(ulong uid, uint notifySubscribers)
        {
            return wrapped.DelEntry(uid, notifySubscribers);
        }

        public override IMAResult ReadEntry(string dn, out byte[] data, uint cid, bool readFromCache)
        {
            return wrapped.ReadEntry(dn, out data, cid, readFromCache);
        }

        public override IMAResult ReadEntry(ulong uid, out byte[] data, bool readFromCache)
        {
            return wrapped.ReadEntry(uid, out data, readFromCache);
        }

        public override IMAResult UpdateEntry(string dn, uint cid, byte[] data, uint notifySubscribers)
        {
            return wrapped.UpdateEntry(dn, cid, data, notifySubscribers);
        }

        public override IMAResult UpdateEntry(ulong uid, byte[] data, uint notifySubscribers)
        {
            return wrapped.UpdateEntry(uid, data, notifySubscribers);
        }

        public override IMAResult DoesEntryExist(string dn, uint cid)
        {
            return wrapped.DoesEntryExist(dn, cid);
        }

        public override IMAResult DoesEntryExist(ulong uid)
        {
            return wrapped.DoesEntryExist(uid);
        }

        public override IMAResult  ReadAttribute (string dn, string attrName, out byte[] data, uint cid)
        {
	        return wrapped.ReadAttribute (dn, attrName, out data, cid);
        }
        
        public override IMAResult  ReadAttribute (ulong uid, string attrName, out byte[] data)
        {
	        return wrapped.ReadAttribute (uid, attrName, out data);
        }
        
        public override IMAResult  UpdateAttribute ( string dn, string attrName, byte[] data, uint cid)
        {
	        return wrapped.UpdateAttribute (dn, attrName, data, cid);
        }

        public override IMAResult  UpdateAttribute (ulong uid, string attrName, byte[] data)
        {
	        return wrapped.UpdateAttribute (uid, attrName, data);
        }
        
        public override IMAResult  AddAttributeValue ( string dn, uint notifySubscribers, string attrName, 
                                                    uint cid, byte[] value)
        {
	        return wrapped.AddAttributeValue (dn, notifySubscribers, attrName, cid, value);
        }
        
        public override IMAResult  AddAttributeValue (ulong uid, uint notifySubscribers, string attrName, byte[] value)
        {
	        return wrapped.AddAttributeValue (uid, notifySubscribers, attrName, value);
        }
        
        public override IMAResult  DelAttributeValue ( string dn, uint notifySubscribers, string attrName, 
                                                       uint cid, byte[] value)
        {
	        return wrapped.DelAttributeValue (dn, notifySubscribers, attrName, cid, value);
        }
        
        public override IMAResult  DelAttributeValue ( ulong uid, uint notifySubscribers, string attrName, byte[] value)
        {
	        return wrapped.DelAttributeValue (uid, notifySubscribers, attrName, value);
        }
        
        public override IMAResult  Search ( string baseDn, byte scope, string filter,
                                uint cid, uint maxNum, uint startNum, string attrList, 
                                out byte[] resultData, bool readFromCache)
        {
	        return wrapped.Search (baseDn, scope, filter, cid, maxNum, startNum, attrList,
                                    out resultData, readFromCache);
        }
        public override IMAResult CreateDataContext (string name, string dn)
        {
	        return wrapped.CreateDataContext (name, dn);
        }

        public override IMAResult DestroyDataContext (string name)
        {
	        return wrapped.DestroyDataContext (name);
        }

        public override IMAResult GetContextChangeNumber (uint cid, out uint changeNumber)
        {
	        return wrapped.GetContextChangeNumber (cid, out changeNumber);
        }
        public override IMAResult GetContextEntryChangeInfo (string baseDn, uint cid, byte scope, 
                                             string filter, out byte[] buffer)
        {
	        return wrapped.GetContextEntryChangeInfo (baseDn, cid, scope, filter, out buffer);
        }
        public override IMAResult SetPSOption(byte lhcPSFlag, uint optionId, byte[] data)
        {
            return wrapped.SetPSOption(lhcPSFlag, optionId, data);
        }
        public override IMAResult SetLHCOption(byte lhcPSFlag, uint optionId, byte[] data)
        {
            return wrapped.SetLHCOption(lhcPSFlag, optionId, data);
        }
        
    }
    /// <summary>
    /// The IntPtr handles are native resources. A list from CreateServiceList is expected to be
    /// released with DestroyServiceList.
    /// </summary>
    [SystemService(SystemServiceId.ServiceLocator3)]
    public abstract class ServiceLocator3 : SystemService
    {
        public abstract IMAResult CreateServiceList(HostId[] hosts, ServiceId serviceId, out System.IntPtr serviceList);
        public abstract IMAResult DestroyServiceList(System.IntPtr serviceList);
        public abstract IMAResult SendMessageByServiceId(ServiceId serviceId, ref System.IntPtr messageHandle);
        public abstract IMAResult SendMessageByServiceId(ServiceId serviceId, ref System.IntPtr messageHandle, out System.IntPtr replyHandle, out byte[] replyData);
        public abstract IMAResult RegisterService(ServiceId serviceId, SubSystemId subsystemId);
        public abstract IMAResult UnregisterService(ServiceId serviceId, SubSystemId subsystemId);
    }
    /// <summary>
    /// Subscriptions are keyed by message code and receiving subsystem. Unsubscribing takes no
    /// scope, so one call removes the pair whatever scope it was subscribed with.
    /// </summary>
    [SystemService(SystemServiceId.SubscriptionManager1)]
    public abstract class SubscriptionManager1 : SystemService
    {
        public abstract IMAResult SubscribeToNotificationEvent(MessageCode message, SubSystemId receiver, IMAScope scope);
        public abstract IMAResult UnsubscribeFromNotificationEvent(MessageCode message, SubSystemId receiver);
        public abstract IMAResult PostNotificationEvent(MessageCode message, ushort version, byte[] data);
    }
}
namespace Obrotro.IMA
{
    /// <summary>
    /// Provides an implementation of ICustomMarshalledType that automatically
    /// marshals all of the properties of the sub-class.
    /// </summary>
    /// <remarks>
    /// Some of the structures that IMA defines are fairly "canonical" - they consist of
    /// a number of fields that are marshalled or unmarshalled in sequence.
    /// AutoMarshalledStructureBase supports all such structures.
    /// Other structures will need custom marshalling code.
    /// </remarks>
    public abstract class AutoMarshalledStructureBase : ICustomMarshalledType
    {
        #region ICustomMarshalledType Members

        /// <summary>
        /// Properties go out in the order GetProperties returns them, and UnMarshal reads them back
        /// in that same order. Renaming, adding or reordering properties changes the wire layout.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            Type type = GetType();

            foreach (System.Reflection.PropertyInfo pi in type.GetProperties())
            {
                object value = pi.GetValue(this, null);
                writer.Write(pi.PropertyType, value);
            }
        }

        public void UnMarshal(MessageReader reader)
        {
            Type type = GetType();

            foreach (System.Reflection.PropertyInfo pi in type.GetProperties())
            {
                object value = reader.Read(pi.PropertyType);
                // Every public property must have a setter, or this call throws.
                pi.SetValue(this, value, null);
            }
        }
        #endregion
    }

    /// <summary>
    /// Specifies that a method will be implemented by an EventMarshaller, which will
    /// be passed to the constructor. Ignored for IPC clients.
    /// </summary>
    /// <remarks>
    /// This attribute can be applied to a method in an interface adapter class or a
    /// subscription interface.
    /// If this attribute is not applied, the generic EventMarshaller implementations
    /// for simple methods or methods whose only parameter is a Message are used.
    /// Custom Event Marshalling also works with subscription handling methods.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class CustomEventMarshallerAttribute : Attribute
    {        
        private Type marshallerType;

        public CustomEventMarshallerAttribute(Type marshallerType)
        {
            // The marshaller type is checked when the attribute is constructed, so
            // SelectMarshaller can cast the created instance without further checks.
            if (!typeof (EventMarshaller).IsAssignableFrom(marshallerType))
                throw new ArgumentException(
                    "The given type "
                    + marshallerType
                    + " does not sub-class EventMarshaller",
                    "marshallerType");
            this.marshallerType = marshallerType;
        }

        /// <summary>
        /// The type of the EventMarshaller that marshals this method's calls.
        /// </summary>
        public Type MarshallerType
        {
            get { return marshallerType; }
        }

        /// <summary>
        /// Retrieves the attribute from the given method's metadata
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        static public CustomEventMarshallerAttribute GetCustomAttribute(MethodInfo method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            object[] attributes = method.GetCustomAttributes(typeof (CustomEventMarshallerAttribute), true);
            if (attributes.Length == 0)
                return null;
            // This can only happen through inheritance, because AllowMultiple is false on a single
            // method.
            if (attributes.Length > 1)
                throw new InvalidOperationException(
                    method.Name + " has too many CustomEventMarshallerAttribute attributes");
            return (CustomEventMarshallerAttribute) attributes[0];
        }
    }
    /// <summary>
    /// Specifies that a client-side method ("partner method") should have a thread created 
    /// for that partner's invoker.
    /// Since it is possible to call startPartner multiple times with the same partner, specifying the
    /// ThreadPool can also be used to guarantee that calls into a particular partner are serialized;
    /// in other words, IMAPartnerIsDeadException is guaranteed not to be called while the method invocation
    /// of the client-side event handling method is in progress.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This attribute may only be applied to client-side event handling methods. If
    /// applied to an explicitly-marked client-side event handling method that takes
    /// a Message as an argument, invokeRequest and invokeInstantResponse will block
    /// until the thread has completed its work.
    /// </para>
    /// <para>
    /// When this attribute is placed on a client-side ("partner") event handling
    /// method, it will cause a thread to be created when the partner is invoked.
    /// To guarantee serialization among such threads, use the same ThreadPool type
    /// for each of the relevant methods. If any method is marked with a ThreadPool
    /// type, all relevant methods should be marked with that same ThreadPool type.
    /// </para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ThreadPoolAttribute : Attribute
    {
        private ThreadPoolType destinationThreadPool;

        public ThreadPoolAttribute()
        {
            this.destinationThreadPool = ThreadPoolType.IMAThreadPool;
        }

        public ThreadPoolAttribute(ThreadPoolType incoming)
        {
            this.destinationThreadPool = incoming;
        }

        /// <summary>
        /// The type of the ThreadPool that this method's handler should be run in.
        /// </summary>
        public ThreadPoolType DestinationThreadPool
        {
            get { return destinationThreadPool; }
            set { destinationThreadPool = value; }
        }
    }

    /// <summary>
    /// Specifies that a method is an IMA event handler.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class EventHandlerAttribute : Attribute
    {
        private SubSystemId subSystem;
        private ushort eventId;
        /// <summary>
        /// The default request version is 0x0100 and the default reply version is 0x0001. Both
        /// peers must agree on these values unless they are overridden.
        /// </summary>
        private ushort version = 0x0100;
        private ushort replyVersion = 0x0001;
        private EventRouting routing;
        private bool noReply = false;


        public EventHandlerAttribute(ushort eventId)
        {
            this.eventId = eventId;
        }

        /// <summary>
        /// The subsystem ID of the event that this method handles.
        /// </summary>
        public SubSystemId SubSystem
        {
            get { return subSystem; }
            set { subSystem = value; }
        }

        /// <summary>
        /// The ID of the event that this method handles.
        /// </summary>
        public ushort EventId
        {
            get { return eventId; }
        }

        /// <summary>
        /// The version of the event that this method handles.
        /// </summary>
        public ushort Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// The version of any reply that will be sent for this event.
        /// </summary>
        public ushort ReplyVersion
        {
            get { return replyVersion; }
            set { replyVersion = value; }
        }

        /// <summary>
        /// A flag indicating whether routing is implicit or explicit.
        /// </summary>
        /// <seealso cref="EventRouting"/>
        public EventRouting Routing
        {
            get { return routing; }
            set { routing = value; }
        }

        /// <summary>
        /// Denotes that client event has no return method
        /// </summary>
        public bool NoReply
        {
            get { return noReply; }
            set { noReply = value; }
        }

        /// <summary>
        /// A convenience property that returns a MessageCode derived from the
        /// SubSystem and ID properties.
        /// </summary>
        public MessageCode MessageCode
        {
            get { return new MessageCode(subSystem, eventId); }
        }

        /// <summary>
        /// Retrieves the attribute from the given method's metadata.
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        static public EventHandlerAttribute GetCustomAttribute(MethodInfo method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            object[] attributes = method.GetCustomAttributes(typeof (EventHandlerAttribute), true);
            if (attributes.Length == 0)
                return null;
            // AllowMultiple is true, but a method with several EventHandler attributes is rejected
            // here, so each method maps to exactly one event.
            if (attributes.Length > 1)
                throw new InvalidOperationException(method.Name + " has too many EventHandlerAttribute attributes");
            return (EventHandlerAttribute) attributes[0];
        }

        /// <summary>
        /// Retrieves the MessageCode from the given method's metadata
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        static public MessageCode GetMessageCode(MethodInfo method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            EventHandlerAttribute attribute = GetCustomAttribute(method);
            if (attribute == null)
                throw new InvalidOperationException(method.Name + " doesn't have an EventHandlerAttribute attribute");
            // An authority of zero means the attribute gave no SubSystem. The subsystem then comes
            // from the SubSystemInterface attribute on the declaring type.
            MessageCode code = attribute.MessageCode;
            // The message id is kept and only the authority is replaced.
            if (code.Authority == 0)
            {
                SubSystemInterfaceAttribute subSystemInterface =
                    SubSystemInterfaceAttribute.GetCustomAttribute(method.DeclaringType);
                if (subSystemInterface == null)
                    throw new InvalidOperationException(
                        method.DeclaringType + " doesn't have a SubSystemInterfaceAttribute attribute");
                code = new MessageCode(subSystemInterface.SubSystemId, code.MessageId);
            }
            return code;
        }
    }

    /// <summary>
    /// An EventMarshaller implements the marshalling and unmarshalling required to
    /// make IMA method call.
    /// </summary>
    /// <remarks>
    /// <para>
    /// There are no constraints on the threading model of an EventMarshaller instance
    /// except as constrained by the availability of message reader and writer instances.
    /// Typically, an EventMarshaller instance will be used for one marshal/unmarshal,
    /// but there is no constraint against using an instance simultaneously in
    /// multiple threads.
    /// </para>
    /// <para>
    /// EventMarshaller instances must not hold any state not related to the message
    /// components.
    /// A copy of an EventMarshaller instance must see the same results for all of the
    /// methods defined by this class as the original instance.
    /// </para>
    /// </remarks>
    public abstract class EventMarshaller
    {
        #region Abstract Methods

        /// <summary>
        /// Marshals the request portion of an event 
        /// </summary>
        /// <remarks>
        /// This method does not need to handle explicit routing; it should start
        /// from the firstArg index into args instead.
        /// </remarks>
        public abstract Message MarshalRequest(object[] args, int firstArg);

        public abstract object UnMarshalResponse(object[] args, int firstArg, Message response);

        /// <summary>
        /// Unmarshals the request portion of an event on the server side.
        /// </summary>
        /// <param name="request">The message whose content is to be unmarshalled.</param>
        /// <param name="args">The output buffer to be filled in by the unmarshalling.</param>
        /// <param name="firstArg">The offset into args at which to start filling in parameters.</param>
        public abstract void UnMarshalRequest(Message request, object[] args, int firstArg);

        /// <summary>
        /// Marshals an event handler's return value to form the reply portion of a
        /// message.
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="args"></param>
        /// <param name="firstArg"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public abstract Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request);
        #endregion

        #region Non-Abstract Methods

        /// <summary>
        /// This is called once by SelectMarshaller before any marshalling, and it sets the state
        /// that every override relies on.
        /// </summary>
        internal void DoInitialize(MethodInfo methodInfo, IMessageFactory messageFactory)
        {
            this.methodInfo = methodInfo;
            this.messageFactory = messageFactory;
            Initialize();
        }


        /// <summary>
        /// Overridden by sub-classes that need initialization based on
        /// runtime reflection, to do that initialization.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion

        #region Access Methods

        protected MethodInfo MethodInfo
        {
            get { return methodInfo; }
        }

        protected IMessageFactory MessageFactory
        {
            get { return messageFactory; }
        }
        #endregion

        static public EventMarshaller SelectMarshaller(MethodInfo methodInfo, IMessageFactory messageFactory)
        {
            if (methodInfo == null)
                throw new ArgumentNullException("methodInfo");
            EventHandlerAttribute handlerAttribute = EventHandlerAttribute.GetCustomAttribute(methodInfo);
            CustomEventMarshallerAttribute customAttribute = CustomEventMarshallerAttribute.GetCustomAttribute(methodInfo);
            EventMarshaller marshaller;
            ParameterInfo[] paramInfos = methodInfo.GetParameters();
            int offset = 0;
            // With explicit routing the first parameter carries the route, so the checks below
            // start one position later. For example, Route(HostId, Message) is still treated as
            // caller-marshalled.
            if (handlerAttribute != null && handlerAttribute.Routing == EventRouting.Explicit)
                offset++;
            // A Message in the first data position takes precedence over a CustomEventMarshaller
            // attribute. The custom type is used only for methods without one.
            if (paramInfos.Length > offset && paramInfos[offset].ParameterType.Equals(typeof(Message)))
                marshaller = new CallerMarshalledEventMarshaller();
            else if (customAttribute != null)
                marshaller = (EventMarshaller) Activator.CreateInstance(customAttribute.MarshallerType);
            else
                marshaller = new AutoMarshalledEventMarshaller();
            // Initialize runs only after MethodInfo and MessageFactory are set, so subclasses can
            // reflect on the method inside Initialize.
            marshaller.DoInitialize(methodInfo, messageFactory);
            return marshaller;
        }
        #region Members
        private MethodInfo methodInfo;
        private IMessageFactory messageFactory;
        #endregion
        #region Construction & destruction
        protected EventMarshaller()
        {
        }
        #endregion
    }

    /// <summary>
    /// Provides an implementation of EventMarshaller that works for
    /// caller-marshalled methods.
    /// </summary>
    /// <remarks>
    /// A caller marshaller or a caller unmarshaller is a special type of method
    /// that, instead of taking a series of parameters, takes a message reader
    /// or a message writer.
    /// This implementation of event marshalling support caller-marshalled methods,
    /// which means that the event handler method implementations are directly
    /// handling the marshalling or unmarshalling, typically implemented as
    /// methods on the relevant message reader and message writer.
    /// Event handler methods using caller marshalling are signaled by using the
    /// CustomEventMarshaller attribute, which takes as an argument the type of
    /// an EventMarshaller
    /// subclass that knows how to connect the method invocation to the
    /// hand-constructed method call.
    /// </remarks>
    class CallerMarshalledEventMarshaller : EventMarshaller
    {
        #region Overridden Methods

        public override Message MarshalRequest(object[] args, int firstArg)
        {
            ParameterInfo[] paramInfos = MethodInfo.GetParameters();
            // A caller-marshalled method must have exactly one parameter after the routing offset,
            // and that parameter is the finished Message.
            if (paramInfos.Length != firstArg + 1)
                throw 
                    new ArgumentException("Wrong number of parameters for caller-marshaled method"
                        + ", must be exactly 1");
            if (paramInfos[firstArg].ParameterType != typeof(Message))
                throw new ArgumentException(
                    "Caller-marshalled methods must have one parameter"
                    + " of type Message");
            if (args[firstArg] == null)
                throw new ArgumentNullException(paramInfos[firstArg].Name);
            return (Message) args[firstArg];
        }

        /// <summary>
        /// The raw reply is handed back unread. The caller parses the result code and payload
        /// itself.
        /// </summary>
        public override object UnMarshalResponse(object[] args, int firstArg, Message response)
        {
            return response;
        }

        /// <summary>
        /// The whole request message becomes the single argument at firstArg.
        /// </summary>
        public override void UnMarshalRequest(Message request, object[] args, int firstArg)
        {
            args[firstArg] = request;
        }

        /// <summary>
        /// The handler builds its own reply, and the return value is cast straight to Message.
        /// </summary>
        public override Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request)
        {
            return (Message)returnValue;
        }

        #endregion
    }

    /// <summary>
    /// This is the default marshaller. It writes the non-out parameters in order and reads replies
    /// as a result code, then the return value, then the by-ref outputs.
    /// </summary>
    class AutoMarshalledEventMarshaller : EventMarshaller
    {
        #region Overridden Methods

        public override void Initialize()
        {
            // The parameters are cached once so each call avoids reflection. Indexes into args
            // match the positions in this array.
            paramsInfo = MethodInfo.GetParameters();
        }

        public override Message MarshalRequest(object[] args, int firstArg)
        {
            MessageCode eventId = EventHandlerAttribute.GetMessageCode(MethodInfo);
            Message message = MessageFactory.CreateMessage(eventId,
                EventHandlerAttribute.GetCustomAttribute(MethodInfo).Version);
            // Parameters are written in declaration order and out parameters are skipped. Null is
            // rejected because the wire format cannot represent it.
            for (int i = firstArg; i < args.Length; i++)
            {
                if (!paramsInfo[i].IsOut)
                {
                    if (args[i] == null)
                    {
                        throw new ArgumentNullException(paramsInfo[i].Name, String.Format("Parameter {0} is NULL in request, which is not supported by IMA", i));
                    }
                    else
                    {
                        message.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                    }

                }
            }
            return message;
        }

        public override object UnMarshalResponse(object[] args, int firstArg, Message response)
        {
            object returnValue = null;

            // Read the IMAResult from the message
            IMAResult result = (IMAResult)response.Reader.Read(typeof(IMAResult));

            int firstOutputParam = firstArg;

            // return IMAResult
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                returnValue = result;
            }
            else
            {
                // parse any errors and throw if necessary
                IMAException.ThrowIfError(result);

                // if the method is non-void and we are here then the first parameter is the method's return value
                if (MethodInfo.ReturnType != null && MethodInfo.ReturnType != typeof(void))
                {
                    returnValue = response.Reader.Read(MethodInfo.ReturnType);
                }
            }

            // when there is no error the output parameters are available - so read them and fill them in
            if (!result.IsError)
            {
                for (int i = firstOutputParam; i < args.Length; i++)
                {
                    // Both ref and out parameters are read back, matching the writes in
                    // MarshalResponse.
                    if (paramsInfo[i].ParameterType.IsByRef)
                    {
                        args[i] = response.Reader.Read(paramsInfo[i].ParameterType);
                    }
                }
            }

            return returnValue;
        }

        public override void UnMarshalRequest(Message request, object[] args, int firstArg)
        {
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                // Out parameters receive no data in the request, so their slots are cleared for
                // the handler to fill.
                if (!paramsInfo[i].IsOut)
                {
                    args[i] = request.Reader.Read(paramsInfo[i].ParameterType);
                }
                else
                {
                    args[i] = null;
                }
            }
        }

        public override Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request)
        {
            EventHandlerAttribute handlerAttribute = EventHandlerAttribute.GetCustomAttribute(MethodInfo);
            Message reply = request.CreateReply(handlerAttribute.ReplyVersion);
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                // The handler's own IMAResult is sent. If it is an error, the caller reads no
                // outputs, but they are still written below.
                reply.Writer.Write((IMAResult)returnValue);
            }
            else
            {
                // Non-IMAResult handlers always report Success. Failures must surface some other
                // way, since no error code is derived here.
                reply.Writer.Write(IMAResult.Success);
                if (MethodInfo.ReturnType != typeof(void))
                {
                    if (returnValue == null)
                        throw new ArgumentNullException("returnValue", "The return value is NULL in response, which is not supported by IMA");
                    else
                    {
                        reply.Writer.Write(MethodInfo.ReturnType, returnValue);
                    }
                }
            }
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                // Ref and out parameters are echoed back, and each must be non-null after the
                // handler runs.
                if (paramsInfo[i].ParameterType.IsByRef)
                {
                    if (args[i] == null)
                        throw new ArgumentNullException(paramsInfo[i].Name, String.Format("Parameter {0} is NULL in response, which is not supported by IMA", i));
                    else
                    {
                        reply.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                    }
                }
            }
            return reply;
        }


        #endregion
        #region Members

        private System.Reflection.ParameterInfo[] paramsInfo;
        #endregion
    }

    /// <summary>
    /// Provides an EventMarshaller that is equivalent to the AutoMarshalledEventMarshaller, 
    /// but treats arrays of bytes like the List call, which does not marshal the length of 
    /// the byte buffer. This marshaller should only be used when both ends of the channel use
    /// this method of marshalling.
    /// </summary>
    public class ByteArrayNoLengthMarshaller  : EventMarshaller
    {
        #region Overridden Methods

        public override void Initialize()
        {
            paramsInfo = MethodInfo.GetParameters();
        }

        public override Message MarshalRequest(object[] args, int firstArg)
        {
            MessageCode eventId = EventHandlerAttribute.GetMessageCode(MethodInfo);
            Message message = MessageFactory.CreateMessage(eventId,
                EventHandlerAttribute.GetCustomAttribute(MethodInfo).Version);
            for (int i = firstArg; i < args.Length; i++)
            {
                if (!paramsInfo[i].IsOut)
                {
                    if (args[i] == null)
                    {
                        throw new ArgumentNullException(paramsInfo[i].Name, String.Format("Parameter {0} is NULL in request, which is not supported by IMA", i));
                    }
                    else
                    {
                        // Only the last argument is written without a length prefix. The receiver
                        // can only find its end at the end of the message, so a byte array in any
                        // other position keeps its length.
                        if (i == args.Length - 1 && args[i] is byte[])
                        {
                            // The last parameter is a byte array here, so the as-cast is never
                            // null.
                            message.Writer.WriteNoLength(args[i] as byte[]);
                        }
                        else
                        {
                            message.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                        }
                    }

                }
            }
            return message;
        }

        public override object UnMarshalResponse(object[] args, int firstArg, Message response)
        {
            object returnValue = null;

            // Read the IMAResult from the message
            IMAResult result = (IMAResult)response.Reader.Read(typeof(IMAResult));

            int firstOutputParam = firstArg;

            // return IMAResult
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                returnValue = result;
            }
            else
            {
                // parse any errors and throw if necessary
                IMAException.ThrowIfError(result);

                // if the method is non-void and we are here then the first parameter is the method's return value
                if (MethodInfo.ReturnType != null && MethodInfo.ReturnType != typeof(void))
                {
                    returnValue = response.Reader.Read(MethodInfo.ReturnType);
                }
            }

            // when there is no error the output parameters are available - so read them and fill them in
            if (!result.IsError)
            {
                for (int i = firstOutputParam; i < args.Length; i++)
                {
                    if (paramsInfo[i].ParameterType.IsByRef)
                    {
                        args[i] = response.Reader.Read(paramsInfo[i].ParameterType);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Requests are read with the ordinary reader. The length-less trailing array written by
        /// MarshalRequest therefore only round-trips when the peer reads it the same way.
        /// </summary>
        public override void UnMarshalRequest(Message request, object[] args, int firstArg)
        {
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                if (!paramsInfo[i].IsOut)
                {
                    args[i] = request.Reader.Read(paramsInfo[i].ParameterType);
                }
                else
                {
                    args[i] = null;
                }
            }
        }

        public override Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request)
        {
            EventHandlerAttribute handlerAttribute = EventHandlerAttribute.GetCustomAttribute(MethodInfo);
            Message reply = request.CreateReply(handlerAttribute.ReplyVersion);
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                reply.Writer.Write((IMAResult)returnValue);
            }
            else
            {
                reply.Writer.Write(IMAResult.Success);
                if (MethodInfo.ReturnType != typeof(void))
                {
                    if (returnValue == null)
                        throw new ArgumentNullException("returnValue", "The return value is NULL in response, which is not supported by IMA");
                    else
                    {
                        reply.Writer.Write(MethodInfo.ReturnType, returnValue);
                    }
                }
            }
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                if (paramsInfo[i].ParameterType.IsByRef)
                {
                    if (args[i] == null)
                        throw new ArgumentNullException(paramsInfo[i].Name, String.Format("Parameter {0} is NULL in response, which is not supported by IMA", i));
                    else
                    {
                        reply.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                    }
                }
            }
            return reply;
        }


        #endregion
        #region Members

        private ParameterInfo[] paramsInfo;
        #endregion
       
    }

    /// <summary>
    /// This attribute specifies  that the function does not really return an IMAResult, and just ignore the 
    /// IMA_RESULT of IMA Notification.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class NoImaResultAttribute : Attribute
    {
    }
    /// <summary>
    /// This attribute specifies that the array does not have a size 
    /// prepended to it, i.e., that the array size can be computed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public sealed class NoArraySizeAttribute : Attribute
    {
    }
    /// <summary>
    /// This attribute specifies that the string is not null terminated
    /// and is read as a length followed by its characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public sealed class NotNullTerminatedAttribute : Attribute
    {
    }
    /// <summary>
    /// This attribute specifies that the property does not have a setter defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
    /// <summary>
    /// This attribute specifies that the property does not have a getter defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class WriteOnlyAttribute : Attribute
    {
    }
    /// <summary>
    /// This attribute specifies that the array is of fixed size, as specified by the passed in length, 
    /// and that the length is independent of whether the fixed size array is null terminated or not.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public sealed class SizeIsAttribute : Attribute
    {
        public SizeIsAttribute(int sizeIs)
        {
            SizeIs = sizeIs;
        }

        public int SizeIs
        {
            get;
            private set;
        }

    }
    /// <summary>
    /// This marshaller uses the above attributes to produce non-standard method calls. 
    /// This can make integration with native IMA code hard, 
    /// as there are a lot of non-standard calls.
    /// </summary>
    public class ImaCustomMarshaller : EventMarshaller
    {
        /// <summary>
        /// This method initializes our information about the method, and what the parameters are.
        /// </summary>
        public override void Initialize()
        {
            // The parameters are cached for positional lookup, and SizeIs indexes refer to these
            // same positions in args.
            paramsInfo = MethodInfo.GetParameters();
        }
        /// <summary>
        /// This method constructs the request path - it needs to account for arrays that 
        /// do not have pre-pending size elements or that are of a fixed size.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="firstArg"></param>
        /// <returns></returns>
        public override Message MarshalRequest(object[] args, int firstArg)
        {
            MessageCode eventId = EventHandlerAttribute.GetMessageCode(MethodInfo);
            Message message = MessageFactory.CreateMessage(eventId,
                EventHandlerAttribute.GetCustomAttribute(MethodInfo).Version);
            for (int i = firstArg; i < args.Length; i++)
            {
                if (!paramsInfo[i].IsOut)
                {
                    if (args[i] == null)
                    {
                        // Unlike the other marshallers, the exception here carries only the
                        // parameter name.
                        throw new ArgumentNullException(paramsInfo[i].Name);
                    }
                    else
                    {
                        // The no-size writer is tried first, so a parameter carrying both
                        // NoArraySize and SizeIs is written without using SizeIs.
                        if (WriteNoSizeArray(message, paramsInfo[i], args[i]) ||
                            WriteSizeIsArray(message, args, paramsInfo[i], args[i]))
                        {
                            // Successfully written this variable, and now on to next one
                        }
                        else
                        {
                            message.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                        }
                    }
                }
            }
            return message;
        }

        public override object UnMarshalResponse(object[] args, int firstArg, Message response)
        {
            object returnValue = null;

            // if we need to read the IMA_RESULT
            bool readResult = (Attribute.GetCustomAttribute(MethodInfo, typeof(NoImaResultAttribute)) == null);

            IMAResult result = IMAResult.Success;

            // Methods marked NoImaResult carry no leading result in the reply. The result stays
            // Success and reading starts directly at the return value or the outputs.
            if (readResult)
            {
                // Read the IMAResult from the message
                result = (IMAResult)response.Reader.Read(typeof(IMAResult));
            }

            int firstOutputParam = firstArg;

            // return IMAResult
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                returnValue = result;
            }
            else
            {
                // parse any errors and throw if necessary
                IMAException.ThrowIfError(result);

                // if the method is non-void and we are here then the first parameter is the method's return value
                if (MethodInfo.ReturnType != null && MethodInfo.ReturnType != typeof(void))
                {
                    returnValue = response.Reader.Read(MethodInfo.ReturnType);
                }
            }

            // when there is no error the output parameters are available - so read them and fill them in
            if (!IsError(result))
            {
                for (int i = firstOutputParam; i < args.Length; i++)
                {
                    // If the parameter type is a byref (i.e., the parameter is an output parameter), then set the args value.
                    if (paramsInfo[i].ParameterType.IsByRef &&
                            !ReadNotNullTerminatedString(response, paramsInfo[i], ref args[i]) &&
                            !ReadSizeIsArray(response, args, paramsInfo[i], ref args[i]))
                    {
                        args[i] = response.Reader.Read(paramsInfo[i].ParameterType);
                    }

                }
            }

            return returnValue;
        }
        /// <summary>
        /// Requests are read with the plain reader, so the NoArraySize, SizeIs and
        /// NotNullTerminated attributes have no effect on the server side of this marshaller.
        /// </summary>
        public override void UnMarshalRequest(Message request, object[] args, int firstArg)
        {
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                if (!paramsInfo[i].IsOut)
                {
                    args[i] = request.Reader.Read(paramsInfo[i].ParameterType);
                }
                else
                {
                    args[i] = null;
                }
            }
        }

        /// <summary>
        /// Replies are written with the plain writer, so the reply layout differs from the custom
        /// layout that UnMarshalResponse expects for marked outputs.
        /// </summary>
        public override Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request)
        {
            EventHandlerAttribute handlerAttribute = EventHandlerAttribute.GetCustomAttribute(MethodInfo);
            Message reply = request.CreateReply(handlerAttribute.ReplyVersion);
            // Methods marked NoImaResult carry no leading result, as UnMarshalResponse reads them.
            bool writeResult = (Attribute.GetCustomAttribute(MethodInfo, typeof(NoImaResultAttribute)) == null);
            if (MethodInfo.ReturnType == typeof(IMAResult))
            {
                if (writeResult)
                    reply.Writer.Write((IMAResult)returnValue);
            }
            else
            {
                if (writeResult)
                    reply.Writer.Write(IMAResult.Success);
                if (MethodInfo.ReturnType != typeof(void))
                {
                    if (returnValue == null)
                        throw new ArgumentNullException("returnValue");
                    else
                    {
                        reply.Writer.Write(MethodInfo.ReturnType, returnValue);
                    }
                }
            }
            for (int i = firstArg; i < paramsInfo.Length; i++)
            {
                if (paramsInfo[i].ParameterType.IsByRef)
                {
                    if (args[i] == null)
                        throw new ArgumentNullException(paramsInfo[i].Name);
                    else
                    {
                        reply.Writer.Write(paramsInfo[i].ParameterType, args[i]);
                    }
                }
            }
            return reply;
        }

        static private bool IsError(IMAResult result)
        {
            // ImaResultMoreItems is not treated as an error here, so output parameters are still
            // read when a partial result reports that more items follow.
            if (result == ImaUtil.ImaResultMoreItems)
                return false;
            return result.IsError;
        }
        /// <summary>
        /// This method handles the case for a parameter object where arrays have no size prepended to them. 
        /// This is needed to call all of the IMA functions.
        /// </summary>
        /// <param name="reply">The message that is used to store the response of the argument list.</param>
        /// <param name="param">The ParameterInfo object that has reflection results for the function call.</param>
        /// <param name="value">The object that is passed in the argument list to the function call.</param>
        /// <returns>True if the object is an array and doesn't prepend the size at the start of the array.</returns>
        static private bool WriteNoSizeArray(Message reply, ParameterInfo param, object value)
        {
            Type parameterType = param.ParameterType;

            // If we have an array that we need to just write the contents for.
            if (!parameterType.IsArray)
            {
                return false;
            }

            // The local is true when the NoArraySize attribute is absent, so only parameters
            // marked NoArraySize reach the loop below and are written as bare elements with no
            // count in front.
            bool noArraySize = (Attribute.GetCustomAttribute(param, typeof(NoArraySizeAttribute)) == null);

            if (noArraySize)
            {
                return false;
            }

            System.Array arrayValue = value as System.Array;
            System.Type baseType = parameterType.GetElementType();

            foreach (object obj in arrayValue)
            {
                reply.Writer.Write(baseType, obj);
            }

            return true;
        }
        /// <summary>
        /// This method takes a possible object and reads it in from a string. 
        /// This means that the null terminated string will not be present.
        /// </summary>
        /// <param name="response">The message that is used to convert the string.</param>
        /// <param name="param">The ParameterInfo object that has reflection results for the function call.</param>
        /// <param name="value">The reference to the object param that is passed in the argument list 
        /// that will be set to the new value.</param>
        /// <returns>True if the object is a non-null terminated string.</returns>
        static private bool ReadNotNullTerminatedString(Message response, ParameterInfo param, ref object value)
        {
            // The parameter type is by-ref here, so its element type is the declared type that the
            // string check is applied to.
            Type baseType = param.ParameterType.GetElementType();

            // If we don't have a string we want to return false for a failure.
            if (!baseType.IsAssignableFrom(typeof(System.String)))
            {
                return false;
            }

            // The local is true when the NotNullTerminated attribute is absent, so only marked
            // parameters are read here, as an int count followed by that many ushort code units.
            bool notNullTerminated = (Attribute.GetCustomAttribute(param, typeof(NotNullTerminatedAttribute)) == null);

            if (notNullTerminated)
            {
                return false;
            }

            // Read the string from the array byte by byte into a string builder. 
            // Convert the ushort to a char and make the string out of it.
            StringBuilder strBld = new StringBuilder();
            int length = response.Reader.ReadInt();
            for (int idx = 0; idx < length; ++idx)
            {
                ushort c = response.Reader.ReadUShort();
                strBld.Append((char)c);
            }

            value = strBld.ToString();

            return true;
        }
        /// <summary>
        /// This method helps to read in a fixed sized array.
        /// </summary>
        /// <param name="response">The message that is used to read the array.</param>
        /// <param name="param">The ParameterInfo object that has reflection results for the function call.</param>
        /// <param name="value">The reference to the object param that is passed in the argument list 
        /// that will be set to the new value.</param>
        /// <returns>True if the object should be a sized array.</returns>
        private static bool ReadSizeIsArray(Message response, object[] args, ParameterInfo param, ref object value)
        {
            // Only by-ref array parameters qualify, because the check runs on the element type of
            // the by-ref parameter type.
            Type baseType = param.ParameterType.GetElementType();

            // If we don't have an array we need to fail, so return false.
            if (!baseType.IsArray)
            {
                return false;
            }

            SizeIsAttribute customAttribute = Attribute.GetCustomAttribute(param, typeof(SizeIsAttribute)) as SizeIsAttribute;

            // If we don't have any attribute then we can't determine the array size, so have to fail.
            if (customAttribute == null)
            {
                return false;
            }

            int arraySize = 0;

            // When the SizeIs argument is itself an array, the element count is the sum of its
            // entries. For example, a size argument of {2, 3} reads 5 elements.
            if (args[customAttribute.SizeIs].GetType().IsArray)
            {
                Array arrayArgs = args[customAttribute.SizeIs] as Array;
                
                foreach (object obj in arrayArgs)
                {
                    // Each entry is converted with the invariant culture, so string-typed sizes
                    // parse the same way on every locale.
                    arraySize = arraySize + Convert.ToInt32(obj, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                arraySize = Convert.ToInt32(args[customAttribute.SizeIs], System.Globalization.CultureInfo.InvariantCulture);
            }

            // The parameter type is a by-ref array, so the element type is two GetElementType
            // calls deep. The first gives the array type and the second gives its element.
            Array returnArray = Array.CreateInstance(baseType.GetElementType(), arraySize);

            Type elementType = baseType.GetElementType();

            for (int i = 0; i < arraySize; i++)
            {
                returnArray.SetValue(response.Reader.Read(elementType), i);
            }

            value = returnArray;
            return true;
        }

        /// <summary>
        /// This method helps to write a sized array.
        /// </summary>
        /// <param name="reply">The message that is used to write the sized array.</param>
        /// <param name="param">The ParameterInfo object that has reflection results for the function call.</param>
        /// <param name="value">The object that is in the argument list and we need to write out.</param>
        /// <returns>True if the object should be a sized array.</returns>
        private static bool WriteSizeIsArray(Message reply, object[] args, ParameterInfo param, object value)
        {
            Type parameterType = param.ParameterType;

            // If we don't have an array we need to fail, so return false.
            if (!parameterType.IsArray)
            {
                return false;
            }

            SizeIsAttribute customAttribute = Attribute.GetCustomAttribute(param, typeof(SizeIsAttribute)) as SizeIsAttribute;

            // If we don't have any attribute then we can't determine the array size, so have to fail.
            if (customAttribute == null)
            {
                return false;
            }

            // Only the first arraySize elements of the value are written, taken from the argument
            // at the SizeIs index. No count is written, so the reader must already know the size.
            int arraySize = Convert.ToInt32(args[customAttribute.SizeIs], System.Globalization.CultureInfo.InvariantCulture);

            Array arrayArgs = value as Array;

            Type elementType = parameterType.GetElementType();

            for (int i = 0; i < arraySize; i++)
            {
                reply.Writer.Write(elementType, arrayArgs.GetValue(i));
            }

            return true;
        }

        private System.Reflection.ParameterInfo[] paramsInfo;
    }
}
