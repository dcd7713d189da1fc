namespace Obrotro.Cmp
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;
    using Obrotro.Cmp.Interop;

    /// <summary>
    /// Obrotro Media Player SDK.
    /// </summary>
    /// <remarks>
    /// In general, instances of this type will raise events and invoke
    /// callbacks on the thread on which they were instantiated.
    /// </remarks>
    public class CmpApi : IDisposable
    {
        /// <summary>
        /// The session manager responsible for managing the underlying CMP
        /// COM object.
        /// </summary>
        private readonly SessionManager sessionManager;

        /// <summary>
        /// The audio management interface to the CMP SDK.
        /// </summary>
        private readonly Audio audio;

        /// <summary>
        /// The camera management interface to the CMP SDK.
        /// </summary>
        private readonly Camera camera;

        /// <summary>
        /// The client controls management interface to the CMP SDK.
        /// </summary>
        private readonly ClientControls clientControls;

        /// <summary>
        /// The device management interface to the CMP SDK.
        /// </summary>
        private readonly Device device;

        /// <summary>
        /// The display management interface to the CMP SDK.
        /// </summary>
        private readonly Display display;

        /// <summary>
        /// The input management interface to the CMP SDK.
        /// </summary>
        private readonly Input input;

        /// <summary>
        /// The notification management interface to the CMP SDK.
        /// </summary>
        private readonly Notifications notifications;

        /// <summary>
        /// The phone management interface to the CMP SDK.
        /// </summary>
        private readonly Phone phone;

        /// <summary>
        /// The SMS and messaging management interface to the CMP SDK.
        /// </summary>
        private readonly Messaging smsMessaging;

        /// <summary>
        /// The picker management interface to the CMP SDK.
        /// </summary>
        private readonly PickerControl picker;

        /// <summary>
        /// The video management interface to the CMP SDK.
        /// </summary>
        private readonly Video video;

        /// <summary>
        /// The identifier generator shared between all CMP instances.
        /// </summary>
        private readonly IdGenerator idGenerator = new IdGenerator();

        /// <summary>
        /// The dispatcher used when raising external events.
        /// </summary>
        private Dispatcher outgoingDispatcher;

        /// <summary>
        /// The dispatcher used internally to serialise events.
        /// </summary>
        private Dispatcher internalDispatcher;

        /// <summary>
        /// The thread on which the SDK is operating.
        /// </summary>
        private Thread workerThread;

        /// <summary>
        /// All access to shared members must be synchronised.
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// Whether the instance has been disposed or not.
        /// </summary>
        /// <remarks>
        /// Access to this member must be controlled by the state lock.
        /// </remarks>
        private int disposed;

        /// <summary>
        /// Initialises a new instance of the <see cref="CmpApi"/> class.
        /// </summary>
        public CmpApi()
            : this(null)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CmpApi"/> class.
        /// </summary>
        /// <param name="processId">
        /// The process identifier to attach to or <c>null</c> to attach to
        /// the SDK host process.
        /// </param>
        public CmpApi(int processId)
            : this((int?)processId)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CmpApi"/> class.
        /// </summary>
        /// <param name="processId">
        /// The process identifier to attach to or <c>null</c> to attach to
        /// the SDK host process.
        /// </param>
        private CmpApi(int? processId)
        {
            // Passing the current process's own id is treated like passing null, so both attach to
            // the SDK host process in the same way.
            if (processId != null)
            {
                Process p = Process.GetCurrentProcess();
                if (p != null && p.Id == processId)
                {
                    processId = null;
                }
            }

            // Events and callbacks are raised on the dispatcher of the constructing thread, so the
            // constructing thread needs a running dispatcher loop for them to arrive.
            this.outgoingDispatcher = Dispatcher.CurrentDispatcher;
            // When the owner's dispatcher shuts down, this instance disposes itself so the worker
            // thread does not outlive it.
            this.outgoingDispatcher.ShutdownStarted += this.OutgoingDispatcher_ShutdownStarted;

            // The session manager is created before the feature objects because their constructors
            // subscribe to its events.
            this.sessionManager = new SessionManager(this, processId);
            this.clientControls = new ClientControls(this);
            this.display = new Display(this);
            this.input = new Input(this);
            this.device = new Device(this);
            this.camera = new Camera(this);
            this.phone = new Phone(this);
            this.smsMessaging = new Messaging(this);
            this.notifications = new Notifications(this);
            this.picker = new PickerControl(this);
            this.audio = new Audio(this);
            this.video = new Video(this);

            // Dispatcher.CurrentDispatcher creates a dispatcher for the worker thread, and
            // Dispatcher.Run then blocks there processing work until shutdown.
            this.workerThread = new Thread(() =>
            {
                lock (this.stateLock)
                {
                    this.internalDispatcher = Dispatcher.CurrentDispatcher;
                }

                Dispatcher.Run();
            });

            this.workerThread.Name = "CMP.NET SDK Worker Thread";
            // The thread is set to STA before it starts, because COM objects created on it depend
            // on the apartment model.
            this.workerThread.SetApartmentState(System.Threading.ApartmentState.STA);
            this.workerThread.Start();

            // The constructor spins until the worker has published its dispatcher; otherwise the
            // dispatch helpers below would silently drop the action because the field is still
            // null.
            while (true)
            {
                lock (this.stateLock)
                {
                    if (this.internalDispatcher != null)
                    {
                        break;
                    }
                }

                Thread.Sleep(10);
            }

            // Initialise the CmpCom object:
            this.InternalDispatch(delegate
            {
                // Feature objects subscribe to COM events only if setup succeeded, because their
                // Initialise methods use the raw COM object.
                if (this.sessionManager.SetupCmpCom())
                {
                    this.camera.Initialise();
                    this.display.Initialise();
                    this.input.Initialise();
                    this.clientControls.Initialise();
                    this.phone.Initialise();
                    this.smsMessaging.Initialise();
                    this.notifications.Initialise();
                    this.picker.Initialise();
                    this.audio.Initialise();
                    this.video.Initialise();
                }

                // Initialisation is completed even when setup fails, so the session manager ends
                // in a defined state either way.
                this.sessionManager.CompleteInitialisation();
            });
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations
        /// before the <see cref="CmpApi"/> is reclaimed by garbage collection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This call is correct.")]
        ~CmpApi()
        {
            // From the finalizer, only the dispatchers are shut down; managed members may already
            // be finalized, so they are not disposed here.
            this.OnDispose(disposeManaged: false);
        }

        /// <summary>
        /// Gets the audio management interface.
        /// </summary>
        /// <value>
        /// The audio management interface.
        /// </value>
        public Audio Audio
        {
            get { return this.audio; }
        }

        /// <summary>
        /// Gets the client camera management interface.
        /// </summary>
        /// <value>
        /// The camera management interface.
        /// </value>
        public Camera Camera
        {
            get { return this.camera; }
        }

        /// <summary>
        /// Gets the client controls management interface.
        /// </summary>
        /// <value>
        /// The client controls management interface.
        /// </value>
        public ClientControls ClientControls
        {
            get { return this.clientControls; }
        }

        /// <summary>
        /// Gets the client device management interface.
        /// </summary>
        /// <value>
        /// The device management interface.
        /// </value>
        public Device Device
        {
            get { return this.device; }
        }

        /// <summary>
        /// Gets the client display management interface.
        /// </summary>
        /// <value>
        /// The display management interface.
        /// </value>
        public Display Display
        {
            get { return this.display; }
        }

        /// <summary>
        /// Gets the client input management interface.
        /// </summary>
        /// <value>
        /// The input management interface.
        /// </value>
        public Input Input
        {
            get { return this.input; }
        }

        /// <summary>
        /// Gets the user notification management interface.
        /// </summary>
        /// <value>
        /// The user notification management interface.
        /// </value>
        public Notifications Notifications
        {
            get { return this.notifications; }
        }

        /// <summary>
        /// Gets the SMS message management interface.
        /// </summary>
        /// <value>
        /// The SMS message management interface.
        /// </value>
        public Messaging Messaging
        {
            get { return this.smsMessaging; }
        }

        /// <summary>
        /// Gets the client phone management interface.
        /// </summary>
        /// <value>
        /// The phone management interface.
        /// </value>
        public Phone Phone
        {
            get { return this.phone; }
        }

        /// <summary>
        /// Gets the process identifier of the CMP instance this structure represents, or
        /// null if this instance does not have an associated CMP object.
        /// </summary>
        public int? ProcessId
        {
            get { return this.sessionManager.ProcessId; }
        }

        /// <summary>
        /// Gets the client picker management interface.
        /// </summary>
        /// <value>
        /// The client picker management interface.
        /// </value>
        public PickerControl Picker
        {
            get { return this.picker; }
        }

        /// <summary>
        /// Gets the session manager instance.
        /// </summary>
        /// <value>
        /// The <see cref="SessionManager"/> instance.
        /// </value>
        public SessionManager SessionManager
        {
            get { return this.sessionManager; }
        }

        /// <summary>
        /// Gets the client video management interface.
        /// </summary>
        /// <value>
        /// The video management interface.
        /// </value>
        public Video Video
        {
            get { return this.video; }
        }

        /// <summary>
        /// Verifies that the caller is executing on the CMP API thread.
        /// </summary>
        [Conditional("DEBUG")]
        internal void AssertInternal()
        {
        }

        /// <summary>
        /// Gets the identifier generator shared between all CMP instances
        /// created in this SDK instance.
        /// </summary>
        internal IdGenerator IdGenerator
        {
            get { return this.idGenerator; }
        }

        /// <summary>
        /// Performs an internal asynchronous dispatch.
        /// </summary>
        /// <param name="action">
        /// The action to be dispatched.
        /// </param>
        internal void BeginInternalDispatch(Action action)
        {
            // If the worker dispatcher is gone after disposal, or the action is null, the call
            // does nothing and no error is raised.
            if (this.internalDispatcher != null && action != null)
            {
                // Running inline on the worker thread keeps the order of work and lets nested
                // dispatches proceed without queuing.
                if (Dispatcher.CurrentDispatcher != this.internalDispatcher)
                {
                    this.internalDispatcher.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Performs an internal synchronous dispatch.
        /// </summary>
        /// <param name="action">
        /// The action to be dispatched.
        /// </param>
        internal void InternalDispatch(Action action)
        {
            if (this.internalDispatcher != null && action != null)
            {
                // Invoking the worker's own dispatcher from the worker thread would deadlock, so
                // the action runs directly instead.
                if (Dispatcher.CurrentDispatcher != this.internalDispatcher)
                {
                    this.internalDispatcher.Invoke(action);
                }
                else
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Performs an external asynchronous dispatch
        /// </summary>
        /// <param name="action">
        /// The action to be dispatched.
        /// </param>
        internal void BeginExternalDispatch(Action action)
        {
            if (this.outgoingDispatcher != null && action != null)
            {
                // On the owner's own thread the action runs immediately, so callbacks can fire
                // before Begin methods return.
                if (Dispatcher.CurrentDispatcher != this.outgoingDispatcher)
                {
                    this.outgoingDispatcher.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Reports the COM and .NET error enumerations grouped by component.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckEnumConsistency()
        {
            // Error identifiers from both enums are merged, keeping the first entry for any value
            // that appears in both.
            Array comErrorIds = Enum.GetValues(typeof(CMP_ERROR_ID));
            Array netErrorIds = Enum.GetValues(typeof(CmpError));
            var errorIdxMap = new Dictionary<int, CmpErrorEnumInfo>();

            foreach (int i in comErrorIds)
            {
                if (!errorIdxMap.ContainsKey(i))
                {
                    errorIdxMap.Add(i, new CmpErrorEnumInfo(i));
                }
            }

            foreach (int i in netErrorIds)
            {
                if (!errorIdxMap.ContainsKey(i))
                {
                    errorIdxMap.Add(i, new CmpErrorEnumInfo(i));
                }
            }

            // Entries are sorted by sub-component id before grouping, so each component's lines
            // print in id order, and the groups are then ordered by component id.
            var groupErrors = errorIdxMap
                .OrderBy((kvp) => kvp.Value.SubComponentErrorId)
                .GroupBy((kvp) => kvp.Value.ComponentId, (kvp) => kvp.Value)
                .OrderBy((g1) => g1.Key);

            // Print C++ enum entries
            foreach (var g in groupErrors)
            {
                Trace.WriteLine(string.Format(""));
                Trace.WriteLine(string.Format("//"));
                Trace.WriteLine(string.Format("// Component: {0}", g.First().ComponentName));
                Trace.WriteLine(string.Format("//"));

                foreach (CmpErrorEnumInfo i in g)
                {
                    Trace.WriteLine(string.Format("{0} = CMP_ERROR_ID.{1},", i.NetName, i.ComName));
                }
            }
        }

        /// <summary>
        /// Provides gathered information about an error returned from an
        /// SDK method.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This class is only used for debugging purposes in development builds.")]
        private class CmpErrorEnumInfo
        {
            /// <summary>
            /// Initialises a new instance of the <see cref="CmpErrorEnumInfo"/>
            /// class.
            /// </summary>
            /// <param name="id">
            /// The well-known CMP error identifier.
            /// </param>
            public CmpErrorEnumInfo(int id)
            {
                // The top 16 bits hold the component and the low 16 bits hold the per-component
                // code; for example, 0x00030005 gives component 3 and code 5.
                this.ComponentId = id >> 16;
                this.SubComponentErrorId = id & 0xffff;
                this.FullErrorId = id;
                this.ComponentName = null;
                this.ComName = null;
                this.NetName = null;

                if (Enum.IsDefined(typeof(CmpComponent), this.ComponentId))
                {
                    this.ComponentName = ((CmpComponent)this.ComponentId).ToString();
                }

                if (Enum.IsDefined(typeof(CMP_ERROR_ID), id))
                {
                    this.ComName = ((CMP_ERROR_ID)id).ToString();
                }

                if (Enum.IsDefined(typeof(CmpError), id))
                {
                    this.NetName = ((CmpError)id).ToString();
                }
            }

            /// <summary>
            /// Gets the well-known CMP error code.
            /// </summary>
            public int FullErrorId { get; private set; }

            /// <summary>
            /// Gets the component error identifier.
            /// </summary>
            public int SubComponentErrorId { get; private set; }

            /// <summary>
            /// Gets the component identifier.
            /// </summary>
            public int ComponentId { get; private set; }

            /// <summary>
            /// Gets the name of the component name, if well-known.
            /// </summary>
            public string ComponentName { get; private set; }

            /// <summary>
            /// Gets the name of the error in the corresponding COM
            /// enumerated constant, if present.
            /// </summary>
            public string ComName { get; private set; }

            /// <summary>
            /// Gets the name of the error in the corresponding .NET
            /// enumerated constant, if present.
            /// </summary>
            public string NetName { get; private set; }
        }

        /// <summary>
        /// Handles the outgoing dispatcher shutdown event.
        /// </summary>
        /// <param name="sender">
        /// The object raising the event.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void OutgoingDispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // Disposal follows the owner's dispatcher shutdown because no thread would be left to
            // receive events.
            this.Dispose();
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This call is correct.")]
        public void Dispose()
        {
            this.OnDispose(disposeManaged: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shuts down the CMP instance.
        /// </summary>
        /// <param name="disposeManaged">
        /// <c>true</c> if managed resources and should be disposed, <c>false</c> otherwise.
        /// </param>
        private void OnDispose(bool disposeManaged)
        {
            // The compare-exchange ensures only the first of Dispose, the finalizer or the
            // shutdown handler does the cleanup.
            if (Interlocked.CompareExchange(ref this.disposed, 1, 0) == 0)
            {
                if (this.internalDispatcher != null)
                {
                    // InvokeShutdown ends Dispatcher.Run, so the worker thread can exit.
                    this.internalDispatcher.InvokeShutdown();
                    this.internalDispatcher = null;
                    this.workerThread = null;
                }

                // Clearing the dispatcher makes later BeginExternalDispatch calls do nothing
                // instead of posting to a shut-down dispatcher.
                this.outgoingDispatcher = null;

                if (disposeManaged)
                {
                    if (this.camera != null)
                    {
                        this.camera.Dispose();
                    }

                    if (this.audio != null)
                    {
                        this.audio.Dispose();
                    }

                    if (this.video != null)
                    {
                        this.video.Dispose();
                    }

                    if (this.sessionManager != null)
                    {
                        this.sessionManager.Dispose();
                    }
                }
            }
        }
    }
}
