/*
 * Reads and writes per-server configuration settings through the IServerTasks service.
 * GetServerConfigurationCmdlet reduces the servers yielded by the inherited
 * EnumShouldProcessServers to their names, sends one ServerConfigurationTaskParams request with a
 * common-only flag, checks the errors and writes each returned configuration.
 * SetServerConfigurationCmdlet binds its many nullable setting parameters into a single template
 * XAServerConfiguration, then sends that template together with the selected server names to
 * SetServerConfiguration. With PassThru, it reads the configurations back through the static
 * GetServerConfigurationsByName helper, using the names returned in PassthruItems and asking for
 * the full settings. Both cmdlets keep the server selection (names or piped XAServer objects) in
 * the InputParams object that comes from GetServerCmdletBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Gets the configuration settings for one or more servers.
    /// </para>
    /// <para type="description">
    /// This cmdlet gets the configuration settings for one or more servers in a farm.
    /// </para>
    /// <para type="Link">Set-XAServerConfiguration</para>
    /// <para type="Link">Get-XAServer</para>
    /// </summary>
    [Example("C:\\PS>{0} Server1", Remarks = "Gets the configuration settings for the server Server1.")]
    [CmdletAttribute(VerbsCommon.Get, "XAServerConfiguration",
        DefaultParameterSetName = ObrotroParameterSets.Name,
        SupportsShouldProcess = true)]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class GetServerConfigurationCmdlet : GetServerCmdletBase
    {
        /// <summary>
        /// Runs before PowerShell binds any parameter, so the default set here is the value that
        /// survives whenever -Full is not given.
        /// </summary>
        public GetServerConfigurationCmdlet()
        {
            // Starts in common-only mode; only binding -Full can change it. Example: with no
            // -Full, the request built in ProcessRecordInternal carries CommonDataOnly true; with
            // -Full it carries false.
            this.InputParams.CommonDataOnly = true;
        }

        /// <summary>
        /// <para type="description">
        /// The name of the server. Wildcards are supported. This is the default parameter
        /// for this cmdlet.
        /// </para>
        /// </summary>
        [AcceptWildcard]
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public string[] ServerName
        {
            // Keeps no field of its own; the names are stored in InputParams, the object inherited
            // from GetServerCmdletBase.
            get { return this.InputParams.Name; }
            // Wildcard patterns are stored exactly as typed; nothing in this file expands them.
            set { this.InputParams.Name = value; }
        }

        /// <summary>
        /// <para type="description">
        /// The servers for which to get the configuration settings.
        /// </para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject
        {
            // Piped XAServer objects go into the same InputParams object, under InputServer, so
            // the Name and Object parameter sets fill different members of one shared object.
            get { return this.InputParams.InputServer; }
            // ValidateNotNull makes PowerShell refuse a null array before this setter runs.
            set { this.InputParams.InputServer = value; }
        }

        /// <summary>
        /// <para type="description">
        /// $True to include all of the settings, including the ones that are different for each
        /// server; $False retrieves the server settings that must be the same on all of the servers
        /// in the farm.
        /// </para>
        /// </summary>
        [Parameter]
        public SwitchParameter Full
        {
            get
            {
                // Full has no backing field and is only the inverse of CommonDataOnly, so the two
                // values can never disagree.
                return !this.InputParams.CommonDataOnly;
            }

            set
            {
                // Uses IsPresent, so -Full:$false sets CommonDataOnly back to true rather than
                // leaving it unchanged. Example: -Full gives IsPresent true, so CommonDataOnly
                // becomes false and the getter then returns true.
                this.InputParams.CommonDataOnly = !value.IsPresent;
            }
        }

        /// <summary>
        /// Gets a list of XAServerConfiguration objects for the specified servers by
        /// retrieving the configurations from the data store.
        /// </summary>
        /// <param name="name">
        /// The names of the servers for which to retrieve the configurations.
        /// </param>
        /// <param name="commonDataOnly">
        /// True to retrieve only the settings that are the same on all of the servers.
        /// </param>
        /// <param name="conn">
        /// A connection to the farm.
        /// </param>
        /// <param name="handler"></param>
        /// <returns>
        /// A list of XAServerConfiguration objects for the specified servers.
        /// </returns>
        internal static IEnumerable<XAServerConfiguration> GetServerConfigurationsByName(
            string[] name, bool commonDataOnly, IServerTasks conn, IErrorHandler handler)
        {
            // A null array and a zero-length array are treated alike and return before any service
            // call or error check.
            if (name == null || name.Length == 0)
            {
                // Returns an empty array, not null, so a caller such as the PassThru branch below
                // can hand the result straight to WriteObject with enumeration and write nothing.
                return new XAServerConfiguration[0];
            }

            // Builds a fresh parameter object on every call, so nothing is shared with the
            // caller's own request.
            ServerConfigurationTaskParams @params = new ServerConfigurationTaskParams();
            // SetServerConfigurationCmdlet passes false here, so its PassThru output carries the
            // full settings whatever its own parameters were.
            @params.CommonDataOnly = commonDataOnly;
            // The names are forwarded as given, with no filtering or removal of duplicates.
            @params.Servers = name;
            GetServerConfigurationResults results = conn.GetServerConfiguration(@params);
            // The error check goes through the handler the caller supplied, and its return value
            // is not used, so results.Servers is returned after the check in either case.
            handler.CheckImaError(results.ErrorItems);
            return results.Servers;
        }

        /// <summary>
        /// The inherited ProcessRecord method.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // The service is fetched again for each pipeline record.
            IServerTasks conn = GetService<IServerTasks>();
            ServerConfigurationTaskParams @params = new ServerConfigurationTaskParams();
            // The flag is copied after parameter binding, so -Full given for this invocation is
            // the value sent.
            @params.CommonDataOnly = this.InputParams.CommonDataOnly;
            // Only the names are forwarded. ToArray materializes the inherited enumeration once,
            // so its length can be tested and the same array sent.
            @params.Servers = this.EnumShouldProcessServers().Select(srv => srv.ServerName).ToArray();
            // An empty selection returns before the service call, so this record produces no
            // request, no error check and no output.
            if (@params.Servers.Length == 0)
            {
                return;
            }
            // A single request covers every selected server of this record.
            GetServerConfigurationResults results = conn.GetServerConfiguration(@params);
            // The boolean this returns is not consulted, so the write below does not depend on it.
            this.CheckImaError(results.ErrorItems);
            // Passing true enumerates the collection, so each server configuration reaches the
            // pipeline as a separate object.
            this.WriteObject(results.Servers, true);
        }
    }

    /// <summary>
    /// <para type="synopsis">
    /// Configures settings for one or more Obrotro XenApp servers.
    /// </para>
    /// <para type="description">
    /// Each server, worker group, and zone in a Obrotro XenApp farm has several configuration
    /// settings defined for it. The Add-XAServer cmdlet includes some of these settings
    /// as optional parameters during the initial server configuration. Setting specific
    /// configuration options later requires the use of the IMAAdmin.msc utility; however,
    /// many settings can now be configured using the Set-XAServerConfiguration cmdlet.
    /// </para>
    /// <para type="link">Get-XAServerConfiguration</para>
    /// <para type="link">Add-XAServer</para>
    /// </summary>
    ///
    [Example("C:\\PS>{0} Server1 -AcrEnabled $true", Remarks = "Sets one server configuration value.")]
    [Cmdlet(VerbsCommon.Set, "XAServerConfiguration",
        DefaultParameterSetName = ObrotroParameterSets.Name,
        SupportsShouldProcess = true)]
    [RelatedLink(typeof(GetServerConfigurationCmdlet))]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class SetServerConfigurationCmdlet : GetServerCmdletBase
    {
        /// <summary>
        /// Collects every setting bound through the parameters below into one object that is sent
        /// as ServerTemplate. A parameter that is not bound leaves its property as a new
        /// XAServerConfiguration holds it. The field is created once per cmdlet object and
        /// ProcessRecordInternal never resets it, so a value bound for one pipeline record stays in
        /// place for later records unless it is bound again.
        /// </summary>
        XAServerConfiguration TemplateServer = new XAServerConfiguration();

        //---------------------------------------------------------------------
        //Param: ServerName
        //This is the default parameter for this cmdlet.
        [Alias(new String[] { "Name" })]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [AcceptWildcard]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            // Unlike the Get cmdlet, this parameter is Mandatory and carries
            // ValidateNotNullOrEmpty, so in the Name set a null or empty array is refused before
            // it reaches InputParams. The Name alias lets piped objects bind by a Name property.
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        //Param: InputObject
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject
        {
            // Fills the same InputServer member that the Get cmdlet uses, so server selection
            // works the same way in both cmdlets.
            get { return this.InputParams.InputServer; }
            set { this.InputParams.InputServer = value; }
        }

        //Param: AcrUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> AcrUseFarmSettings
        {
            // Every setting property from here through RestartFrequency has this shape: getter and
            // setter pass straight through to TemplateServer, and the parameter keeps no state of
            // its own.
            get { return TemplateServer.AcrUseFarmSettings; }
            set { TemplateServer.AcrUseFarmSettings = value; }
        }

        //Param: AcrEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> AcrEnabled
        {
            // Nullable<Boolean> lets a value be null as well as true or false, and binding null
            // stores null in the template.
            get { return TemplateServer.AcrEnabled; }
            set { TemplateServer.AcrEnabled = value; }
        }

        //Param: AcrLogReconnections
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> AcrLogReconnections
        {
            get { return TemplateServer.AcrLogReconnections; }
            set { TemplateServer.AcrLogReconnections = value; }
        }

        //Param: BrowserUdpListener
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserUdpListener
        {
            get { return TemplateServer.BrowserUdpListener; }
            set { TemplateServer.BrowserUdpListener = value; }
        }

        //Param: BrowserRespondToClientBroadcasts
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserRespondToClientBroadcasts
        {
            get { return TemplateServer.BrowserRespondToClientBroadcasts; }
            set { TemplateServer.BrowserRespondToClientBroadcasts = value; }
        }

        //Param: DisplayUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> DisplayUseFarmSettings
        {
            get { return TemplateServer.DisplayUseFarmSettings; }
            set { TemplateServer.DisplayUseFarmSettings = value; }
        }

        //Param: DisplayDiscardQueuedImages
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> DisplayDiscardQueuedImages
        {
            get { return TemplateServer.DisplayDiscardQueuedImages; }
            set { TemplateServer.DisplayDiscardQueuedImages = value; }
        }

        //Param: DisplayCacheImageForSmoothScrolling
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> DisplayCacheImageForSmoothScrolling
        {
            get { return TemplateServer.DisplayCacheImageForSmoothScrolling; }
            set { TemplateServer.DisplayCacheImageForSmoothScrolling = value; }
        }

        //Param: DisplayMaximumGraphicsMemory
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(150, 65536)]
        public Nullable<Int32> DisplayMaximumGraphicsMemory
        {
            // ValidateRange is checked before the setter runs, and both bounds are inclusive: 150
            // and 65536 are accepted, while 149 or 65537 are refused and the template keeps its
            // earlier value.
            get { return TemplateServer.DisplayMaximumGraphicsMemory; }
            set { TemplateServer.DisplayMaximumGraphicsMemory = value; }
        }

        //Param: DisplayDegradationBias
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<DegradationBias> DisplayDegradationBias
        {
            // Enum-typed, so PowerShell converts a string to a DegradationBias member during
            // binding and refuses any name the enum lacks.
            get { return TemplateServer.DisplayDegradationBias; }
            set { TemplateServer.DisplayDegradationBias = value; }
        }

        //Param: DisplayNotifyUser
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> DisplayNotifyUser
        {
            get { return TemplateServer.DisplayNotifyUser; }
            set { TemplateServer.DisplayNotifyUser = value; }
        }

        //Param: KeepAliveUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> KeepAliveUseFarmSettings
        {
            get { return TemplateServer.KeepAliveUseFarmSettings; }
            set { TemplateServer.KeepAliveUseFarmSettings = value; }
        }

        //Param: KeepAliveEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> KeepAliveEnabled
        {
            get { return TemplateServer.KeepAliveEnabled; }
            set { TemplateServer.KeepAliveEnabled = value; }
        }

        //Param: KeepAliveTimeout
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 3600)]
        public Nullable<Int32> KeepAliveTimeout
        {
            // Accepts 1 through 3600 inclusive, so 0 is refused at binding and never reaches the
            // template.
            get { return TemplateServer.KeepAliveTimeout; }
            set { TemplateServer.KeepAliveTimeout = value; }
        }

        //Param: PrinterBandwidth
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(-1, Int32.MaxValue)]
        public Nullable<Int32> PrinterBandwidth
        {
            // The lower bound is -1, so -1 passes validation along with zero and every positive
            // Int32.
            get { return TemplateServer.PrinterBandwidth; }
            set { TemplateServer.PrinterBandwidth = value; }
        }

        //Param: LicenseServerUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> LicenseServerUseFarmSettings
        {
            get { return TemplateServer.LicenseServerUseFarmSettings; }
            set { TemplateServer.LicenseServerUseFarmSettings = value; }
        }

        //Param: LicenseServerName
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateLength(0, 255)]
        public string LicenseServerName
        {
            // Strings longer than 255 characters are refused at binding; this is the only
            // parameter here with a length check.
            get { return TemplateServer.LicenseServerName; }
            set { TemplateServer.LicenseServerName = value; }
        }

        //Param: LicenseServerPortNumber
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 65505)]
        public Nullable<Int32> LicenseServerPortNumber
        {
            // The upper bound is 65505, not 65535, so a value such as 65510 is refused even though
            // it fits in a port-sized range.
            get { return TemplateServer.LicenseServerPortNumber; }
            set { TemplateServer.LicenseServerPortNumber = value; }
        }

        //Param: HmrUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> HmrUseFarmSettings
        {
            get { return TemplateServer.HmrUseFarmSettings; }
            set { TemplateServer.HmrUseFarmSettings = value; }
        }

        //Param: HmrEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> HmrEnabled
        {
            get { return TemplateServer.HmrEnabled; }
            set { TemplateServer.HmrEnabled = value; }
        }

        //Param: CpuUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> CpuUseFarmSettings
        {
            get { return TemplateServer.CpuUseFarmSettings; }
            set { TemplateServer.CpuUseFarmSettings = value; }
        }

        //Param: CpuManagementLevel
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<CpuManagementLevel> CpuManagementLevel
        {
            // Enum-typed like DisplayDegradationBias; a name that CpuManagementLevel does not
            // define fails at binding.
            get { return TemplateServer.CpuManagementLevel; }
            set { TemplateServer.CpuManagementLevel = value; }
        }

        //Param: MemoryUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> MemoryUseFarmSettings
        {
            get { return TemplateServer.MemoryUseFarmSettings; }
            set { TemplateServer.MemoryUseFarmSettings = value; }
        }

        //Param: MemoryOptimizationEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> MemoryOptimizationEnabled
        {
            get { return TemplateServer.MemoryOptimizationEnabled; }
            set { TemplateServer.MemoryOptimizationEnabled = value; }
        }

        //Param: ContentRedirectionUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> ContentRedirectionUseFarmSettings
        {
            get { return TemplateServer.ContentRedirectionUseFarmSettings; }
            set { TemplateServer.ContentRedirectionUseFarmSettings = value; }
        }

        //Param: ContentRedirectionEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> ContentRedirectionEnabled
        {
            get { return TemplateServer.ContentRedirectionEnabled; }
            set { TemplateServer.ContentRedirectionEnabled = value; }
        }

        //Param: RemoteConsoleUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> RemoteConsoleUseFarmSettings
        {
            get { return TemplateServer.RemoteConsoleUseFarmSettings; }
            set { TemplateServer.RemoteConsoleUseFarmSettings = value; }
        }

        //Param: RemoteConsoleEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> RemoteConsoleEnabled
        {
            get { return TemplateServer.RemoteConsoleEnabled; }
            set { TemplateServer.RemoteConsoleEnabled = value; }
        }

        //Param: ShadowLoggingEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> ShadowLoggingEnabled
        {
            get { return TemplateServer.ShadowLoggingEnabled; }
            set { TemplateServer.ShadowLoggingEnabled = value; }
        }

        //Param: SnmpUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpUseFarmSettings
        {
            get { return TemplateServer.SnmpUseFarmSettings; }
            set { TemplateServer.SnmpUseFarmSettings = value; }
        }

        //Param: SnmpEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpEnabled
        {
            get { return TemplateServer.SnmpEnabled; }
            set { TemplateServer.SnmpEnabled = value; }
        }

        //Param: SnmpLogOnEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpLogOnEnabled
        {
            get { return TemplateServer.SnmpLogOnEnabled; }
            set { TemplateServer.SnmpLogOnEnabled = value; }
        }

        //Param: SnmpLogOffEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpLogOffEnabled
        {
            get { return TemplateServer.SnmpLogOffEnabled; }
            set { TemplateServer.SnmpLogOffEnabled = value; }
        }

        //Param: SnmpDisconnectEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpDisconnectEnabled
        {
            get { return TemplateServer.SnmpDisconnectEnabled; }
            set { TemplateServer.SnmpDisconnectEnabled = value; }
        }

        //Param: SnmpLimitEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> SnmpLimitEnabled
        {
            get { return TemplateServer.SnmpLimitEnabled; }
            set { TemplateServer.SnmpLimitEnabled = value; }
        }

        //Param: SnmpLimitPerServer
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 65535)]
        public Nullable<Int32> SnmpLimitPerServer
        {
            // Accepts 1 through 65535 inclusive; 0 is refused.
            get { return TemplateServer.SnmpLimitPerServer; }
            set { TemplateServer.SnmpLimitPerServer = value; }
        }

        //Param: BrowserAccelerationUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserAccelerationUseFarmSettings
        {
            get { return TemplateServer.BrowserAccelerationUseFarmSettings; }
            set { TemplateServer.BrowserAccelerationUseFarmSettings = value; }
        }

        //Param: BrowserAccelerationEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserAccelerationEnabled
        {
            get { return TemplateServer.BrowserAccelerationEnabled; }
            set { TemplateServer.BrowserAccelerationEnabled = value; }
        }

        //Param: BrowserAccelerationCompressionEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserAccelerationCompressionEnabled
        {
            get { return TemplateServer.BrowserAccelerationCompressionEnabled; }
            set { TemplateServer.BrowserAccelerationCompressionEnabled = value; }
        }

        //Param: BrowserAccelerationCompressionLevel
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<CompressionLevel> BrowserAccelerationCompressionLevel
        {
            // Another enum-typed setting, and it is converted from a name the same way as the
            // others.
            get { return TemplateServer.BrowserAccelerationCompressionLevel; }
            set { TemplateServer.BrowserAccelerationCompressionLevel = value; }
        }

        //Param: BrowserAccelerationVariableImageCompression
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> BrowserAccelerationVariableImageCompression
        {
            get { return TemplateServer.BrowserAccelerationVariableImageCompression; }
            set { TemplateServer.BrowserAccelerationVariableImageCompression = value; }
        }

        //Param: FlashAccelerationUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> FlashAccelerationUseFarmSettings
        {
            get { return TemplateServer.FlashAccelerationUseFarmSettings; }
            set { TemplateServer.FlashAccelerationUseFarmSettings = value; }
        }

        //Param: FlashAccelerationEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> FlashAccelerationEnabled
        {
            get { return TemplateServer.FlashAccelerationEnabled; }
            set { TemplateServer.FlashAccelerationEnabled = value; }
        }

        //Param: FlashAccelerationOption
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<FlashAccelerationOption> FlashAccelerationOption
        {
            get { return TemplateServer.FlashAccelerationOption; }
            set { TemplateServer.FlashAccelerationOption = value; }
        }

        //Param: MultimediaAccelerationUseFarmSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> MultimediaAccelerationUseFarmSettings
        {
            get { return TemplateServer.MultimediaAccelerationUseFarmSettings; }
            set { TemplateServer.MultimediaAccelerationUseFarmSettings = value; }
        }

        //Param: MultimediaAccelerationEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> MultimediaAccelerationEnabled
        {
            get { return TemplateServer.MultimediaAccelerationEnabled; }
            set { TemplateServer.MultimediaAccelerationEnabled = value; }
        }

        //Param: MultimediaAccelerationDefaultBuffer
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> MultimediaAccelerationDefaultBuffer
        {
            get { return TemplateServer.MultimediaAccelerationDefaultBuffer; }
            set { TemplateServer.MultimediaAccelerationDefaultBuffer = value; }
        }

        //Param: MultimediaAccelerationCustomBuffer
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 10)]
        public Nullable<Int32> MultimediaAccelerationCustomBuffer
        {
            // Only 1 through 10 are accepted, so 11 is refused before the template is touched.
            get { return TemplateServer.MultimediaAccelerationCustomBuffer; }
            set { TemplateServer.MultimediaAccelerationCustomBuffer = value; }
        }

        //Param: VirtualIPUseFarmLoggingSettings
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> VirtualIPUseFarmLoggingSettings
        {
            get { return TemplateServer.VirtualIPUseFarmLoggingSettings; }
            set { TemplateServer.VirtualIPUseFarmLoggingSettings = value; }
        }

        //Param: VirtualIPEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> VirtualIPEnabled
        {
            get { return TemplateServer.VirtualIPEnabled; }
            set { TemplateServer.VirtualIPEnabled = value; }
        }

        //Param: VirtualIPLoopbackEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> VirtualIPLoopbackEnabled
        {
            get { return TemplateServer.VirtualIPLoopbackEnabled; }
            set { TemplateServer.VirtualIPLoopbackEnabled = value; }
        }

        //Param: VirtualIPLoggingEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> VirtualIPLoggingEnabled
        {
            get { return TemplateServer.VirtualIPLoggingEnabled; }
            set { TemplateServer.VirtualIPLoggingEnabled = value; }
        }

        //Param: XmlServicePortNumber
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 65535)]
        public Nullable<Int32> XmlServicePortNumber
        {
            // Accepts 1 through 65535, so 0 is refused at binding.
            get { return TemplateServer.XmlServicePortNumber; }
            set { TemplateServer.XmlServicePortNumber = value; }
        }

        //Param: XmlServiceTrustRequests
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> XmlServiceTrustRequests
        {
            get { return TemplateServer.XmlServiceTrustRequests; }
            set { TemplateServer.XmlServiceTrustRequests = value; }
        }

        //Param: RestartsEnabled
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Boolean> RestartsEnabled
        {
            get { return TemplateServer.RestartsEnabled; }
            set { TemplateServer.RestartsEnabled = value; }
        }

        //Param: RestartFrom
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<DateTime> RestartFrom
        {
            // No validation attribute is present, so any value PowerShell can convert to a
            // DateTime is stored.
            get { return TemplateServer.RestartFrom; }
            set { TemplateServer.RestartFrom = value; }
        }

        //Param: UtcOffset
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<Int32> UtcOffset
        {
            // There is no range attribute, so any Int32, negative ones included, reaches the
            // template unchanged.
            get { return TemplateServer.UtcOffset; }
            set { TemplateServer.UtcOffset = value; }
        }

        //Param: RestartFrequency
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 366)]
        public Nullable<Int32> RestartFrequency
        {
            // Accepts 1 through 366 inclusive.
            get { return TemplateServer.RestartFrequency; }
            set { TemplateServer.RestartFrequency = value; }
        }

        //Param: PassThru
        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Runs once per pipeline record and combines the current server selection with the
        /// template into a single SetServerConfiguration call.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IServerTasks conn = GetService<IServerTasks>();
            ServerConfigurationTaskParams @params = new ServerConfigurationTaskParams();
            // Servers are selected the same way as in GetServerConfigurationCmdlet: the inherited
            // enumeration is reduced to names and materialized once.
            @params.Servers = this.EnumShouldProcessServers().Select(srv => srv.ServerName).ToArray();
            // With no servers selected, the method returns before the template is attached or the
            // service is called, so PassThru also writes nothing.
            if (@params.Servers.Length == 0)
            {
                return;
            }
            // The shared field is passed, so every server in this call is given the same setting
            // values.
            @params.ServerTemplate = TemplateServer;
            // The TaskResults returned supply both the error items and the PassthruItems used
            // below.
            TaskResults results = conn.SetServerConfiguration(@params);
            // The returned boolean is not consulted, so the PassThru branch runs after this check
            // in either case.
            this.CheckImaError(results.ErrorItems);
            // SwitchParameter converts implicitly to bool, and the result is true only when the
            // switch is present and not given as $false.
            if (this.PassThru)
            {
                // Reads the configurations back through the static helper, using the full settings
                // and passing this cmdlet as the IErrorHandler. The names come from PassthruItems,
                // not from the request; if PassthruItems is null or empty, the helper returns an
                // empty array and nothing is written.
                this.WriteObject(GetServerConfigurationCmdlet.GetServerConfigurationsByName(
                    results.PassthruItems, false, conn, this), true);
            }
        }
    }
}
