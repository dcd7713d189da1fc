using System;
using System.IO;
using System.Net.Sockets;
using Obrotro.IMA.Framework;
using System.Net;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Xml.Serialization;
using System.Reflection;

namespace Obrotro.IMA
{
	/******************************************************************************************
	 *                                                                                        *
	 *    T H I S   F I L E   I S   G E N E R A T E D   B Y   C O D E   P R E P R O C E S S    *
	 *        Do not edit by hand, your work will be lost on the next rebuild!                *
	 *  ->    To change the content:  Edit the ImaToCs files in the IMA_Library project    <- *
	 *  -> To change the header/trailer:  Edit ImaCs.Head and ImaCs.Tail in IMA_Library    <- *
	 *                                                                                        *
	 ******************************************************************************************/
	
    #region SubSystemId enum

    public enum SubSystemId : short
    {
        ReservedLow = 0,
        ReservedHigh = -1,
        DynamicStoreAlias = SubSystemId.Runtime, // IMAHostResolverAlias
        HostResolverAlias = SubSystemId.Runtime, // IMAHostResolverAlias
        ZoneManagerAlias = SubSystemId.Runtime, // IMAHostResolverAlias
        Subscribers = 0x0001,                        // IMASUBSCRIBERS
        Everyone = 0x0002,                        // IMAEVERYONE
        EventChannel = 0x0003,                        // IMAEVENTCHANNEL
        Distribution = 0x0004,                        // IMADISTRIBUTION
        Transport = 0x0005,                        // IMATRANSPORT
        Directory = 0x0006,                        // IMADIRECTORY
        IMAServer = 0x0007,                        // IMASERVER
        MFServer = 0x0008,                        // IMAMFSERVER
        RegDir = 0x0009,                        // IMAREGDIR
        License = 0x000a,                        // IMALICENSE
        ProgramNeighorhood = 0x000b,                        // IMAPROGAMNEIGHORHOOD
        Balance = 0x000c,                        // IMABALANCE
        Application = 0x000d,                        // IMAAPPLICATION
        CAPtoIMA = 0x000e,                        // IMACAPTOIMA
        Video = 0x000f,                        // IMAVIDEO
        Browser = 0x0010,                        // IMABROWSER
        LMS = 0x0011,                        // IMALOADMGMNT
        Relationship = 0x0012,                        // IMARELATIONSHIP
        User = 0x0013,                        // IMAUSER
        Group = 0x0014,                        // IMAGROUP
        UnixServer = 0x0015,                        // IMAUNIXSERVER
        AdminTool = 0x0016,                        // IMAADMINTOOL
        CRMSMonitor = 0x0017,                        // IMACRMSMONITOR
        TransportInternal = 0x0018,                        // IMATRANSPORT_INTERNAL
        Gemini = 0x0019,                        // IMA_GEMINI
        Sample = 0x001A,                        // IMA_SAMPLE
        IMAServerTest = 0x001B,                        // IMA_SERVICETEST
        COMSrv = 0x001C,                        // IMA_COMSRV
        MFApp = 0x001D,                        // IMA_MFAPP
        DBAPI = 0x001E,                        // IMA_DBAPI
        IMATS = 0X001F,                                        // IMA Terminal Services
        AAMS = 0x0020,                        // IMA AAMS - Anonymous Account Management Service
        WinDrv = 0x0021,                        // IMA Windows Driver , process based on IMA exe code
        TAPI = 0x0022,                        // IMA Third party app solution
        MAPI = 0x0023,                        // IMA Mail API with IMA core
        IMSServer = 0x0024,                        // Sysmanagement service side
        DynamicData = 0x0025,                        // Dynamic data unit for IMA Application, session, server object
        Printer = 0x0026,                        // IMA Printer management
        File = 0x0027,                        // IMA File management
        ServiceLocator = 0x0028,                        // Service Locator
        SubscriptionMgr = 0x0029,                        // Subscriptions Manager
        Shadow = 0x002A,                        // IMA Shadow Service
        LogFile = 0x002B,                        // IMA Log File Service
        VF = 0x002C,                        // Video Frame
        Runtime = 0x002D,                        // Runtime Subsystem
        Test = 0x002F,                        // IMA Test SubSystem
        RemoteAccess = 0x0030,                        // Remote Access (via NetScaler VPN)
        AuthCtx = 0x0031,                        // Authentication context attributes of the dynamic store
        System = 0x0032,                        // IMA System Subsystem
        AlertsHandler = 0x0034,                        // IMA Alerts Handler
        ExternApp = 0x0035,                        // Process Management - External Applications
        MsgTest = 0x0036,                        // Test Messaging Service
        IMARPC = 0x0037,                        // IMA RPC Service (based on .NET Framework Remoting) (used only in unmanaged)
        IMALicRPC = 0x0038,                        // IMA Licensing RPC Service
        IMAMFRPC = 0x0039,                        // IMA Metaframe RPC Service
        RMBilling = 0x003A,                        // Report Manager IMA Billing subsystem
        RMApplication = 0x003B,                        // Report Manager IMA Application subsystem
        RMServer = 0x003C,                        // Report Manager IMA Server subsystem
        RMAnalyze = 0x003D,                        // Report Manager IMA Analyze SubSystem
        RMLogging = 0x003E,                        // Report Manager IMA Logging SubSystem
        RMReports = 0x003F,                        // Report Manager IMA Reports SubSystem
        Content = 0x0040,                        // IMA Content Redirection SubSystem.
        NDSDrv = 0x0041,                        // IMA NDS Driver Subsystem
        RMSummaryDB = 0x0042,                        // IMA Summary Database Subsystem
        Policy = 0x0043,                        // IMA System Policy Service.
        AIE = 0x0044,                        // Application Isolation Environment.
        ExternStorage = 0x0045,                        // IMA External Storage SubSystem (this supports serialized-object based API calls)
        SMA = 0x0046,                        // Session Monitoring and Alerting
        Profile = 0x0047,                        // Profile (Virtual Roaming Folder) support
        RADESession = 0x0048,
        RADEApp = 0x0049,
        RADEServer = 0x004A,
        VoyagerAgent = 0x004B,                        // Voyager Agent SubSystem
        CAEServer = 0x004C,                        // IMA Core Application Enumeration SubSystem.
        Reboot = 0x004D,                        // IMA Restart SubSystem
        WorkerGroup = 0x004D,                        // Worker Group subsystem.
        ADManagement = 0x004E,                        // Active Directory Management
        DotNetShim = 0xFE,                        // .NET Reserved Subsystem ID "shim" for RPC calls
        DotNetManager = 0xFF,                        // .NET Reserved Subsystem ID "manager" for (primarily) management communication
        CDS = 0x0100,                        // Content Distribution System
        CDSController = 0x0101,                        // Content Distribution System Controller
        CDSPoolManager = 0x0102,                        // Content Distribution System Pool Manager
        CDSPoolManagerAdmin = 0x0103,                        // Content Distribution System Pool Manager Admin
        Sample1 = 0x88,                                // Just another samle subsystem 
        CMCBase = 0x4000,                        // CMC Plugin Base
        CMCAdminMgr = 0x4001,                        // CMC Admin Manager
        CMCPluginMgr = 0x4002,                        // CMC Plugin Manager
        CMCTraceMgr = 0x4003,                        // CMC Trace Manager
        CMCViewMgr = 0x4004,                        // CMC View Manager
        CMCFolderMgr = 0x4005,                        // CMC Folder Manager
        CMCSample = 0x4FFF,                        // CMC Sample
        Sessions = 0x0707,                    // Sessions (formerly CMAP)
        ActiveDirectoryMgmt = SubSystemId.ADManagement // Active Directory Management
    }

