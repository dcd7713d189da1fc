namespace Obrotro.XenApp.Commands
{
	/// <summary>
	/// The types of nodes that can be shown when enumerating domain accounts.
	/// </summary>
    public enum AccountEnumerationType
    {
		/// <summary>
		/// The type is unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Enumerate only users.
		/// </summary>
        User,

		/// <summary>
		/// Enumerate only groups.
		/// </summary>
        Group,

		/// <summary>
		/// Enumerate both users and groups.
		/// </summary>
        Folder
    }

	/// <summary>
	/// Option indicating what client printers should be automatically created by the server.
	/// </summary>
    public enum ClientPrinterAutoCreationOption
    {
		/// <summary>
		/// The printer auto-creation option is unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Client printers will be created automatically for all printers, including locally-shared printers.
		/// </summary>
        AllPrinters,

		/// <summary>
		/// Only client printers mapped to specific local client devices will be created automatically; 
		/// client printers mapped to networked printers and those accessed through a LAN will not be created
		/// </summary>
        LocalPrintersOnly,

		/// <summary>
		/// Only the client's default printer will be created automatically; other client printers will not be created.
		/// </summary>
        DefaultPrinterOnly,

		/// <summary>
		/// Do not automatically create client printers.
		/// </summary>
        DoNotAutoCreate
    }

	/// <summary>
	/// Level of compression to apply to the data stream.
	/// </summary>
    public enum CompressionLevel
    {
		/// <summary>
		/// Unknown compression level (possibly of a new level that has been added in this XenApp SDK update).
		/// </summary>
        Unknown,

		/// <summary>
		/// Low compression level.
		/// </summary>
        Low,

		/// <summary>
		/// Medium compression level.
		/// </summary>
        Medium,

		/// <summary>
		/// High compression level.
		/// </summary>
        High
    }

	/// <summary>
	/// Types of connection to restrict and/or allow.
	/// </summary>
    [System.Flags]
    public enum ConnectionAccessControls
    {
		/// <summary>
		/// No connections types.
		/// </summary>
        None = 0,

		/// <summary>
		/// Allow any connection type.
		/// </summary>
        AllowAnyConnection = 1,

		/// <summary>
		/// Only allow the specified connection types available to the settings for an ICA client.
		/// </summary>
        AllowOneTypeOnly = 2,

		/// <summary>
		/// Any of the connection types that follow are to be allowed.
		/// </summary>
        AllowMultipleTypes = 4
    }

	/// <summary>
	/// Specifies the level of CPU management.
	/// </summary>
	public enum CpuManagementLevel
	{
		/// <summary>
		/// Unknown level of CPU management.
		/// </summary>
		Unknown,

		/// <summary>
		/// No CPU management.
		/// </summary>
		NoManagement,

		/// <summary>
		/// Share CPU equally between all sessions, taking welcome screens and noninteractive switched-off sessions into account.
		/// </summary>
		Fair,

		/// <summary>
		/// Allocate CPU resources based on session type.
		/// </summary>
		ResourceBased
	}

	/// <summary>
	/// Configures what setting, if any, will determine the default session printer.
	/// </summary>
    public enum DefaultSessionPrinterOption
    {
		/// <summary>
		/// Option for setting the default session printer is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// Do not change the default session printer.
		/// </summary>
        DoNotAdjust,

		/// <summary>
		/// Set the client's main printer to the default session printer.
		/// </summary>
        SetToClientMainPrinter,

		/// <summary>
		/// Set the client's main printer to a specific session printer.
		/// </summary>
        SetToPrinterIndex
    }

	/// <summary>
	/// The way graceful degradation is configured.
	/// </summary>
    public enum DegradationBias
    {
		/// <summary>
		/// The way to degrade things is unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Prioritize image quality.
		/// </summary>
        Resolution,

		/// <summary>
		/// Prioritize animation quality.
		/// </summary>
		ColorDepth
    }

	/// <summary>
	/// Flash Acceleration option.
	/// </summary>
	public enum FlashAccelerationOption
	{
		/// <summary>
		/// Unknown option.
		/// </summary>
		Unknown,

		/// <summary>
		/// Flash content played working to default settings.
		/// </summary>
		NoOptimization,

		/// <summary>
		/// Acceleration is enabled on all connections.
		/// </summary>
		AllConnections,

		/// <summary>
		/// Acceleration is enabled depending on available bandwidth.
		/// </summary>
		RestrictedBandwidth
	}

	/// <summary>
	/// Option indicating the image compression option for Windows Image Acceleration.
	/// </summary>
    public enum ImageCompression
    {
		/// <summary>
		/// Unknown image compression option.
		/// </summary>
        Unknown,

		/// <summary>
		/// Do not use compression on images.
		/// </summary>
        NoCompression,

		/// <summary>
		/// Low compression level for images.
		/// </summary>
        LowCompression,

		/// <summary>
		/// Medium compression level for images.
		/// </summary>
        MediumCompression,

		/// <summary>
		/// High compression level for images.
		/// </summary>
        HighCompression
    }

	/// <summary>
	/// Flags identifying the licensing models supported.
	/// </summary>
	[System.Flags]
	public enum LicenseModels
	{
		/// <summary>
		/// No license model.
		/// </summary>
		None = 0,

		/// <summary>
		/// The admin has specified a fixed number of concurrent users that can be connected. (Also called server-based or device based.)
		/// </summary>
		Concurrentuser = 1,

		/// <summary>
		/// The admin has specified the number of unique named users in the configuration zone who can be connected. (Also called user-based.)
		/// </summary>
		Nameduser = 2,

		/// <summary>
		/// Either license model.
		/// </summary>
		Both = 3
	}

	/// <summary>
	/// The type of item logged.
	/// </summary>
	public enum LogItemType
	{
		/// <summary>
		/// Not defined.
		/// </summary>
		None = -1,

		/// <summary>
		/// An application.
		/// </summary>
		Application = 0,

		/// <summary>
		/// An application installed on a XenApp server in a remote IMS site.
		/// </summary>
		Aie = 0x01,

		/// <summary>
		/// An Application Installed Remotely.
		/// </summary>
		AieApplication = 0x02,

		/// <summary>
		/// The farm.
		/// </summary>
		Farm = 0x04,

		/// <summary>
		/// A file-type association.
		/// </summary>
		FileAssociation = 0x05,

		/// <summary>
		/// An application folder.
		/// </summary>
		Folder = 0x06,

		/// <summary>
		/// An application installed on a XenApp server.
		/// </summary>
		ImsApplication = 0x07,

		/// <summary>
		/// A printer.
		/// </summary>
		Printer = 0x08,

		/// <summary>
		/// A server.
		/// </summary>
		Server = 0x09,

		/// <summary>
		/// A server group.
		/// </summary>
		ServerGroup = 0x0A,

		/// <summary>
		/// A user.
		/// </summary>
		User = 0x0B,

		/// <summary>
		/// A policy rule.
		/// </summary>
		Policy = 0x0C,

		/// <summary>
		/// A monitoring profile.
		/// </summary>
		MonitoringProfile = 0x0D,

		/// <summary>
		/// Load manager.
		/// </summary>
		LoadManager = 0x0E,

		/// <summary>
		/// Virtual IP address farm range.
		/// </summary>
		VipFarmRange = 0x0F,

		/// <summary>
		/// Virtual IP address server range.
		/// </summary>
		VipServerRange = 0x10,

		/// <summary>
		/// Printer drivers.
		/// </summary>
		PrinterDriver = 0x11,

		/// <summary>
		/// Database.
		/// </summary>
		Database = 0x12,

		/// <summary>
        /// Zone.
		/// </summary>
        Zone = 0x13,

		/// <summary>
		/// Configuration log.
		/// </summary>
		ConfigurationLog = 0x63
	}

	/// <summary>
	/// An enum to specify the type of task to log.
	/// </summary>
	public enum LogTaskType
	{
		/// <summary>
		/// No task type.
		/// </summary>
		None = 0,

		/// <summary>
		/// Create.
		/// </summary>
		Created = 1,

		/// <summary>
		/// Modify.
		/// </summary>
		Modified = 2,

		/// <summary>
		/// Remove.
		/// </summary>
		Removed = 3,

		/// <summary>
		/// Clear.
		/// </summary>
		Cleared = 4
	}

	/// <summary>
	/// Describes how frequently a monitoring query will be executed.
	/// </summary>
    public enum OptimizationScheduleType
    {
		/// <summary>
		/// The optimization schedule is unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Run a query at startup. Can only run one time.
		/// </summary>
        AtStartup,

		/// <summary>
		/// Run a query every day.
		/// </summary>
        Daily,

		/// <summary>
		/// Run a query weekly.
		/// </summary>
        Weekly,

		/// <summary>
		/// Run a query monthly.
		/// </summary>
        Monthly
    }

	/// <summary>
	/// The orientation (portrait or landscape) of the printed paper.
	/// </summary>
    public enum PaperOrientation
    {
		/// <summary>
		/// Unknown orientation.
		/// </summary>
        Unknown,

		/// <summary>
		/// Landscape orientation.
		/// </summary>
        Landscape,

		/// <summary>
		/// Portrait orientation.
		/// </summary>
        Portrait
    }

	/// <summary>
	/// The size of the paper being used for printing.
	/// </summary>
    public enum PaperSize
    {
		/// <summary>
		/// Unknown paper size.
		/// </summary>
        Unknown,

		/// <summary>
		/// A custom page. 
		/// </summary>
        Custom,

		/// <summary>
		/// A4 paper.
		/// </summary>
        A4,

		/// <summary>
		/// ISO4A.
		/// </summary>
        A4Small,

		/// <summary>
		/// Number 10 envelope - 104.7 by 241.3 mm.
		/// </summary>
        Envelope10,

		/// <summary>
		/// Envelope B5.
		/// </summary>
        EnvelopeB5,

		/// <summary>
		/// Envelope C5.
		/// </summary>
        EnvelopeC5,

		/// <summary>
		/// DL envelope - 110 by 220 mm.
		/// </summary>
        EnvelopeDL,

		/// <summary>
		/// Monarch envelope.
		/// </summary>
        Monarch,

		/// <summary>
		/// Executive.
		/// </summary>
        Executive,

		/// <summary>
		/// Legal.
		/// </summary>
        Legal,

		/// <summary>
		/// Letter.
		/// </summary>
        Letter,

		/// <summary>
		/// US Letter small.
		/// </summary>
        LetterSmall,

		/// <summary>
		/// Note.
		/// </summary>
        Note
    }

	/// <summary>
	/// The resolution of the printed paper.
	/// </summary>
    public enum PrintQuality
    {
		/// <summary>
		/// Unknown print quality.
		/// </summary>
        Unknown,

		/// <summary>
		/// 600 DPI.
		/// </summary>
        Dpi600,

		/// <summary>
		/// 300 DPI.
		/// </summary>
        Dpi300,

		/// <summary>
		/// 150 DPI.
		/// </summary>
        Dpi150,

		/// <summary>
		/// 75 DPI.
		/// </summary>
        Dpi75
    }

	/// <summary>
	/// Configures where the printer property settings (Page Setup settings) will be stored.
	/// </summary>
   public enum PrinterPropertiesRetentionOption
   {
		/// <summary>
		/// The retention option for printer properties is unknown.
		/// </summary>
       Unknown,

		/// <summary>
		/// Saved on the client's local device, possibly in its registry. 
		/// If the client device writes to the registry in user mode, the printer properties are saved in the registry 
		/// of the current user only and are available only to that user.
		/// This policy setting is optimal for roaming users logging on to various client devices.
		/// </summary>
       SavedOnClientDevice,

		/// <summary>
		/// Saved in the user profile.
		/// </summary>
       RetainedInUserProfile,

		/// <summary>
		/// Saved on the client's device. If these properties are not available, they are saved in the user profile instead.
		/// </summary>
       FallbackToProfile
    }

	/// <summary>
	/// Options that can be configured for progressive display when using progressive compression.
	/// </summary>
    public enum ProgressiveCompression
    {
		/// <summary>
		/// The progressive compression level is unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Disabled.
		/// </summary>
        Disabled,

		/// <summary>
		/// Low compression level.
		/// </summary>
        LowCompression,

		/// <summary>
		/// Medium compression level.
		/// </summary>
        MediumCompression,

		/// <summary>
		/// High compression level.
		/// </summary>
        HighCompression,

		/// <summary>
		/// Very hight compression level.
		/// </summary>
        VeryHighCompression,

		/// <summary>
		/// Ultra-high compression level.
		/// </summary>
        UltrahighCompression
    }

	/// <summary>
	/// The possible recovery actions to take when Load Manager sets a server to the 
	/// critical state due to resource exhaustion.
	/// </summary>
	public enum RecoveryAction
	{
		/// <summary>
		/// The recovery action is not set.
		/// </summary>
		Unknown,

		/// <summary>
		/// Alert only.
		/// </summary>
		AlertOnly,

		/// <summary>
		/// Remove the server from load balancing.
		/// </summary>
		RemoveServerFromLoadBalancing,

		/// <summary>
		/// Shut down the IMA service.
		/// </summary>
		ShutdownIma,

		/// <summary>
		/// Restart the IMA service.
		/// </summary>
		RestartIma,

		/// <summary>
		/// Reboot the server.
		/// </summary>
		RebootServer
	}

	/// <summary>
	/// The printer driver options for Universal Printing.
	/// </summary>
    public enum UniversalDriverOption
    {
		/// <summary>
		/// Option unknown.
		/// </summary>
        Unknown,

		/// <summary>
		/// Use HPCUP when HP Universal Printing drivers are not present.
		/// </summary>
        FallbackOnly,

		/// <summary>
		/// Use only HPCUP specifically specified.
		/// </summary>
        SpecificOnly,

		/// <summary>
		/// Use only HPCUP.
		/// </summary>
        ExclusiveOnly
    }
}
