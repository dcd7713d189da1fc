using System;
using System.Reflection;
using Obrotro.IMA.Framework;
using System.Diagnostics;
using System.Security.Principal;

namespace Obrotro.IMA
{
    /// <summary>
    /// Defines a base class from which system service interfaces can be
    /// derived.
    /// </summary>
    public abstract class SystemService : IDisposable
    {
        /// <summary>
        /// Destructor for system service.
        /// </summary>
        ~SystemService()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Until this is called, Dispose releases nothing.
        /// </summary>
        internal void SetDisposeInfo(TransportFactory factory, IntPtr handle)
        {
            this._factory = factory;
            this._handle = handle;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources held by this instance of a system service.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer no longer runs, even if the release failed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases system resources held by this instance.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to free both managed and unmanaged resources, <b>false</b>
        /// to free unmanaged resources only.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (this._factory != null && this._handle != IntPtr.Zero)
                {
                    SystemServiceId serviceId = Id;
                    // A type without the attribute reports None, so its handle is never returned
                    // to the factory.
                    if (serviceId != SystemServiceId.None)
                    {
                        this._factory.ReleaseSystemService(serviceId, this._handle);
                        // Cleared only after a successful release, so a repeated Dispose does not
                        // release twice, while a failed release leaves the handle for a later
                        // attempt.
                        this._handle = IntPtr.Zero;
                    }
                }
            }
            catch (IMAException ex)
            {
                // Release failures are logged instead of thrown so Dispose and the finalizer
                // complete; other exception types still propagate.
                Trace.WriteLine("Exception disposing of system service: " + ex.ToString());
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the ID associated with the system service.
        /// </summary>
        public SystemServiceId Id
        {
            get
            {
                SystemServiceAttribute attribute = SystemServiceAttribute.GetCustomAttribute(this.GetType());

                if (attribute != null)
                {
                    return attribute.Id;
                }

                return SystemServiceId.None;
            }
        }
        #endregion

        #region Private Members
        private TransportFactory _factory = null;
        private IntPtr _handle = IntPtr.Zero;
        #endregion
    }
}