    #endregion


    #region SubSystemAttribute

    /// <summary>
    /// This attribute is used to declare the SubSystem ID for a class that implements one or more
    /// service interfaces.   This allows the service to be registered with the IMA dispatcher.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = false )]
    public sealed class SubSystemAttribute : Attribute
    {
        SubSystemId id;
        Boolean autoRegisterServices = true;

        public SubSystemAttribute( SubSystemId id )
        {
            this.id = id;
        }

        public SubSystemAttribute( UInt16 id )
        {
            this.id = (SubSystemId) id;
        }

        /// <summary>
        /// Get the declared subsystem ID for this attribute
        /// </summary>
        public SubSystemId Id
        {
            get { return id; }
        }

        public Boolean AutoRegisterServices
        {
            get { return autoRegisterServices; }
            set { autoRegisterServices = value; }
        }

        public static SubSystemAttribute GetCustomAttribute( Type type )
        {
            if (type == null)
            {
                throw new ArgumentNullException( "type" );
            }
            Object[] attrs = type.GetCustomAttributes( typeof( SubSystemAttribute ), false );
            if (attrs.Length == 0)
            {
                return null;
            }
            if (attrs.Length > 1)
            {
                throw new InvalidOperationException( type.Name + " has too many SubSystemAttribute attributes" );
            }
            return (SubSystemAttribute) attrs[ 0 ];
        }
    }


