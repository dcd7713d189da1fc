using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Obrotro.Cmp.Interop;
using Obrotro.Cmp.Properties;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Manages session related events.
    /// </summary>
    public class SessionManager : INotifyPropertyChanged, IDisposable
    {
        private const int SM_REMOTESESSION = 0x1000;

        /// <summary>
        /// Occurs when a session is active and the application should display the UI.
        /// </summary>
        public event EventHandler<SessionConnectedArgs> SessionConnected;

        /// <summary>
        /// Occurs when a session is disconnected and the application should not display the UI.
        /// </summary>
        public event EventHandler SessionDisconnected;

        /// <summary>
        /// Occurs when CMP first reports that the session is connected. Used by CmpApi to populate capabilities.
        /// </summary>
        internal event EventHandler LoadCapabilities;

        /// <summary>
        /// Occurs when a session has been disconnected. Used by CmpApi to clear capabilities cache.
        /// </summary>
        internal event EventHandler SessionDisconnectedInternal;

        private readonly CmpApi cmpApi;
        private ObrotroMobile cmpCom;
        private bool cmpAvailable;
        private bool autoDisconnectOnLock;
        private readonly SessionEvents sessionEvents;
        private int disposed;
        private object stateLock = new object();
        private int? otherProcessId = null;

        internal SessionManager(CmpApi parent, Int32? processId)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.cmpApi = parent;
            // A null processId means the session is opened for the current process. A value means
            // OpenSessionForProcess is used on connect.
            this.otherProcessId = processId;

            // Handlers are attached once here and are released only through the disposal of
            // sessionEvents.
            this.sessionEvents = new SessionEvents(parent);
            this.sessionEvents.Connected += this.SessionEvents_Connected;
            this.sessionEvents.Disconnected += this.SessionEvents_Disconnected;
            this.sessionEvents.Locked += this.SessionEvents_Locked;
        }

        ~SessionManager()
        {
            // Runs on the finalizer thread, so the cleanup must not depend on other managed
            // objects still being alive.
            this.OnDispose();
        }

        /// <summary>
        /// Disposes this session manager and performs any clean up tasks.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
            // After an explicit dispose the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs any clean up tasks of the dispose operation 
        /// </summary>
        private void OnDispose()
        {
            // The exchange lets only the first caller, whether Dispose or the finalizer, dispose
            // sessionEvents; later calls do nothing.
            if (Interlocked.CompareExchange(ref this.disposed, 1, 0) == 0 && this.sessionEvents != null)
            {
                this.sessionEvents.Dispose();
            }
        }

        /// <summary>
        /// Sets up the CMP COM API.
        /// </summary>
        /// <returns>true if the COM has been set up otherwise false</returns>
        internal bool SetupCmpCom()
        {
            bool result = false;

            try
            {
                // Throws COMException when the runtime is not registered on the machine; the catch
                // below turns that into a false result.
                this.cmpCom = new ObrotroMobile();
                // True means only that the COM object exists. CMP may still be unavailable if
                // ReconnectCmp fails below.
                result = true;

                // A property change is raised only when the open actually made CMP available.
                if (this.ReconnectCmp())
                {
                    this.cmpApi.BeginExternalDispatch(() => this.OnPropertyChanged("IsCmpAvailable"));
                }
            }
            catch (COMException)
            {
                Diagnostics.TraceInternalError(MethodInfo.GetCurrentMethod(), "The Obrotro Mobile SDK for Windows Apps runtime is not available on this machine.");
            }

            return result;
        }

        /// <summary>
        /// Raises the Session Connected event if the session manager is setup to have connected event run.
        /// </summary>
        internal void CompleteInitialisation()
        {
            // The connect event runs after the API is built.
            if (this.LoadCapabilities != null)
            {
                // Invoked directly, so capabilities are loaded before the SessionConnected event
                // below is queued.
                this.LoadCapabilities(this, EventArgs.Empty);
            }

            // Raised on every initialisation even if CMP is not available, so the UI gets an
            // initial state.
            this.cmpApi.BeginExternalDispatch(
                () => this.SessionConnected.Raise(this, new SessionConnectedArgs { NewState = this.GetClientState() }));
        }

        /// <summary>
        /// Gets or sets whether the current session should be automatically disconnected when the session is locked.
        /// </summary>
        public bool AutoDisconnectOnLock
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.autoDisconnectOnLock;
                }
            }
            set
            {
                // The notification is sent outside the lock, so listeners cannot deadlock against
                // stateLock.
                bool alteredValue = false;

                lock (this.stateLock)
                {
                    if (this.autoDisconnectOnLock != value)
                    {
                        alteredValue = true;
                        this.autoDisconnectOnLock = value;
                    }
                }

                if (alteredValue)
                {
                    this.cmpApi.BeginExternalDispatch(() => this.OnPropertyChanged("AutoDisconnectOnLock"));
                }
            }
        }

        /// <summary>
        /// Gets whether the CMP runtime is currently available.
        /// </summary>
        /// <remarks>
        /// This property should be checked before accessing any other CMP specific functionality.
        /// </remarks>
        public bool IsCmpAvailable
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.cmpAvailable;
                }
            }
        }

        /// <summary>
        /// Disconnects the current remote session.
        /// </summary>
        /// <returns>true if the disconnect call succeeded otherwise false</returns>
        public bool Disconnect()
        {
            return this.sessionEvents.Disconnect();
        }

        /// <summary>
        /// Logs off the user from the current remote session, where the current session is remote without applications.
        /// </summary>
        /// <returns>true if the log off call succeeded otherwise false</returns>
        public bool Logoff()
        {
            return this.sessionEvents.Logoff();
        }

        /// <summary>
        /// Gets the current state of the client, this includes all the information required to build up the user interface.
        /// </summary>
        /// <returns>the current state of the client</returns>
        public ClientState GetClientState()
        {
            return new ClientState(this.cmpApi);
        }

        /// <summary>
        /// Gets the specified session option.
        /// </summary>
        /// <param name="option">the option to query</param>
        /// <returns>the value of the specified option</returns>
        public bool GetSessionOption(SessionOption option)
        {
            bool optionResult = false;
            // Errors are caught inside the dispatched delegate and rethrown here, so they reach
            // the caller on the calling thread.
            Exception error = null;

            this.cmpApi.InternalDispatch(
                () =>
                    {
                        try
                        {
                            // SafeCom is null when CMP is unavailable, so the cast gives null and
                            // a cast error is reported instead of a COM call on a closed session.
                            ISession session = this.SafeCom as ISession;

                            if (session != null)
                            {
                                int cmpResult = session.GetSessionOptionBool(this.ToCmpSessionOption(option), out optionResult);

                                if (!CmpStatus.Succeeded(cmpResult))
                                {
                                    error = new CmpCallFailedException(cmpResult);
                                    Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "ISession.GetSessionOptionBool", cmpResult);
                                }
                            }
                            else
                            {
                                error = new CmpException(Resources.ComInterfaceCastError("ISession"));
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            Diagnostics.TraceInternalError(MethodInfo.GetCurrentMethod(), "No CMPCOM equivalent for: {0}", option);
                        }
                        catch (COMException comEx)
                        {
                            error = new CmpException(comEx.Message, comEx);
                        }
                    });

            if (error != null)
            {
                throw error;
            }

            return optionResult;
        }

        /// <summary>
        /// Sets the specified session option.
        /// </summary>
        /// <param name="option">the option to set</param>
        /// <param name="value">the value to set the option to</param>
        public void SetSessionOption(SessionOption option, bool value)
        {
            Exception error = null;

            this.cmpApi.InternalDispatch(
                () =>
                    {
                        try
                        {
                            ISession session = this.SafeCom as ISession;

                            if (session != null)
                            {
                                int cmpResult = session.SetSessionOptionBool(this.ToCmpSessionOption(option), value);

                                if (!CmpStatus.Succeeded(cmpResult))
                                {
                                    error = new CmpCallFailedException(cmpResult);
                                    Diagnostics.TraceCmpComError(
                                        MethodInfo.GetCurrentMethod(), "ISession.SetSessionOptionBool", cmpResult);
                                }
                            }
                            else
                            {
                                error = new CmpException(Resources.ComInterfaceCastError("ISession"));
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            Diagnostics.TraceInternalError(MethodInfo.GetCurrentMethod(), "No CMPCOM equivalent for: {0}", option);
                        }
                        catch (COMException comEx)
                        {
                            error = new CmpException(comEx.Message, comEx);
                        }
                    });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Registers an external process against the current remote session.
        /// </summary>
        /// <param name="processId">The ID of the external process.</param>
        public void RegisterMobileProcess(uint processId)
        {
            Exception error = null;

            this.cmpApi.InternalDispatch(
                () =>
                {
                    try
                    {
                        ISession session = this.SafeCom as ISession;

                        if (session != null)
                        {
                            int cmpResult = session.RegisterCMPProcess(processId);

                            if (!CmpStatus.Succeeded(cmpResult))
                            {
                                error = new CmpCallFailedException(cmpResult);
                                Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "ISession.RegisterCMPProcess", cmpResult);
                            }
                        }
                        else
                        {
                            error = new CmpException(Resources.ComInterfaceCastError("ISession"));
                        }
                    }
                    catch (COMException comEx)
                    {
                        error = new CmpException(comEx.Message, comEx);
                    }
                });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Unregisters an external process from the current remote session.
        /// </summary>
        /// <param name="processId">The ID of the external process.</param>
        public void UnregisterMobileProcess(uint processId)
        {
            Exception error = null;

            this.cmpApi.InternalDispatch(
                () =>
                {
                    try
                    {
                        ISession session = this.SafeCom as ISession;

                        if (session != null)
                        {
                            int cmpResult = session.UnregisterCMPProcess(processId);

                            if (!CmpStatus.Succeeded(cmpResult))
                            {
                                error = new CmpCallFailedException(cmpResult);
                                Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "ISession.UnregisterCMPProcess", cmpResult);
                            }
                        }
                        else
                        {
                            error = new CmpException(Resources.ComInterfaceCastError("ISession"));
                        }
                    }
                    catch (COMException comEx)
                    {
                        error = new CmpException(comEx.Message, comEx);
                    }
                });

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Gets the associated external process ID to the remote session.
        /// </summary>
        internal int? ProcessId
        {
            get
            {
                return this.otherProcessId;
            }
        }

        /// <summary>
        /// Gets a reference to the CMP COM API accounting for the fact that CMP might not be available on the current session.
        /// </summary>
        /// <remarks>
        /// This accounts for the fact that CMP might not be available if we are in a session without apps and we've happened to be disconnected.
        /// </remarks>
        internal ObrotroMobile SafeCom
        {
            get
            {
                // The check takes stateLock, but cmpCom is read after the lock is released. A
                // disconnect can change availability in between.
                if (this.IsCmpAvailable)
                {
                    return this.cmpCom;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a reference to the raw CMP com API.
        /// </summary>
        internal ObrotroMobile RawCom
        {
            // Unlike SafeCom, this returns the object even when CMP is not available.
            get
            {
                return this.cmpCom;
            }
        }

        /// <summary>
        /// Performs disconnection against the CMP COM API.
        /// </summary>
        /// <returns>true if the status of CMP has changed otherwise false</returns>
        private bool DisconnectCmp()
        {
            // CloseSession is only attempted while CMP is marked available. Its failure is traced
            // but still counts as a disconnect.
            if (this.IsCmpAvailable)
            {
                int result = ((ISession)this.cmpCom).CloseSession();

                if (!CmpStatus.Succeeded(result))
                {
                    Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "CloseSession", result);
                }
            }

            // Returns true only on the available-to-unavailable change, so repeated disconnects
            // raise no duplicate notifications.
            bool cmpChanged = false;

            lock (this.stateLock)
            {
                if (this.cmpAvailable)
                {
                    this.cmpAvailable = false;
                    cmpChanged = true;
                }
            }

            return cmpChanged;
        }

        /// <summary>
        /// Performs reconnection against the CMP COM API.
        /// </summary>
        /// <returns>true if the status of CMP has changed otherwise false</returns>
        private bool ReconnectCmp()
        {
            bool result = false;

            if (this.cmpCom != null)
            {
                // When a process ID was supplied, the session is opened on behalf of that process
                // rather than for the current one.
                if (this.otherProcessId.HasValue)
                {
                    IVirtualDevice virtualDevice = this.cmpCom as IVirtualDevice;
                    int cmpResult = 0;

                    if (virtualDevice != null)
                    {
                        cmpResult = virtualDevice.OpenSessionForProcess((uint)this.otherProcessId.Value);
                        result = CmpStatus.Succeeded(cmpResult);
                    }
                    else
                    {
                        // Sets a non-success code so the trace below records why the open failed
                        // when the interface is missing.
                        cmpResult = 10;
                    }

                    if (!result)
                    {
                        Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "IVirtualDevice.OpenSessionForProcess", cmpResult);
                    }
                }
                else
                {
                    int cmpResult = ((ISession)this.cmpCom).OpenSession();

                    // OpenSession success alone is not trusted. A capability query must also
                    // succeed before CMP counts as available.
                    if (CmpStatus.Succeeded(cmpResult))
                    {
                        // If the status succeeded, then we should be able to check a capability to determine
                        // that we are definately in a remote session with CMP enabled.
                        ICapabilities cmpCapabilities = this.cmpCom as ICapabilities;
                        if (cmpCapabilities != null)
                        {
                            bool remoteCapabilities;
                            // Only the status of this query matters. The returned capability value
                            // is not used.
                            cmpResult = cmpCapabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_DISPLAY_INFO, 0, out remoteCapabilities);

                            if (CmpStatus.Succeeded(cmpResult))
                            {
                                result = true;
                            }
                        }
                    }
                    else
                    {
                        Diagnostics.TraceCmpComError(MethodInfo.GetCurrentMethod(), "ISession.OpenSession", cmpResult);
                    }
                }
            }
            else
            {
                Diagnostics.TraceInternalError(MethodInfo.GetCurrentMethod(), "CMP COM not created!");
            }

            bool cmpChanged = false;

            lock (this.stateLock)
            {
                // Compares against the previous value, so a reconnect that leaves the availability
                // unchanged reports no change.
                if (this.cmpAvailable != result)
                {
                    this.cmpAvailable = result;
                    cmpChanged = true;
                }
            }

            return cmpChanged;
        }

        /// <summary>
        /// Handles the locked event by disconnecting current active remote session if <see cref="AutoDisconnectOnLock"/> is true.
        /// </summary>
        /// <remarks>
        /// The session is not logged off so all resources are available on reconnect.
        /// </remarks>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event args</param>
        private void SessionEvents_Locked(object sender, EventArgs e)
        {
            Diagnostics.TraceInfo(MethodInfo.GetCurrentMethod(), "Locked");

            // Goes through the locked getter, so a concurrent set of AutoDisconnectOnLock is seen
            // consistently.
            if (this.AutoDisconnectOnLock)
            {
                Diagnostics.TraceInfo(MethodInfo.GetCurrentMethod(), "Disconnecting remote session due to session lock.");
                // Disconnects without logging off, so the session and its resources survive for
                // the next connect. The returned status is ignored.
                this.Disconnect();
            }
        }

        /// <summary>
        /// Handles the session disconnect event and notifies any listeners.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event args</param>
        private void SessionEvents_Disconnected(object sender, EventArgs e)
        {
            Diagnostics.TraceInfo(MethodInfo.GetCurrentMethod(), "Disconnected");

            // CMP is marked unavailable before any listener runs, so handlers that reach SafeCom
            // during the disconnect get null instead of a closed session.
            bool changedCmpAvailability = this.DisconnectCmp();

            if (this.SessionDisconnectedInternal != null)
            {
                this.SessionDisconnectedInternal(this, EventArgs.Empty);
            }

            // Public notifications go through BeginExternalDispatch and are queued rather than
            // raised from inside the CMP callback.
            this.cmpApi.BeginExternalDispatch(
                () =>
                {
                    this.SessionDisconnected.Raise(this, EventArgs.Empty);

                    if (changedCmpAvailability)
                    {
                        this.OnPropertyChanged("IsCmpAvailable");
                    }
                });
        }

        /// <summary>
        /// Handles the session connect event and notifies any listeners.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event args</param>
        private void SessionEvents_Connected(object sender, EventArgs e)
        {
            Diagnostics.TraceInfo(MethodInfo.GetCurrentMethod(), "Connected");

            // Reopens CMP for the new session and notes whether availability flipped, so
            // IsCmpAvailable is announced only when it really changed.
            bool changedCmpAvailability = this.ReconnectCmp();

            if (this.LoadCapabilities != null)
            {
                this.LoadCapabilities(this, EventArgs.Empty);
            }

            this.cmpApi.BeginExternalDispatch(
                () =>
                {
                    this.SessionConnected.Raise(this, new SessionConnectedArgs { NewState = this.GetClientState() });

                    if (changedCmpAvailability)
                    {
                        this.OnPropertyChanged("IsCmpAvailable");
                    }
                });
        }

        /// <summary>
        /// Converts the c# session option to the CMPCOM equivalent.
        /// </summary>
        /// <param name="option">the c# session option</param>
        /// <returns>the CMPCOM equivalent of the c# session option</returns>
        private CMP_SESSION_OPTION ToCmpSessionOption(SessionOption option)
        {
            // Relies on the numeric values of SessionOption matching CMP_SESSION_OPTION. An
            // undefined value throws, which callers catch and trace.
            if (Enum.IsDefined(typeof(CMP_SESSION_OPTION), (int)option))
            {
                return (CMP_SESSION_OPTION)option;
            }

            throw new ArgumentOutOfRangeException("option");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // CMP locks down but doesn't recover when the property changed event is raised inside the
            // CMP callback
            this.cmpApi.BeginExternalDispatch(() => this.PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName)));
        }
    }

    /// <summary>
    /// Represents the touch input mode changed event arguments.
    /// </summary>
    public class TouchInputModeChangedArgs : EventArgs
    {
        internal TouchInputModeChangedArgs(TouchInputMode newMode)
        {
            this.NewMode = newMode;
        }

        /// <summary>
        /// Gets the new mode of the session.
        /// </summary>
        public TouchInputMode NewMode { get; private set; }
    }
}
