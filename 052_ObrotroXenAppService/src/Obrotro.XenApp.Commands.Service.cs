/*
 * Defines the request and reply shapes for a set of task interfaces, one interface per
 * administrative area such as accounts, applications, sessions, servers and zones. Each interface
 * method takes one parameter object and returns either a plain TaskResults or a subclass that adds
 * a typed payload array or object. Nearly every parameter class derives from TaskParams, so each
 * such request carries a ParameterSetName next to its own filter or target fields. Replies share
 * ErrorItems and PassthruItems through TaskResults, so a caller finds per-item problems in the
 * same place whatever the task. Several methods reuse one parameter class, so a field added to it
 * becomes visible to all of them.
 */
namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Base of every results class in this namespace; a task whose interface method returns
    /// TaskResults itself carries nothing beyond these two arrays.
    /// </summary>
    public class TaskResults
    {
        /// <summary>
        /// Both arrays are auto-properties with no initializer, so they start null; a consumer has
        /// to treat null as a possible value here unless the producer always assigns them.
        /// </summary>
        public ErrorItem[] ErrorItems { get; set; }
        public string[] PassthruItems { get; set; }
    }
    public class GetAccountResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAAccount[] Accounts { get; set; }
    }
    public class GetAccountAuthorityResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAAccountAuthority[] AccountAuthorities { get; set; }
    }
    /// <summary>
    /// Base of the parameter classes; ParameterSetName is the only field shared by every request
    /// that derives from it, and nothing here checks its content.
    /// </summary>
    public class TaskParams
    {
        public string ParameterSetName { get; set; }
    }
    public class GetAccountParams : TaskParams
    {
        public string[] AccountAuthority { get; set; }
        public string[] DisplayName { get; set; }
        public string[] BrowserName { get; set; }
        /// <summary>
        /// Nullable, so a request can leave the account type unset, a state kept apart from every
        /// enum value including the enum's default.
        /// </summary>
        public System.Nullable<Obrotro.XenApp.Commands.AccountTypes> AccountType { get; set; }
        public string SearchPath { get; set; }
        public string StartAt { get; set; }
        /// <summary>
        /// A null MaximumResults and a value of 0 reach the task as two different inputs, because
        /// int? keeps "no value" separate from zero.
        /// </summary>
        public System.Nullable<int> MaximumResults { get; set; }
        /// <summary>
        /// The credential reference may be null, and ObrotroCredential performs no validation of
        /// its own.
        /// </summary>
        public ObrotroCredential Credential { get; set; }
        public bool OfflineOnly { get; set; }
    }
    public class GetAccountAuthorityParams : TaskParams
    {
        public string[] Name { get; set; }
        public string[] ServerName { get; set; }
        public bool ComputeHierarchy { get; set; }
    }
    /// <summary>
    /// Pairs a user name with a password held as a SecureString; this class does not implement
    /// IDisposable, so disposing the SecureString stays with whoever created it.
    /// </summary>
    public class ObrotroCredential
    {
        public string UserName { get; set; }
        public System.Security.SecureString Password { get; set; }
    }
    public class GetAdministratorResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAAdministrator[] Administrators { get; set; }
    }
    public class GetAdministratorParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAAdministrator[] InputObject { get; set; }
        public string[] Name { get; set; }
        public string[] FolderPath { get; set; }
        public bool Current { get; set; }
    }
    /// <summary>
    /// Shared by SetAdministrator, NewAdministrator and RemoveAdministrator; there is one Template
    /// for the whole Names array, not one template per name.
    /// </summary>
    public class AdministratorTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XAAdministrator Template { get; set; }
    }
    /// <summary>
    /// Used by both AddAdministratorPrivilege and RemoveAdministratorPrivilege; farm and folder
    /// privileges arrive as separate arrays, and FolderPath is its own array beside Names.
    /// </summary>
    public class AdministratorPrivilegeParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.FarmPrivilege[] FarmPrivileges { get; set; }
        public Obrotro.XenApp.Commands.FolderPrivilege[] FolderPrivileges { get; set; }
        public string[] FolderPath { get; set; }
    }
    public class GetAppResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAApplication[] Apps { get; set; }
    }
    public class GetAppIconResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAApplicationIcon[] Icons { get; set; }
    }
    public class GetAppReportResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAApplicationReport[] Apps { get; set; }
    }
    /// <summary>
    /// Parameter object for twelve IAppTasks methods: NewApp, SetApp, RemoveApp, DuplicateApp and
    /// the Add/Remove pairs for accounts, file types, servers and worker groups, so a field added
    /// here is seen by all twelve.
    /// </summary>
    public class AppTaskParams : TaskParams
    {
        public string[] Apps { get; set; }
        public Obrotro.XenApp.Commands.XAApplication AppTemplate { get; set; }
        public Obrotro.XenApp.Commands.XAAccount[] Accounts { get; set; }
        public string[] ServerNames { get; set; }
        public string[] WorkerGroupNames { get; set; }
        public Obrotro.XenApp.Commands.XAFileType[] FileTypes { get; set; }
        /// <summary>
        /// Holds an XAApplicationIcon, the same element type that GetAppIcon returns in
        /// GetAppIconResults.Icons.
        /// </summary>
        public Obrotro.XenApp.Commands.XAApplicationIcon IconStream { get; set; }
        public bool CheckLogOn { get; set; }
        public bool Force { get; set; }
    }
    /// <summary>
    /// Shared input of GetApp, GetAppIcon and GetAppReport, so the same filter shape drives all
    /// three reads.
    /// </summary>
    public class GetAppParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAApplication[] InputApp { get; set; }
        public string[] Name { get; set; }
        public string[] FolderPath { get; set; }
        public string[] FileTypeName { get; set; }
        public string[] LoadEvaluatorName { get; set; }
        public Obrotro.XenApp.Commands.XAAccount[] Account { get; set; }
        public string[] Server { get; set; }
        public string[] WorkerGroup { get; set; }
        /// <summary>
        /// Session ids are plain ints, matching the int session id fields used by the session
        /// parameter classes further down.
        /// </summary>
        public int[] Session { get; set; }
    }
    /// <summary>
    /// Every option here is either a string or a nullable value, so each can be left unset on its
    /// own; the bool? flags give three distinct states, unset, true and false.
    /// </summary>
    public class GetIcaFileParams : TaskParams
    {
        public string App { get; set; }
        public string WindowType { get; set; }
        public System.Nullable<Obrotro.XenApp.Commands.ColorDepth> ColorDepth { get; set; }
        public System.Nullable<Obrotro.XenApp.Commands.EncryptionLevel> EncryptionLevel { get; set; }
        public System.Nullable<Obrotro.XenApp.Commands.AudioType> SoundType { get; set; }
        public System.Nullable<bool> UseSeamless { get; set; }
        public System.Nullable<bool> UseCompression { get; set; }
        public System.Nullable<bool> UseSsl { get; set; }
        public string HttpServerName { get; set; }
        /// <summary>
        /// ushort bounds the port to 0 through 65535 by type, so an out-of-range number such as
        /// 70000 cannot be stored in this field.
        /// </summary>
        public System.Nullable<ushort> HttpServerPortNumber { get; set; }
    }
    public class GetIcaFileResults : TaskResults
    {
        public string[] IcaFile { get; set; }
    }
    /// <summary>
    /// One entry in TaskResults.ErrorItems; Result and ErrorCategory are raw ints whose meaning
    /// comes from whoever fills them, and IsError is stored apart from both.
    /// </summary>
    public class ErrorItem
    {
        public string Message { get; set; }
        public string ErrorId { get; set; }
        public int Result { get; set; }
        public bool IsError { get; set; }
        public string Target { get; set; }
        public int ErrorCategory { get; set; }
    }
    /// <summary>
    /// Carries nothing beyond the inherited ParameterSetName.
    /// </summary>
    public class GetConfigurationLogParams : TaskParams
    {
    }
    /// <summary>
    /// Input of TestConfigurationLog and ClearConfigurationLog, and through
    /// SetConfigurationLogParams of SetConfigurationLog, so all three of those methods carry a
    /// Credential while GetConfigurationLog takes a type without one.
    /// </summary>
    public class ConfigurationLogTaskParams : TaskParams
    {
        public ObrotroCredential Credential { get; set; }
    }
    public class SetConfigurationLogParams : ConfigurationLogTaskParams
    {
        public Obrotro.XenApp.Commands.XAConfigurationLog Setting { get; set; }
    }
    /// <summary>
    /// Holds a single XAConfigurationLog rather than an array, unlike most results classes here.
    /// </summary>
    public class GetConfigurationLogResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAConfigurationLog Setting { get; set; }
    }
    public class GetPolicyResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAPolicy[] Policies { get; set; }
    }
    public class GetPolicyParams : TaskParams
    {
        public string[] Name { get; set; }
        public Obrotro.XenApp.Commands.XAPolicy[] InputObject { get; set; }
    }
    /// <summary>
    /// Shared by RemovePolicy, NewPolicy, SetPolicy and DuplicatePolicy, with one Template for the
    /// whole Names array.
    /// </summary>
    public class PolicyTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XAPolicy Template { get; set; }
    }
    public class GetPolicyFilterResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAPolicyFilter[] Filters { get; set; }
    }
    /// <summary>
    /// Serves both GetPolicyFilter and SetPolicyFilter, so the read takes the same Names and
    /// Template shape as the write.
    /// </summary>
    public class PolicyFilterTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XAPolicyFilter Template { get; set; }
    }
    public class GetPolicyConfigurationResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAPolicyConfiguration[] Policies { get; set; }
    }
    /// <summary>
    /// Same pairing for GetPolicyConfiguration and SetPolicyConfiguration; GetResultantPolicy also
    /// returns GetPolicyConfigurationResults but takes GetPolicyParams instead.
    /// </summary>
    public class PolicyConfigurationTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XAPolicyConfiguration Template { get; set; }
    }
    public class SearchPolicyResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAPolicySearchItem[] Policies { get; set; }
    }
    /// <summary>
    /// ServerName, ClientIP and ClientName are single strings while Accounts and
    /// AccessSessionConditions are arrays; the two gateway flags are bool?, so each can stay unset
    /// independently.
    /// </summary>
    public class SearchPolicyParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAAccount[] Accounts { get; set; }
        public string ServerName { get; set; }
        public string ClientIP { get; set; }
        public string ClientName { get; set; }
        public System.Nullable<bool> AllowConnectionsThroughAccessGateway { get; set; }
        public System.Nullable<bool> AllowOtherConnections { get; set; }
        public string[] AccessSessionConditions { get; set; }
    }
    public class GetSessionResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XASession[] Sessions { get; set; }
    }
    public class GetSessionParams : TaskParams
    {
        public string ServerName { get; set; }
        public int[] SessionId { get; set; }
        public string BrowserName { get; set; }
        public Obrotro.XenApp.Commands.XAAccount[] Account { get; set; }
        public Obrotro.XenApp.Commands.XASession[] InputObject { get; set; }
        public int DataLevel { get; set; }
    }
    /// <summary>
    /// Used as-is by DisconnectSession and StopSession and extended by SendSessionMessageParams, so
    /// these calls pick sessions by XASession objects rather than by numeric ids.
    /// </summary>
    public class SessionTaskParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XASession[] Sessions { get; set; }
    }
    public class SendSessionMessageParams : SessionTaskParams
    {
        public string MessageTitle { get; set; }
        public string MessageBody { get; set; }
        public Obrotro.XenApp.Commands.MessageBoxIcon MessageBoxIcon { get; set; }
        public int Timeout { get; set; }
    }
    /// <summary>
    /// Source and target ids are int?, so either can be absent without being mistaken for session
    /// 0.
    /// </summary>
    public class ConnectSessionParams : TaskParams
    {
        public string ServerName { get; set; }
        public System.Nullable<int> SourceSessionId { get; set; }
        public System.Nullable<int> TargetSessionId { get; set; }
        public string ClientName { get; set; }
        public ObrotroCredential Credential { get; set; }
        public bool Wait { get; set; }
    }
    /// <summary>
    /// SessionId here is a non-nullable int, so an unset value reads as 0, unlike the int?
    /// SessionId in ConnectSessionParams and GetSessionProcessParams.
    /// </summary>
    public class GetClientModuleParams : TaskParams
    {
        public string ServerName { get; set; }
        public int SessionId { get; set; }
        public string ClientName { get; set; }
        public string UserName { get; set; }
        public Obrotro.XenApp.Commands.XASession[] InputObject { get; set; }
    }
    public class GetClientModuleResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAClientModule[] Modules { get; set; }
    }
    public class GetSessionProcessParams : TaskParams
    {
        public string ServerName { get; set; }
        public System.Nullable<int> SessionId { get; set; }
        public int[] ProcessId { get; set; }
        public Obrotro.XenApp.Commands.XASession[] InputObject { get; set; }
    }
    public class GetSessionProcessResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XASessionProcess[] Processes { get; set; }
    }
    /// <summary>
    /// InputObject uses XASessionProcess, the same element type that
    /// GetSessionProcessResults.Processes returns, so objects from that read fit this field without
    /// conversion; SessionId is again a plain int that defaults to 0.
    /// </summary>
    public class StopSessionProcessParams : TaskParams
    {
        public string ServerName { get; set; }
        public int[] ProcessId { get; set; }
        public int SessionId { get; set; }
        public Obrotro.XenApp.Commands.XASessionProcess[] InputObject { get; set; }
    }
    public class GetSessionCounterParams : TaskParams
    {
        public string ServerName { get; set; }
        public int SessionId { get; set; }
        public Obrotro.XenApp.Commands.XASession[] InputObject { get; set; }
    }
    /// <summary>
    /// Same selector fields as GetSessionCounterParams plus BandwidthCap as a 64-bit value;
    /// SessionId defaults to 0 when not set.
    /// </summary>
    public class SetSessionCounterParams : TaskParams
    {
        public string ServerName { get; set; }
        public int SessionId { get; set; }
        public long BandwidthCap { get; set; }
        public Obrotro.XenApp.Commands.XASession[] InputObject { get; set; }
    }
    public class GetProfileAppParams : TaskParams
    {
        public string[] ProfileLocation { get; set; }
    }
    public class GetStreamingSessionParams : TaskParams
    {
        public string[] ServerName { get; set; }
        public string[] BrowserName { get; set; }
        /// <summary>
        /// InputSession uses XAStreamingSession, the element type
        /// GetStreamingSessionResults.Sessions carries.
        /// </summary>
        public Obrotro.XenApp.Commands.XAStreamingSession[] InputSession { get; set; }
    }
    public class GetStreamingSessionResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAStreamingSession[] Sessions { get; set; }
    }
    public class GetWorkerGroupResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAWorkerGroup[] WorkerGroups { get; set; }
    }
    public class GetWorkerGroupParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject { get; set; }
        public string[] Name { get; set; }
        public string[] BrowserName { get; set; }
        public string[] ServerName { get; set; }
        /// <summary>
        /// ExplicitOnly is a plain bool, so leaving it unset is the same as passing false.
        /// </summary>
        public bool ExplicitOnly { get; set; }
        public string[] FolderPath { get; set; }
    }
    /// <summary>
    /// Shared by seven IWorkerGroupTasks methods, including the read GetWorkerGroupServer; only
    /// GetWorkerGroup takes a different type, and Credential may be null.
    /// </summary>
    public class WorkerGroupTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XAWorkerGroup Template { get; set; }
        public ObrotroCredential Credential { get; set; }
    }
    public class GetWorkerGroupServerResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAWorkerGroupServer[] WorkerGroupServers { get; set; }
    }
    public class GetFarmResults : TaskResults
    {
        /// <summary>
        /// Holds a single XAFarm rather than an array.
        /// </summary>
        public Obrotro.XenApp.Commands.XAFarm Farm { get; set; }
    }
    /// <summary>
    /// Unlike the other parameter classes, this one does not derive from TaskParams, so it has no
    /// ParameterSetName and is an empty object.
    /// </summary>
    public class GetFarmParams
    {
    }
    public class GetFileTypeResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAFileType[] FileTypes { get; set; }
    }
    public class GetFileTypeParams : TaskParams
    {
        public string ProgramLocation { get; set; }
        public string ProfileLocation { get; set; }
        public string ProfileProgramName { get; set; }
        public string[] BrowserName { get; set; }
    }
    /// <summary>
    /// ServerName is an array while FileType is a single XAFileType, so one file type value goes
    /// with the whole server list in a call.
    /// </summary>
    public class UpdateFileTypeParams : TaskParams
    {
        public string[] ServerName { get; set; }
        public string ProfileLocation { get; set; }
        public string ProfileProgramName { get; set; }
        public Obrotro.XenApp.Commands.XAFileType FileType { get; set; }
    }
    public class GetFolderResults : TaskResults
    {
        public string[] Folders { get; set; }
    }
    public class NewFolderParams : TaskParams
    {
        public string[] Items { get; set; }
        public bool CopyPrivilegesFromParent { get; set; }
    }
    /// <summary>
    /// Used as-is by RemoveFolder and extended by CopyFolderParams and MoveFolderParams, which
    /// inherit Items and add destination paths.
    /// </summary>
    public class FolderItemParams : TaskParams
    {
        public string[] Items { get; set; }
    }
    public class CopyFolderParams : FolderItemParams
    {
        public string ToFolderPath { get; set; }
    }
    /// <summary>
    /// Path and NewName are single strings, so RenameFolder acts on one path per call, unlike the
    /// array-based folder parameters.
    /// </summary>
    public class RenameFolderParams : TaskParams
    {
        public string Path { get; set; }
        public string NewName { get; set; }
    }
    /// <summary>
    /// Input of MoveFolder, MoveApp, MoveServer and MoveWorkerGroup, so one Items list with a
    /// FromFolderPath and ToFolderPath pair serves folder, application, server and worker-group
    /// moves alike.
    /// </summary>
    public class MoveFolderParams : FolderItemParams
    {
        public string ToFolderPath { get; set; }
        public string FromFolderPath { get; set; }
    }
    public class GetFolderParams : TaskParams
    {
        public string[] Path { get; set; }
        /// <summary>
        /// Recurse is a plain bool, so it is false unless set.
        /// </summary>
        public bool Recurse { get; set; }
    }
    public class GetLoadEvaluatorResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XALoadEvaluator[] LoadEvaluators { get; set; }
    }
    public class GetLoadEvaluatorParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XALoadEvaluator[] InputObject { get; set; }
        public string[] Name { get; set; }
        public string[] ServerName { get; set; }
        public string BrowserName { get; set; }
    }
    /// <summary>
    /// Shared by SetLoadEvaluator, NewLoadEvaluator and RemoveLoadEvaluator; RemovedRules names
    /// rule kinds through LoadEvaluatorRuleType next to the single Template.
    /// </summary>
    public class LoadEvaluatorTaskParams : TaskParams
    {
        public string[] Names { get; set; }
        public Obrotro.XenApp.Commands.XALoadEvaluator Template { get; set; }
        public LoadEvaluatorRuleType[] RemovedRules { get; set; }
    }
    /// <summary>
    /// Each member has an explicit value, so reordering the members keeps the stored numbers;
    /// Unknown is 0 and therefore equals default(LoadEvaluatorRuleType), the value of any
    /// unassigned field of this type.
    /// </summary>
    public enum LoadEvaluatorRuleType : int
    {
        Unknown = 0,
        CpuUtilization = 1,
        ContextSwitches = 2,
        MemoryUsage = 3,
        PageFaults = 4,
        Scheduling = 5,
        PageSwaps = 6,
        DiskDataIO = 7,
        DiskOperations = 8,
        IPRange = 9,
        ApplicationUserLoad = 10,
        ServerUserLoad = 11,
        License = 12,
        LoadThrottling = 13,
    }
    /// <summary>
    /// One evaluator Name applies to many TargetNames, and IsTargetApp is a single flag, so every
    /// entry in TargetNames shares one value of it.
    /// </summary>
    public class AttachLoadEvaluatorParams : TaskParams
    {
        public string Name { get; set; }
        public string[] TargetNames { get; set; }
        public bool IsTargetApp { get; set; }
    }
    public class UpdatePrintServerParams : TaskParams
    {
        public string[] ServerName { get; set; }
    }
    public class GetPrinterDriverParams : TaskParams
    {
        public string[] DriverName { get; set; }
        public string[] ServerName { get; set; }
    }
    public class GetPrinterDriverResults : TaskResults
    {
        public string[] Drivers { get; set; }
    }
    /// <summary>
    /// Serves both GetAutoReplicatedPrinterDriver and RemoveAutoReplicatedPrinterDriver; ServerName
    /// is a single string here while DriverName is an array.
    /// </summary>
    public class GetAutoReplicatedPrinterDriverParams : TaskParams
    {
        public string[] DriverName { get; set; }
        public string ServerName { get; set; }
        public Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] InputObject { get; set; }
    }
    public class GetAutoReplicatedPrinterDriverResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] Drivers { get; set; }
    }
    /// <summary>
    /// Driver uses the same XAAutoReplicatedPrinterDriver type that
    /// GetAutoReplicatedPrinterDriverResults.Drivers returns.
    /// </summary>
    public class NewAutoReplicatedPrinterDriverParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] Driver { get; set; }
    }
    /// <summary>
    /// One SourceServerName feeds an array of TargetServerName entries; Overwrite is false unless
    /// set.
    /// </summary>
    public class ReplicatePrinterDriverParams : TaskParams
    {
        public string[] Driver { get; set; }
        public string SourceServerName { get; set; }
        public string[] TargetServerName { get; set; }
        public bool Overwrite { get; set; }
    }
    public class GetServerResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAServer[] Servers { get; set; }
    }
    public class GetProductFeatureResults : TaskResults
    {
        public string[] Features { get; set; }
    }
    /// <summary>
    /// Shared by SetServer, RemoveServer, GetServerLoad, GetMemoryOptimization and GetServerHotfix,
    /// so three reads and two writes take the same Servers, ServerTemplate and Enable fields.
    /// </summary>
    public class ServerTaskParams : TaskParams
    {
        public string[] Servers { get; set; }
        public Obrotro.XenApp.Commands.XAServer ServerTemplate { get; set; }
        public bool Enable { get; set; }
    }
    /// <summary>
    /// OnlineOnly, ExplicitOnly and CommonDataOnly are plain bools that default to false; the name,
    /// folder, zone and other filters are arrays that may each be null.
    /// </summary>
    public class GetServerParams : TaskParams
    {
        public Obrotro.XenApp.Commands.XAServer[] InputServer { get; set; }
        public string[] Name { get; set; }
        public string[] BrowserName { get; set; }
        public string[] FolderPath { get; set; }
        public string[] ZoneName { get; set; }
        public bool OnlineOnly { get; set; }
        public string[] AccountAuthorityName { get; set; }
        public string[] LoadEvaluatorName { get; set; }
        public string[] DriverName { get; set; }
        public string[] WorkerGroupName { get; set; }
        public bool ExplicitOnly { get; set; }
        public bool CommonDataOnly { get; set; }
    }
    public class GetServerLoadResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAServerLoad[] ServerLoads { get; set; }
    }
    public class GetMemoryOptimizationResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAMemoryOptimizationInfo[] MemoryOptimizations { get; set; }
    }
    public class GetServerHotfixResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAServerHotfix[] Hotfixes { get; set; }
    }
    public class GetZoneResults : TaskResults
    {
        public Obrotro.XenApp.Commands.XAZone[] Zones { get; set; }
    }
    public class GetZoneHostResults : TaskResults
    {
        public string[] Hosts { get; set; }
    }
    public class SetServerZoneParams : TaskParams
    {
        public string[] Servers { get; set; }
        public string ZoneName { get; set; }
        /// <summary>
        /// ElectionPreference is nullable, so a zone move can be requested without stating a
        /// preference.
        /// </summary>
        public System.Nullable<Obrotro.XenApp.Commands.ZoneElectionPreference> ElectionPreference { get; set; }
    }
    /// <summary>
    /// Input of both GetZone and GetZoneHosts; ZoneName is a single string that may be null.
    /// </summary>
    public class GetZoneParams : TaskParams
    {
        public string ZoneName { get; set; }
    }
    public interface IAccountTasks
    {
        GetAccountResults GetAccount(GetAccountParams input);
        GetAccountAuthorityResults GetAccountAuthority(GetAccountAuthorityParams input);
    }
    /// <summary>
    /// GetAdministrator returns a typed list; the five write methods return only the shared
    /// TaskResults arrays.
    /// </summary>
    public interface IAdministratorTasks
    {
        GetAdministratorResults GetAdministrator(GetAdministratorParams input);
        TaskResults SetAdministrator(AdministratorTaskParams input);
        TaskResults NewAdministrator(AdministratorTaskParams input);
        TaskResults RemoveAdministrator(AdministratorTaskParams input);
        TaskResults AddAdministratorPrivilege(AdministratorPrivilegeParams input);
        TaskResults RemoveAdministratorPrivilege(AdministratorPrivilegeParams input);
    }
    /// <summary>
    /// GetIcaFile is the only member here with its own parameter type outside the GetAppParams and
    /// AppTaskParams families.
    /// </summary>
    public interface IAppTasks
    {
        GetAppResults GetApp(GetAppParams input);
        GetAppIconResults GetAppIcon(GetAppParams input);
        GetAppReportResults GetAppReport(GetAppParams input);
        TaskResults RemoveApp(AppTaskParams input);
        TaskResults SetApp(AppTaskParams input);
        TaskResults NewApp(AppTaskParams input);
        TaskResults AddAppAccount(AppTaskParams input);
        TaskResults RemoveAppAccount(AppTaskParams input);
        TaskResults AddAppFileType(AppTaskParams input);
        TaskResults RemoveAppFileType(AppTaskParams input);
        TaskResults AddAppServer(AppTaskParams input);
        TaskResults RemoveAppServer(AppTaskParams input);
        TaskResults DuplicateApp(AppTaskParams input);
        GetIcaFileResults GetIcaFile(GetIcaFileParams input);
        TaskResults AddAppWorkerGroup(AppTaskParams input);
        TaskResults RemoveAppWorkerGroup(AppTaskParams input);
    }
    public interface IConfigLogTasks
    {
        GetConfigurationLogResults GetConfigurationLog(GetConfigurationLogParams input);
        TaskResults SetConfigurationLog(SetConfigurationLogParams input);
        TaskResults TestConfigurationLog(ConfigurationLogTaskParams input);
        TaskResults ClearConfigurationLog(ConfigurationLogTaskParams input);
    }
    /// <summary>
    /// IsImaNetInitialized takes no parameter object and returns a bare bool, the only method in
    /// these interfaces whose reply is not a TaskResults.
    /// </summary>
    public interface IFarmTasks
    {
        bool IsImaNetInitialized();
        GetFarmResults GetFarm(GetFarmParams input);
    }
    public interface IFileTypeTasks
    {
        GetFileTypeResults GetFileType(GetFileTypeParams input);
        TaskResults UpdateFileType(UpdateFileTypeParams input);
    }
    /// <summary>
    /// Three of these methods move items other than folders but still take MoveFolderParams.
    /// </summary>
    public interface IFolderTasks
    {
        GetFolderResults GetFolder(GetFolderParams input);
        TaskResults RemoveFolder(FolderItemParams input);
        TaskResults MoveFolder(MoveFolderParams input);
        TaskResults NewFolder(NewFolderParams input);
        TaskResults CopyFolder(CopyFolderParams input);
        TaskResults RenameFolder(RenameFolderParams input);
        TaskResults MoveApp(MoveFolderParams input);
        TaskResults MoveServer(MoveFolderParams input);
        TaskResults MoveWorkerGroup(MoveFolderParams input);
    }
    public interface ILoadEvaluatorTasks
    {
        GetLoadEvaluatorResults GetLoadEvaluator(GetLoadEvaluatorParams input);
        TaskResults SetLoadEvaluator(LoadEvaluatorTaskParams input);
        TaskResults NewLoadEvaluator(LoadEvaluatorTaskParams input);
        TaskResults RemoveLoadEvaluator(LoadEvaluatorTaskParams input);
        TaskResults AttachLoadEvaluator(AttachLoadEvaluatorParams input);
    }
    /// <summary>
    /// GetPolicyFilter and GetPolicyConfiguration are reads that take the same task parameter types
    /// as their matching setters.
    /// </summary>
    public interface IPolicyTasks
    {
        GetPolicyResults GetPolicy(GetPolicyParams input);
        TaskResults RemovePolicy(PolicyTaskParams input);
        TaskResults NewPolicy(PolicyTaskParams input);
        TaskResults SetPolicy(PolicyTaskParams input);
        GetPolicyFilterResults GetPolicyFilter(PolicyFilterTaskParams input);
        TaskResults SetPolicyFilter(PolicyFilterTaskParams input);
        GetPolicyConfigurationResults GetPolicyConfiguration(PolicyConfigurationTaskParams input);
        TaskResults SetPolicyConfiguration(PolicyConfigurationTaskParams input);
        SearchPolicyResults SearchPolicy(SearchPolicyParams input);
        GetPolicyConfigurationResults GetResultantPolicy(GetPolicyParams input);
        TaskResults DuplicatePolicy(PolicyTaskParams input);
    }
    /// <summary>
    /// RemoveAutoReplicatedPrinterDriver takes the get parameter type, so its selection fields
    /// match those of GetAutoReplicatedPrinterDriver.
    /// </summary>
    public interface IPrinterTasks
    {
        TaskResults UpdatePrinterDriver(UpdatePrintServerParams input);
        GetPrinterDriverResults GetPrinterDriver(GetPrinterDriverParams input);
        GetAutoReplicatedPrinterDriverResults GetAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input);
        TaskResults NewAutoReplicatedPrinterDriver(NewAutoReplicatedPrinterDriverParams input);
        TaskResults RemoveAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input);
        TaskResults ReplicatePrinterDriver(ReplicatePrinterDriverParams input);
    }
    /// <summary>
    /// GetServer is the only method here with a dedicated filter type; the other five share
    /// ServerTaskParams.
    /// </summary>
    public interface IServerTasks
    {
        GetServerResults GetServer(GetServerParams input);
        TaskResults SetServer(ServerTaskParams input);
        TaskResults RemoveServer(ServerTaskParams input);
        GetServerLoadResults GetServerLoad(ServerTaskParams input);
        GetMemoryOptimizationResults GetMemoryOptimization(ServerTaskParams input);
        GetServerHotfixResults GetServerHotfix(ServerTaskParams input);
    }
    /// <summary>
    /// ConnectSession, GetClientModule, GetSessionProcess and StopSessionProcess each take their
    /// own parameter type, while DisconnectSession and StopSession share SessionTaskParams.
    /// </summary>
    public interface ISessionTasks
    {
        GetSessionResults GetSession(GetSessionParams input);
        TaskResults ConnectSession(ConnectSessionParams input);
        TaskResults DisconnectSession(SessionTaskParams input);
        TaskResults StopSession(SessionTaskParams input);
        TaskResults SendSessionMessage(SendSessionMessageParams input);
        GetClientModuleResults GetClientModule(GetClientModuleParams input);
        GetSessionProcessResults GetSessionProcess(GetSessionProcessParams input);
        TaskResults StopSessionProcess(StopSessionProcessParams input);
    }
    public interface IStreamingTasks
    {
        GetStreamingSessionResults GetStreamingSession(GetStreamingSessionParams input);
    }
    /// <summary>
    /// Every method except GetWorkerGroup takes WorkerGroupTaskParams.
    /// </summary>
    public interface IWorkerGroupTasks
    {
        GetWorkerGroupResults GetWorkerGroup(GetWorkerGroupParams input);
        TaskResults SetWorkerGroup(WorkerGroupTaskParams input);
        TaskResults NewWorkerGroup(WorkerGroupTaskParams input);
        TaskResults RemoveWorkerGroup(WorkerGroupTaskParams input);
        TaskResults DuplicateWorkerGroup(WorkerGroupTaskParams input);
        TaskResults AddWorkerGroupServer(WorkerGroupTaskParams input);
        TaskResults RemoveWorkerGroupServer(WorkerGroupTaskParams input);
        GetWorkerGroupServerResults GetWorkerGroupServer(WorkerGroupTaskParams input);
    }
    /// <summary>
    /// GetZone and GetZoneHosts share GetZoneParams, while SetServerZone has its own type carrying
    /// a server list.
    /// </summary>
    public interface IZoneTasks
    {
        GetZoneResults GetZone(GetZoneParams input);
        TaskResults SetServerZone(SetServerZoneParams input);
        GetZoneHostResults GetZoneHosts(GetZoneParams input);
    }
}