    #endregion


    #region SubSystemInterfaceAttribute

    /// <summary>
    /// This attribute declares the subsystem and revision served by a message interface.   A custom
    /// service access layer type may be given to be used instead of the generated proxy.
    /// </summary>
    [AttributeUsage( AttributeTargets.Interface, AllowMultiple = false, Inherited = false )]
    public sealed class SubSystemInterfaceAttribute : Attribute
    {
        ServiceId serviceId;
        Type customSAL;

        public SubSystemInterfaceAttribute( SubSystemId subSystemId, UInt16 revision )
        {
            serviceId = new ServiceId( subSystemId, revision );
        }

        public SubSystemInterfaceAttribute( SubSystemId subSystemId )
        {
            serviceId = new ServiceId( subSystemId, (UInt16) 0 );
        }

        public SubSystemInterfaceAttribute( ServiceId serviceId )
        {
            this.serviceId = serviceId;
        }

        public ServiceId ServiceId
        {
            get { return serviceId; }
        }

        public SubSystemId SubSystemId
        {
            get { return serviceId.SubSystem; }
        }

        public UInt16 Revision
        {
            get { return serviceId.Revision; }
        }

        /// <summary>
        /// Service access layer type created instead of the generated proxy (constructed with the message factory)
        /// </summary>
        public Type CustomSAL
        {
            get { return customSAL; }
            set { customSAL = value; }
        }

        public static Object GetSAL( Type interfaceType, IMessageFactory messageFactory )
        {
            return GetSAL( interfaceType, messageFactory, HostId.Unknown );
        }

        public static Object GetSAL( Type interfaceType, IMessageFactory messageFactory, HostId destHost )
        {
            SubSystemInterfaceAttribute attr = GetCustomAttribute( interfaceType );
            if (attr == null)
            {
                throw new ArgumentException( "Type does not have SubSystemInterfaceAttribute attribute", "interfaceType" );
            }
            if (attr.CustomSAL != null)
            {
                return Activator.CreateInstance( attr.CustomSAL, new Object[] { messageFactory } );
            }
            return ProxySAL.Create( interfaceType, messageFactory, destHost );
        }

        public static T GetSAL<T>( IMessageFactory messageFactory )
        {
            return GetSAL<T>( messageFactory, HostId.Unknown );
        }

        public static T GetSAL<T>( IMessageFactory messageFactory, HostId destHost )
        {
            SubSystemInterfaceAttribute attr = GetCustomAttribute( typeof( T ) );
            if (attr == null)
            {
                throw new ArgumentException( "Type does not have SubSystemInterfaceAttribute attribute", "interfaceType" );
            }
            if (attr.CustomSAL != null)
            {
                return (T) Activator.CreateInstance( attr.CustomSAL, new Object[] { messageFactory } );
            }
            return ProxySAL.Create<T>( messageFactory, destHost );
        }

        public static SubSystemInterfaceAttribute GetCustomAttribute( Type type )
        {
            if (type == null)
            {
                throw new ArgumentNullException( "type" );
            }
            Object[] attrs = type.GetCustomAttributes( typeof( SubSystemInterfaceAttribute ), false );
            if (attrs.Length == 0)
            {
                return null;
            }
            if (attrs.Length > 1)
            {
                throw new InvalidOperationException( type.Name + " has too many SubSystemInterfaceAttribute attributes" );
            }
            return (SubSystemInterfaceAttribute) attrs[ 0 ];
        }
    }

    #endregion


    #region UID

