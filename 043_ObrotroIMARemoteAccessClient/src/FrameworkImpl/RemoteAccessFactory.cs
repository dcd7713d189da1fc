/*
 * Implements TransportFactory by sending each request to RassWrapper. It creates RemoteAccess
 * message and port objects, registers and unregisters services by subsystem id, and opens event
 * notification contexts. It also exposes the local host record and system service handles. One
 * instance is created lazily through Instance, and its constructor initiates remote access, so the
 * first read of Instance starts the connection.
 */
using System;

using Obrotro.IMA.Framework;
using Obrotro.IMA;

using Obrotro.IMA.RemoteAccessClient.FrameworkImpl;

// DO NOT INSTRUMENT - THIS IS PRODUCT INFRASTRUCTURE
namespace Obrotro.IMA.RemoteAccessClient.FrameworkImpl
{
    public sealed class
    RemoteAccessFactory : TransportFactory
    {
        /// <summary>
        /// Private, so Instance is the only way to obtain the factory and remote access is
        /// initiated once per created instance.
        /// </summary>
        private RemoteAccessFactory()
        {
            //Initiate the core here so that we do not end up wasting memory in the scoper
            //for every object that we pass through the scoper, since it is a bit incestuous

            //The null client handle configures us to communicate with the nearest CAM
            RassWrapper.InitiateRemoteAccess(null);
        }

        private static RemoteAccessFactory instance;

        public static RemoteAccessFactory
        Instance
        {
            get
            {
                // Created on the first read. Later reads return the same object without initiating
                // remote access again.
                if (instance == null)
                    instance = new RemoteAccessFactory();

                return instance;
            }
        }

        public override MessageImpl
        CreateMessageImpl(MessageCode code, ushort version)
        {
            return new RemoteAccessMessageImpl(code, version);
        }

        public override MessageImpl
        CreateMessageImpl(MessageImpl requestMessage, ushort version)
        {
            return new RemoteAccessMessageImpl(requestMessage, version);
        }

        public override MessagePortImpl
        CreateMessagePortImpl(ushort portId)
        {
            return new RemoteAccessMessagePortImpl(portId);
        }

        public override void
        RegisterService(ServiceId serviceId,
                        SubSystem subSystem)
        {
            // Checked before reading subSystem.Id, so a null argument raises ArgumentNullException
            // naming the parameter.
            if (subSystem == null)
                throw new System.ArgumentNullException("subSystem");

            RassWrapper.RegisterService(
                serviceId,
                subSystem.Id);
        }

        public override void
        UnregisterService(ServiceId serviceId,
                          SubSystem subSystem)
        {
            if (subSystem == null)
                throw new System.ArgumentNullException("subSystem");

            RassWrapper.UnregisterService(
                serviceId,
                subSystem.Id);
        }

        public override EventNotificationContext
        RegisterForEvents(object handler)
        {
            uint handle;

            // Returns null when the wrapper refuses the registration, so callers must check. On
            // success the context's collector thread starts immediately, and disposing the context
            // unregisters the handle.
            if (RassWrapper.RegisterForEvents(handler, out handle))
                return new EventNotificationContextImpl(handle, handler);

            return null;
        }

        public override HostRecord
        ThisHost
        {
            get
            {
                return RassWrapper.GetLocalHostRecord();
            }
        }

        /// <summary>
        /// Returns whatever pointer the wrapper gives for the id. ReleaseSystemService hands an id
        /// and pointer back to the same wrapper.
        /// </summary>
        public override IntPtr
        GetSystemService(SystemServiceId id)
        {
            return RassWrapper.QuerySystemService(id);
        }

        public override void
        ReleaseSystemService(SystemServiceId id, IntPtr handle)
        {
            RassWrapper.ReleaseSystemService(id, handle);
        }
    }
}
