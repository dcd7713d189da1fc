using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// This class determines whether the current installer is the first instance or not. And it will wait for the previous installer completion if there already was one installer instance.
    /// </summary>
    public sealed class SingleInstanceManager : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleInstanceManager"/> class.
        /// The constructor will try to create a named EventWaitHandle object. If the EventWaitHandle already exist, it means there already was one installer instance. The current installer instance is not the first instance. Otherwise, it is the first installer instance.
        /// </summary>
        public SingleInstanceManager(Guid applicationId)
        {
            try
            {
                EventWaitHandleSecurity security = new EventWaitHandleSecurity();
                // Full control for authenticated users lets installers running under other
                // accounts open the same event.
                security.AddAccessRule(new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), EventWaitHandleRights.FullControl, AccessControlType.Allow));

                // The Global\ prefix makes the name visible across all sessions. Format "N" gives
                // 32 hex digits without hyphens.
                string eventName = "Global\\ObrotroCloudServicesSetupTools-SingleInstanceManager-" + applicationId.ToString("N");

                // Manual reset, initially not signaled. createdNew is false when another instance
                // already created the event.
                EventWaitHandle = EventWaitHandleAcl.Create(false, EventResetMode.ManualReset, eventName, out bool createdNew, security);
                // The handle stays open until Dispose. While any instance holds it, later
                // instances see false here.
                IsFirstInstance = createdNew;
            }
            catch (Exception)
            {
                // Runs while EventWaitHandle may still be null, which the null check in Dispose
                // allows for.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Release all resources held by this SingleInstanceManager
        /// </summary>
        ~SingleInstanceManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets a value indicating whether this is the first installer instance.
        /// </summary>
        public bool IsFirstInstance { get; private set; }

        private bool IsDisposed { get; set; }

        private EventWaitHandle EventWaitHandle { get; set; }

        /// <summary>
        /// Release all resources held by this SingleInstanceManager
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;

            if (disposing && EventWaitHandle != null)
            {
                // The named event goes away once every process holding it has closed its handle.
                EventWaitHandle.Close();
                EventWaitHandle = null;
            }
        }
    }
}
