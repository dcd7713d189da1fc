using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obrotro.IMA
{
    /// <summary>
    /// Marks a public method as the handler of a notification event posted by a subsystem. The
    /// event's data is unmarshalled into the method's parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class NotificationEventHandlerAttribute : Attribute
    {
        private readonly SubSystemId sourceSubSystem;
        private readonly ushort eventId;
        private ushort version = 0x0100;
        private IMAScope scope = IMAScope.Global;

        public NotificationEventHandlerAttribute(SubSystemId sourceSubSystem, ushort eventId)
        {
            this.sourceSubSystem = sourceSubSystem;
            this.eventId = eventId;
        }

        public SubSystemId SourceSubSystem
        {
            get { return this.sourceSubSystem; }
        }

        public ushort EventId
        {
            get { return this.eventId; }
        }

        public ushort Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// How far from the posting host the event is delivered.
        /// </summary>
        public IMAScope Scope
        {
            get { return this.scope; }
            set { this.scope = value; }
        }

        public static NotificationEventHandlerAttribute[] GetCustomAttributes(MethodInfo method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            return (NotificationEventHandlerAttribute[])method.GetCustomAttributes(typeof(NotificationEventHandlerAttribute), true);
        }

        /// <summary>
        /// The attributes of every public method of type.
        /// </summary>
        public static NotificationEventHandlerAttribute[] GetCustomAttributes(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            List<NotificationEventHandlerAttribute> all = new List<NotificationEventHandlerAttribute>();
            foreach (MethodInfo method in type.GetMethods())
            {
                all.AddRange(GetCustomAttributes(method));
            }
            return all.ToArray();
        }

        public static bool HandlesEvents(Type type)
        {
            return GetCustomAttributes(type).Length > 0;
        }
    }

    /// <summary>
    /// Settings for the event queue of a class with notification event handlers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class NotificationEventSettingsAttribute : Attribute
    {
        private uint queueLengthHint = 50;

        /// <summary>
        /// How many events the queue should hold before the oldest are dropped.
        /// </summary>
        public uint QueueLengthHint
        {
            get { return this.queueLengthHint; }
            set { this.queueLengthHint = value; }
        }

        public static NotificationEventSettingsAttribute GetCustomAttribute(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return (NotificationEventSettingsAttribute)Attribute.GetCustomAttribute(type, typeof(NotificationEventSettingsAttribute), true);
        }
    }
}