    /// <summary>
    /// Identity key for an object in the Obrotro distributed directory server.
    /// <p>
    /// All objects have UIDs.  They look like this: 00300000FC7195FD
    /// <p>
    /// Bits:
    /// 63-48:  HostID that originally created object
    /// 47-32:  TypeID
    /// 31-0:   Uniquifier (sequence)
    /// <p>
    /// It is never necessary for client code to manipulate HostID, TypeID or ID directly.
    /// <p>
    /// The String method on UID returns a string of the form:  FFFF-TTTT-NNNNNNNN, eg:  0300-0001-1234FFAA
    /// </summary>
    public struct UID : IEquatable<UID>
    {
        public static readonly UID Null = new UID( 0UL );

        const ulong HOSTID_MASK = 0x00000000FFFFUL << 48;
        const ulong TYPEID_MASK	= 0x00000000FFFFUL << 32;
        const ulong ID_MASK		= 0x0000FFFFFFFFUL << 0;

        ulong value;

        public UID( ulong value )
        {
            this.value = value;
        }

        public UID( UInt16 hostId, UInt16 typeId, UInt32 id )
        {
            this.value  = ( (ulong) hostId << 48 ) & HOSTID_MASK;
            this.value |= ( (ulong) typeId << 32 ) & TYPEID_MASK;
            this.value |= ( (ulong) id           ) & ID_MASK;
        }


        /// <summary>
        /// Value stored in the UID
        /// </summary>
        public UInt64 Value
        {
            get { return this.value; }
        }

        public UInt16 HostId
        {
            get { return (UInt16) ( ( this.value & HOSTID_MASK ) >> 48 ); }
        }

        public UInt16 TypeId
        {
            get { return (UInt16) ( ( this.value & TYPEID_MASK ) >> 32 ); }
        }

        public UInt32 Id
        {
            get { return (UInt32) ( this.value & ID_MASK ); }
        }


        public override string ToString()
        {
            return string.Format( CultureInfo.InvariantCulture, "{0:x4}-{1:x4}-{2:x8}", HostId, TypeId, Id );
        }

        public override bool Equals( object obj )
        {
            return (obj is UID) && value.Equals( ((UID)obj).value );
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==( UID a, UID b )
        {
            return a.value == b.value;
        }

        public static bool operator !=( UID a, UID b )
        {
            return !(a.value == b.value);
        }

        public bool Equals( UID other )
        {
            return this.value == other.value;
        }

        public static explicit operator UInt64( UID uid )
        {
            return uid.value;
        }
    }


    #endregion


    #region MasterRanking enum

    /// <summary>
    /// Master rankings used in election protocol
    /// </summary>
    public enum MasterRanking : byte
    {
        /// <summary>
        /// Server is the master
        /// </summary>
        Master = 1,
        /// <summary>
        /// Server is a backup for the farm, master role will transition here if master ever goes down
        /// </summary>
        Backup = 2,
        /// <summary>
        /// Server is a regular member of the farm
        /// </summary>
        Member = 3,
        /// <summary>
        /// Server is not allowed to become the master
        /// </summary>
        DoNotBecomeMaster = 4,
        Worker = 100
    }

    #endregion


	#region Public Constants

	public interface ICustomMarshalledType
	{
		void Marshal( MessageWriter writer );
		
		void UnMarshal( MessageReader reader );
	}


	/// <summary>
	/// This constant represent the scope of NFuse application enumeration.
	/// </summary>
	public enum NFuseScopeType : ushort
	{
		None		= 0,
		PNFolder	= 1,
		ImaDName	= 2,
	}


	/// <summary>
	/// This constant represent the traversal of NFuse application enumeration.
	/// </summary>
	public enum NFuseScopeTraverse : ushort
	{
		None	= 0,
		OneLevel	= 1,
		SubTree		= 2,
	}

	/// <summary>
	/// Name Type.
	/// </summary>
	public enum NFuseNameType : byte
	{
		Unspecified		= 0,
		Server			= 1,
		ServerFarm		= 2,
		Application		= 3,
		Master			= 4,
		Session			= 5,
	}

	/// <summary>
	/// Application connection type.  (Bitmap)
	/// </summary>
	[Flags]
	public enum NFuseConnectionType : ushort
	{
		None		= 0,
		Tcp			= 1,
		Ssl			= 2,
		Socks		= 4,
		HttpTunnel	= 8,
		Multicast	= 0x10,
	}

