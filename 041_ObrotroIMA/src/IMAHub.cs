/*
 * Loads subsystem types marked with SubSystemAttribute, connects each to a message port and the
 * factory's service registrar, and tracks them by id for single or bulk unloading. A load creates
 * the instance, optionally registers it for each interface carrying SubSystemInterfaceAttribute,
 * initializes it, starts its port, hooks up event notification when the type handles events, and
 * only then records it. Unloading reverses this: uninitialize, unregister services, dispose, drop
 * the entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Obrotro.IMA.Framework;

namespace Obrotro.IMA
{
    public class IMAHub : IDisposable
    {
        private TransportFactory factory;
        /// <summary>
        /// Maps SubSystemId keys to SubSystem instances; an entry exists only after a load
        /// completed.
        /// </summary>
        IDictionary loadedSubSystems;

        protected IMAHub(TransportFactory factory)
        {
            this.factory = factory;
            this.loadedSubSystems = new Hashtable();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Keys are copied first because UnloadSubSystem removes entries, and changing a
                // Hashtable while enumerating it throws.
                SubSystemId[] unloadIds = new SubSystemId[this.loadedSubSystems.Count];
                int i = 0;
                foreach (SubSystemId id in this.loadedSubSystems.Keys)
                {
                    unloadIds[i++] = id;
                }

                foreach (SubSystemId id in unloadIds)
                {
                    UnloadSubSystem(id);
                }
            }
        }

        #endregion

        public SubSystem LoadSubSystem(Type type)
        {
            SubSystemAttribute attr = SubSystemAttribute.GetCustomAttribute(type);
            if (attr == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, 
                    "Type {0} does not have a SubSystemAttribute attribute", type), "type");
            }
            
    		// Needs a public parameterless constructor; if the type does not derive from SubSystem
    		// the cast throws here, before the try, so nothing is disposed.
    		SubSystem subSystem = (SubSystem)Activator.CreateInstance(type);
            try
            {
                if (attr.AutoRegisterServices)
                {
                    AutoRegisterServices(subSystem);
                }
                
                // The attribute's Id is narrowed to ushort for the port.
                MessagePort port = new MessagePort(this.factory, (ushort)attr.Id);
                SystemServiceRegistrar systemServiceRegistrar = this.factory.ServiceRegistrar;

                try
                {
                    subSystem.DoInitialize(port, systemServiceRegistrar);
                    port.Start();

                    EventNotificationContext enc = null;
                    if (NotificationEventHandlerAttribute.HandlesEvents(type))
                    {
                        enc = this.factory.RegisterForEvents(subSystem);
                    }
                    subSystem.DoPostInitialize(enc);
                    // Clearing the local keeps the finally block from disposing a port whose setup
                    // finished; any earlier failure leaves it set so it is disposed.
                    port = null;
                }
                finally
                {
                    if (port != null)
                    {
                        port.Dispose();
                    }
                }
                
                // Hashtable.Add throws if a subsystem with the same Id is already loaded; the
                // catch then disposes the new instance.
                this.loadedSubSystems.Add(subSystem.Id, subSystem);
            }
            catch
            {
                subSystem.Dispose();
                throw;
            }
            return subSystem;
        }

        public void UnloadSubSystem(SubSystemId id)
        {
            // An id that is not loaded yields null from the Hashtable indexer, so the call does
            // nothing.
            SubSystem subSystem = this.loadedSubSystems[id] as SubSystem;
            if (subSystem != null)
            {
                try
                {
                    SubSystemAttribute attr = SubSystemAttribute.GetCustomAttribute(subSystem.GetType());
                    subSystem.DoUninitialize();

                    if (attr.AutoRegisterServices)
                    {
                        AutoUnregisterServices(subSystem);
                    }

                    subSystem.Dispose();
                }
                finally
                {
                    // The entry is removed even if uninitializing or disposing throws, so the id
                    // can be loaded again.
                    this.loadedSubSystems.Remove(id);
                }
            }
        }

        private void AutoRegisterServices(SubSystem subSystem)
        {
            foreach (Type type in subSystem.GetType().GetInterfaces())
            {
                SubSystemInterfaceAttribute attr = SubSystemInterfaceAttribute.GetCustomAttribute(type);
                if (attr != null)
                {
                    this.factory.RegisterService(attr.ServiceId, subSystem);
                }
            }
        }

        private void AutoUnregisterServices(SubSystem subSystem)
        {
            foreach (Type type in subSystem.GetType().GetInterfaces())
            {
                SubSystemInterfaceAttribute attr = SubSystemInterfaceAttribute.GetCustomAttribute(type);
                if (attr != null)
                {
                    try
                    {
                        this.factory.UnregisterService(attr.ServiceId, subSystem);
                    }
                    catch(Exception e)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                            "Failed to auto unregister service: {0} for subsystem {1}.  Exception:\n{2}", attr.ServiceId, subSystem.Id, e));
                    }
                }
            }
        }
    }
}
