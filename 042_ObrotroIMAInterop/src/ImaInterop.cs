/*
 * Gives the program one static access point per IMA service, each backed by a TypeSeam that builds
 * its service on first read and then caches it. Some seams build a fixed local class through
 * Activator. The rest use ImaFactory to ask the shared client in _ImaClient for a SAL object, so
 * they depend on whichever client that seam holds when they are first read. Loading the class only
 * stores factory delegates; no service is created then.
 */
using Obrotro.IMA.SubSystems;
using Obrotro.IMA.RemoteAccessClient;
using System.Diagnostics;

namespace Obrotro.IMA.Interop
{
    public static class ImaInterop
    {
        #region Seams
        /// <summary>
        /// Static initializers run top to bottom, so _ImaClient is still null when this line runs.
        /// That is harmless only because the lambda reads _ImaClient when the seam first builds its
        /// instance. Reading the client outside the lambda would fail during static initialization.
        /// </summary>
        internal static readonly TypeSeam<IImaSystem> _ImaSystem
            = new TypeSeam<IImaSystem>(new TypeFactory<IImaSystem>(() =>
            {
                // The proxy gets the client that is current at this moment, so a later change to
                // _ImaClient's factory does not reach a proxy that is already cached.
                return new ImaSystemProxy(_ImaClient.Instance);
            }));
        /// <summary>
        /// Every ImaFactory seam and _ImaSystem share this client, which is created through
        /// IMARemoteAccessClient's parameterless constructor.
        /// </summary>
        internal static readonly TypeSeam<IMAClient> _ImaClient = new TypeSeam<IMAClient>(typeof(IMARemoteAccessClient));
        /// <summary>
        /// The TypeSeam constructor checks each seam built from a Type; a type that does not
        /// implement the interface throws during static initialization, and then no ImaInterop
        /// member can be used.
        /// </summary>
        internal static readonly TypeSeam<IIconConverter> _IconConverter = new TypeSeam<IIconConverter>(typeof(IconConverter));
        internal static readonly TypeSeam<IRadeProfileServices> _RadeProfileServices = new TypeSeam<IRadeProfileServices>(typeof(RadeProfileServices));
        /// <summary>
        /// ImaFactory only wraps a delegate here, so the client is not contacted until AdminTool is
        /// first read; the same holds for each ImaFactory seam below.
        /// </summary>
        internal static readonly TypeSeam<IAdminTool> _AdminTool = new TypeSeam<IAdminTool>(ImaFactory<IAdminTool>());
        internal static readonly TypeSeam<IComApp> _ComApp = new TypeSeam<IComApp>(ImaFactory<IComApp>());
        internal static readonly TypeSeam<IComSrv> _ComSrv = new TypeSeam<IComSrv>(ImaFactory<IComSrv>());
        internal static readonly TypeSeam<IContent> _Content = new TypeSeam<IContent>(ImaFactory<IContent>());
        internal static readonly TypeSeam<ILms> _Lms = new TypeSeam<ILms>(ImaFactory<ILms>());
        internal static readonly TypeSeam<IMFApp> _MfApp = new TypeSeam<IMFApp>(ImaFactory<IMFApp>());
        internal static readonly TypeSeam<IMFSrv> _MfSrv = new TypeSeam<IMFSrv>(ImaFactory<IMFSrv>());
        internal static readonly TypeSeam<IPrinter> _Printer = new TypeSeam<IPrinter>(ImaFactory<IPrinter>());
        internal static readonly TypeSeam<IRadeApp> _RadeApp = new TypeSeam<IRadeApp>(ImaFactory<IRadeApp>());
        internal static readonly TypeSeam<IRadeSession> _RadeSession = new TypeSeam<IRadeSession>(ImaFactory<IRadeSession>());
        internal static readonly TypeSeam<IRuntime> _Runtime = new TypeSeam<IRuntime>(ImaFactory<IRuntime>());
        internal static readonly TypeSeam<IUser> _User = new TypeSeam<IUser>(ImaFactory<IUser>());
        internal static readonly TypeSeam<IGroup> _Group = new TypeSeam<IGroup>(ImaFactory<IGroup>());
        internal static readonly TypeSeam<IPolicy> _Policy = new TypeSeam<IPolicy>(ImaFactory<IPolicy>());
        internal static readonly TypeSeam<IWorkerGroup> _WorkerGroup = new TypeSeam<IWorkerGroup>(ImaFactory<IWorkerGroup>());
        internal static readonly TypeSeam<ISessions> _Sessions = new TypeSeam<ISessions>(ImaFactory<ISessions>());
        internal static readonly TypeSeam<IDirectoryServices> _DirectoryServices = new TypeSeam<IDirectoryServices>(typeof(DirectoryServices));
        internal static readonly TypeSeam<IBrowser> _Browser = new TypeSeam<IBrowser>(ImaFactory<IBrowser>());
        internal static readonly TypeSeam<IConfigLogReport> _ConfigLogReport = new TypeSeam<IConfigLogReport>(typeof(ConfigLogReport));