	/// <summary>
	/// Server type.  (Bitmap)
	/// </summary>
	[Flags]
	public enum NFuseServerType : uint
	{
		None		= 0,
		Win32		= 1,
		Video		= 2,
		X			= 4,
		Java		= 8,
		ViewSoft	= 0x10,
		All			= 0xFFFFFFFF,
	}


	/// <summary>
	/// Client type.  (Bitmap)
	/// </summary>
	[Flags]
	public enum NFuseClientType : uint
	{
		None		= 0,
		Ica30		= 1,
		ViewSoft	= 2,
		ClientExecute = 4,
		Rdp			= 8,
		Rade		= 0x10,
		All			= 0xFFFFFFFF,
	}


	/// <summary>
	/// Data type.
	/// </summary>
	public enum NFuseDataType : uint
	{
		None		= 0,
		DiscApplication	= 1,
		DiscServer		= 2,
	}


    /// <summary>
    /// This constant is used to specify the address type of the IMA server entry.
    /// </summary>
    /// <remarks>
    /// <p class="changed_v10">
    /// Deprecated in IMA v1.0.   Only supports IMA address list or DNS address.   
    /// There is no need to add new address types to this enumeration or for the
    /// client side to compare the address type.
    /// The ClientCSL supports DNS address by default.
    /// </p>
    /// </remarks>
    public enum ImaAddressType : ushort
    {
        None = 0,
        /// <summary>
        /// This address type is used for IMA usage. Currently we do not use this address type. 
        /// </summary>
        AFInet = 1,
        /// <summary>
        /// This address type is used for IMA usage. Currently we do not use this address type.
        /// </summary>
        AFIpx = 2,
        AFNetBios = 3,
        /// <summary>
        /// This address type can take IP-in-dot  format "203.0.113.30"
        /// </summary>
        IPv4Dot = 4,
        /// <summary>
        /// This address type can take DNS name (for example: server.example). Because IMA 
        /// mainly uses TCP/IP based Winsock interface, user should specify this type of
        /// address.
        /// </summary>
        Dns = 5,
        /// <summary>
        /// This value can take IP-in-dot format "127.12.0.6:80"
        /// </summary>
        IPv4DotPort = 6,
        /// <summary>
        /// This value can take DNS name (for example: server.example:80) 
        /// </summary>
        DnsPort = 7,
        /// <summary>
        /// This value can take web site address
        /// </summary>
        Uri = 8,
        /// <summary>
        /// This value can take the UNC-Path
        /// </summary>
        Unc = 9,
        /// <summary>
        /// This value can take any protocol type
        /// </summary>
        AllIPTypes = 10,
        /// <summary>
        /// This value can take IPv6 argument
        /// </summary>
        IPv6 = 11
    }
	
	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
	public struct PNApp
	{
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 39 )]
		public string  BrowserName;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 + 1 )]
		public string FriendlyName;
		public uint              SequenceNumber;
		public NFuseServerType ServerType;
		public NFuseClientType ClientType;
	}
	

	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
	public struct AccessSessionContext
	{
		public uint DataSize;
		public byte DataVersion;
		public SessionProductType SessionProductType;
		public SessionProductVersion SessionProductVersion;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 48 )]
		public string SessionGuid;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 48 )]
		public string FarmGuid;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 255  + 1 )] // 1 stands for ending zero
		public string FarmName;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 * 16 )]
		public string Conditions;
	}


	
	public enum SessionProductType : byte
	{
		Msam = 1,
		WI = 2,
		Pna = 3,
	}


	public enum SessionProductVersion : byte
	{
		Malibu = 1,
	}


	public struct PNAddressV1
	{
		public ImaAddressType AddressType;
		public NFuseConnectionType ConnectionType;
		public NFuseServerType ServerType;
		public NFuseClientType ClientType;
		public ushort AddressSize;  // The size of the address structure (excluding this size field).
		public UInt32 HostId;
	}
	
	
	
	
	/// <summary>
	/// This constant is used for IMAAddress::NFuseDomainType.   This is applicable
	/// only if NFuseAddressType enum is IPv4DotPort or DnsPort.
	/// </summary>
	public enum NFuseDomainType : ushort
	{
		None		= 0,
		NT			= 1,
		Unix		= 2,
		Nds         = 3,
	}
	
	
	public enum RadeLicenseType : byte
	{
		Unknown			= 0,
		Online			= 1,
		Offline			= 2,
		OnlineStreaming	= 3,
		OfflineStreaming= 4,
	}
	

	
	[Flags]
	public enum NameResolutionFlags : uint
	{
		AlternateAddress	= 1,
		NoLoadBias			= 2,
	}
	
	public enum PNDataEncryptionLevel : byte
	{
		Basic		= 1,
		RC5_Login	= 2,
		RC5_40		= 3,
		RC5_56		= 4,
		RC5_128		= 5,
	}
	
	
	/// <summary>
	/// Protocol types, bit map.
	/// </summary>
	[Flags]
	public enum ProtocolTypes
	{
		None							 = 0,
		AppTypeContent					 = 0x0001,
		AppTypeDesktopIca				 = 0x0002,
		AppTypeInstalledIca				 = 0x0004,
		AppTypeIMIca					 = 0x0008,
		AppTypeStreamedIca				 = 0x0010,
		AppTypeStreamedToDesktop		 = 0x0020,
		AppTypeRM						 = 0x0040,
	}
		
	#endregion
	
	/// <summary>
    /// Type of IMA event.  Specifies whether to send to local service, or to route using UID.
	/// </summary>
	public enum EventRouting
	{
		/// <summary>
		/// The event handler declares that this event should be routed to the service
		/// instance that created the UID in the first parameter.   
		/// </summary>
        Best,
		/// <summary>
		/// The event handler declares that this event should always be sent to the local
		/// service instance
		/// </summary>
        Local,
		/// <summary>
		/// The event handler should always send its response explicitly to a specific,
		/// non-local host node, which is used as the destination.
		/// </summary>
        Explicit,
		/// <summary>
		/// The event handler should route to the destination host based on the 
		/// destination host id parameter as specified in message body 
		/// </summary>
        ByHostIdParam
	}

	/// <summary>
    /// This constant is used to block the delivery of any message.
	/// </summary>
	public enum MessageFlags
	{
        ISOLATE_MESSAGE = 0x0002
	}
	
	/// <summary>
	/// Callback provided by plugins to convert a WTS icon to a custom format
	/// </summary>
	/// <param name="icon">The WTS icon bytes</param>
	/// <returns>The converted icon bytes</returns>
	public delegate byte[] IconConverterCallback(byte[] icon);

    /// <summary>
    /// The thread pool types available in IMA
    /// </summary>
    public enum ThreadPoolType : uint
    {
        IMAThreadPool = 0,
        ResolutionThreadPool = 1,
        RT_Latency = 2
    }


    #region SystemServiceId enum

    /// <summary>
    /// All requested system services.  If adding a new service, please make sure that 
    /// the service id does not overlap with existing numbers
    /// </summary>
    public enum SystemServiceId : uint
    {
        None = 0,
        ServiceLocator1 = 100, // IMA_ServiceLocator_IntfID1
        ServiceLocator2 = 101, // IMAILocator_2_IntfID1
        ServiceLocator3 = 102, // IMAILocator_3_IntfID1
        ServiceLocator = ServiceLocator3, // IMAILocator_3_IntfID1
        HostResolver1 = 200, // IMA_HostResolver_Service_Interface_ID_1
        HostResolver2 = 201, // IMA_HostResolver_Service_Interface_IID_2
        HostResolver3 = 202, // IMA_HostResolver_Service_Interface_IID_3
        HostResolver4 = 203, // IMA_HostResolver_Service_Interface_IID_4
        HostResolver5 = 204, // IMA_HostResolver_Service_Interface_IID_5
        HostResolver = HostResolver1,
        SubscriptionManager1 = 300, // IMA_SubscriptionManager_Service_Interface_ID_1
        SubscriptionManager = SubscriptionManager1, // IMA_SubscriptionManager_Service_Interface_ID_1
        DynamicStore1 = 400, // IMA_DynamicStore_Service_Interface_ID_1
        DynamicStore2 = 401, // IMA_DynamicStore_Service_Interface_ID_2
        DynamicStoreMonitor1 = 402, // IMA_DynamicStoreMonitor_Service_Interface_ID_1
        DynamicStore3 = 403, // IMA_DynamicStore_Service_Interface_ID_3
        DynamicStore4 = 404, // IMA_DynamicStore_Service_Interface_ID_4
        DynamicStore = 400,
        ZoneManager1 = 600, // IMA_ZoneManager_Service_Interface_ID_1
        ZoneManagerPrivate = 601, // IMA_ZoneManager_PRIVATE_Interface_ID_1
        ZoneManager2 = 602, // IMA_ZoneManager_Service_Interface_ID_2
        ZoneManager = 600, // IMA_ZoneManager_Service_Interface_ID_1
        PersistentStoreInfo1 = 700, // IMA_PersistentStoreInfo_Interface_ID_1
        PersistentStoreInfo = PersistentStoreInfo1, // IMA_PersistentStoreInfo_Interface_ID_1
        PersistentStore1 = 800, // IMA_PersistentStore_Service_Interface_ID_1
        PersistentStoreSS1 = 801, // IMA_PersistentStore_SS_Interface_ID_1
        PersistentStoreSS2 = 802, // IMA_PersistentStore_SS_Interface_ID_2 (New NDA Support)
        PersistentStore = 800 // (was PersistentStore2 for a brief while)
    }

    #endregion


    #region SystemServiceAttribute

    /// <summary>
    /// An attempt at making SystemServices more pleasant and easier to work with.   Eventually,
    /// I'd like them to all be C# classes and not just wrappers around the native ones.  Some
    /// of them hide unmanaged objects in the implementation, though.   
    /// </summary>
    /// <remarks>
    /// I'm trying to make this mimic the ISubscriptionManager, which is implemented not as a
    /// class but an interface with a static utility method.   Each class represents another 
    /// way of looking at the already-existing service.
    /// System service implementations are created in the native core and shared *by reference*,
    /// so if we wanted to maintain any transient state we'd actually have to register our own
    /// implementation of the service.  Dynamic store does that, via their swap methods, but the
    /// others don't.
    /// <p/>
    /// Important Note:  The constructor must be public so that the Activator will work for 
    /// the purposes of re-wrapping existing system service instances
    /// </remarks>
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = false )]
    public sealed class SystemServiceAttribute : Attribute
    {
        SystemServiceId id;

        public SystemServiceAttribute( UInt32 id )
        {
            this.id = (SystemServiceId) id;
        }

        public SystemServiceAttribute( SystemServiceId id )
        {
            this.id = id;
        }

        public SystemServiceId Id
        {
            get { return id; }
        }

        public static SystemServiceAttribute GetCustomAttribute( Type type )
        {
            if (type == null)
            {
                throw new ArgumentNullException( "type" );
            }
            Object[] attrs = type.GetCustomAttributes( typeof( SystemServiceAttribute ), false );
            if (attrs.Length == 0)
            {
                return null;
            }
            if (attrs.Length > 1)
            {
                throw new InvalidOperationException( type.Name + " has too many SystemServiceAttribute attributes" );
            }
            return (SystemServiceAttribute) attrs[ 0 ];
        }
    }

    #endregion


    #region SystemServiceRegistrar class

    /// <summary>
    /// A registrar for system services that contains all of the class definitions
    /// that may be loaded in the currently-executing Obrotro.IMA.[RAS]SystemService namespaces.
    /// Include a method here for every class marked with the SystemService attribute
    /// </summary>
    /// <remarks>
    /// This class is generally unnecessary for ASP.NET and MPS code that is running in .NET framework v1.1,
    /// which directly loads the SystemService instances in-process.   For .NET framework v2.0, there is no
    /// IMA module load order constraint and it is possible to load IMA/RAS System Services on an out-of-process
    /// basis.  
    /// </remarks>
    public sealed class SystemServiceRegistrar
    {
        TransportFactory _factory;
        static WrappingDelegate _wrapper;

        delegate object WrappingDelegate( UInt32 id, IntPtr ptr );

        internal SystemServiceRegistrar( TransportFactory factory )
        {
            _factory = factory;
        }


        /// <summary>
        /// Dynamic Store Service is available for all IMA versions
        /// </summary>       
        public DynamicStore.DynamicStoreService DynamicStore
        {
            get
            {
                return new DynamicStore.DynamicStoreService( LookupSystemService<SystemServices.DynamicStore2>() );
            }
        }

        public SubscriptionManager.SubscriptionManagerService SubscriptionManager
        {
            get
            {
                return new SubscriptionManager.SubscriptionManagerService(
                    LookupSystemService<SystemServices.SubscriptionManager1>() );
            }
        }

        public PersistentStore.DirectoryService PersistentStore
        {
            get
            {
                return new PersistentStore.DirectoryService( LookupSystemService<SystemServices.PersistentStore1>(),
                    _factory.ThisHost.HostId );
            }
        }

        /// <summary>
        /// Looks up a system service.   Returns null or throws exception based on whether the system service
        /// is not supported by this IMA core instance.   Dispose when done.
        /// </summary>
        /// <typeparam name="T">SystemService type</typeparam>
        /// <returns>Lookup result</returns>
        public T LookupSystemService<T>() where T : SystemService
        {
            T result = null;

            SystemServiceAttribute attr = SystemServiceAttribute.GetCustomAttribute( typeof( T ) );
            if (attr == null)
            {
                throw new ArgumentException( "System Service class does not have a SystemServiceAttribute", "T" );
            }
            SystemServiceId id = attr.Id;
            if (id == SystemServiceId.None)
            {
                throw new InvalidOperationException( "System Service class has invalid service id" );
            }
            IntPtr ptr = _factory.GetSystemService( id );
            if (ptr != IntPtr.Zero)
            {
                try
                {
                    LoadWrapper();
                    result = (T) _wrapper( (UInt32) id, ptr );
                    if (result != null)
                    {
                        result.SetDisposeInfo( _factory, ptr );
                        ptr = IntPtr.Zero; // steal pointer so that it will not leak below
                    }
                }
                finally
                {
                    if (ptr != IntPtr.Zero)
                    {
                        // something went wrong while wrapping, return system service
                        _factory.ReleaseSystemService( id, ptr );
                    }
                }
            }
            else
            {
                if (typeof( T ) == typeof( SystemServices.PersistentStore1 ))
                {
                    //  the persistent store is an exception.  we can return something even if the native
                    // core doesn't have it
                    IMessageFactory factory = new MessageFactory( _factory, (ushort) SubSystemId.RemoteAccess );
                    SubSystems.IPersistentStore store = (SubSystems.IPersistentStore) 
                        ProxySAL.Create( typeof( SubSystems.IPersistentStore ), factory, HostId.Local );
                    result = (T) (object) new SystemServices.PersistentStoreWrapperImpl( store );
                }
            }
            return result;
        }

        private static void LoadWrapper()
        {
            if (_wrapper == null)
            {
                // try to load the main assembly
                Type wrapper = null;
                try
                {
                    wrapper = Type.GetType( "Obrotro.IMA.SystemServices.SystemServicesFactory, Obrotro.IMA.SystemServices" );
                }
                catch
                {
                }
                if (wrapper == null)
                {
                    throw new TypeLoadException( "Can't load Obrotro.IMA.SystemServices.SystemServicesFactory - make sure Obrotro.IMA.SystemServices.dll is on the path or installed in the GAC" );
                }
                MethodInfo method = wrapper.GetMethod( "Wrap", new Type[] { typeof( UInt32 ), typeof( IntPtr ) } );
                if (method == null)
                {
                    throw new TypeLoadException( "Can't find expected static method 'object Wrap(uint,IntPtr)' on SystemServicesFactory.  Check the version of Obrotro.IMA.SystemServices.dll" );
                }
                _wrapper = (WrappingDelegate) Delegate.CreateDelegate( typeof( WrappingDelegate ), method );
            }
        }
    }

    #endregion


    /// <summary>
	/// IMAScope.
	/// </summary>
	public enum IMAScope
	{
		Local = 0, // Resource is local to the host
		Zone = 1, // Resource is local to the zone
		Site = 2, // Resource is local to the Site
		Global = 3, // Resource is global to the site
	}
	
	public interface IMessageFactory
	{
		Message CreateMessage( MessageCode messageCode, ushort version );
	}
}