        #endregion

        #region Service Wrappers
        /// <summary>
        /// Each wrapper returns the cached instance, so repeated reads give back the same object
        /// until that seam's Factory is reassigned.
        /// </summary>
        public static IAdminTool AdminTool
        {
            // The debugger steps over these getters instead of into them.
            [DebuggerStepThrough]
            get { return _AdminTool.Instance; }
        }

        public static IComApp ComApp
        {
            [DebuggerStepThrough]
            get { return _ComApp.Instance; }
        }

        public static IComSrv ComSrv
        {
            [DebuggerStepThrough]
            get { return _ComSrv.Instance; }
        }

        public static IContent Content
        {
            [DebuggerStepThrough]
            get { return _Content.Instance; }
        }

        public static IIconConverter IconConverter
        {
            [DebuggerStepThrough]
            get { return _IconConverter.Instance; }
        }

        /// <summary>
        /// Reading this can build the client, if it is not cached yet, and then the proxy around
        /// it.
        /// </summary>
        public static IImaSystem ImaSystem
        {
            [DebuggerStepThrough]
            get
            {
				return _ImaSystem.Instance;
            }
        }

        public static ILms Lms
        {
            [DebuggerStepThrough]
            get { return _Lms.Instance; }
        }

        public static IMFApp MFApp
        {
            [DebuggerStepThrough]
            get { return _MfApp.Instance; }
        }

        public static IMFSrv MFSrv
        {
            [DebuggerStepThrough]
            get { return _MfSrv.Instance; }
        }

        public static IPrinter Printer
        {
            [DebuggerStepThrough]
            get { return _Printer.Instance; }
        }

        public static IRadeApp RadeApp
        {
            [DebuggerStepThrough]
            get { return _RadeApp.Instance; }
        }

        public static IRadeProfileServices RadeProfileServices
        {
            [DebuggerStepThrough]
            get { return _RadeProfileServices.Instance; }
        }

        public static IRadeSession RadeSession
        {
            [DebuggerStepThrough]
            get { return _RadeSession.Instance; }
        }

        public static IRuntime Runtime
        {
            [DebuggerStepThrough]
            get { return _Runtime.Instance; }
        }

        public static IUser User
        {
            [DebuggerStepThrough]
            get { return _User.Instance; }
        }

        public static IGroup Group
        {
            [DebuggerStepThrough]
            get { return _Group.Instance; }
        }

        public static IPolicy Policy
        {
            [DebuggerStepThrough]
            get { return _Policy.Instance; }
        }

        public static IWorkerGroup WorkerGroup
        {
            [DebuggerStepThrough]
            get { return _WorkerGroup.Instance; }
        }

        public static ISessions Sessions
        {
            [DebuggerStepThrough]
            get { return _Sessions.Instance; }
        }

        /// <summary>
        /// This service is created from DirectoryServices through Activator, and creating it does
        /// not touch _ImaClient.
        /// </summary>
        public static IDirectoryServices DirectoryServices
        {
            [DebuggerStepThrough]
            get { return _DirectoryServices.Instance; }
        }

        public static IBrowser Browser
        {
            [DebuggerStepThrough]
            get { return _Browser.Instance; }
        }

        public static IConfigLogReport ConfigLogReport
        {
            [DebuggerStepThrough]
            get { return _ConfigLogReport.Instance; }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Returns a deferred factory: each call asks the current client for a new SAL object of
        /// type T, but the owning seam calls it only when its cache is empty.
        /// </summary>
        private static TypeFactory<T> ImaFactory<T>()
        {
            return new TypeFactory<T>(() =>
            {
                // This may create the client first, so the client seam's lock is taken while the
                // calling seam's lock is still held.
                return _ImaClient.Instance.GetSAL<T>();
            });
        }
        #endregion
    }
}
