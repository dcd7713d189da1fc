using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    // The older copies of these contracts: built from the 050 per-topic files (AdministratorTasks.cs ... ServerTasks.cs).
#if OLDER_050_CONTRACTS
    #region Administrator Data Contracts

    /// <summary>
    /// Get-XAAdministrator task results.
    /// </summary>
    [DataContract]
    public class GetAdministratorResults : TaskResults
    {
        /// <summary>
        /// Null or empty when no administrator matched the query.
        /// </summary>
        [DataMember]
        public XAAdministrator[] Administrators;
    }

    /// <summary>
    /// Get-XAAdministrator task input params.
    /// </summary>
    [DataContract]
    public class GetAdministratorParams : TaskParams
    {
        /// <summary>
        /// Names to look up; when left null, the other filters decide the result set.
        /// </summary>
        [DataMember]
        public string[] AdministratorName;

        [DataMember]
        public string ServerName;

        [DataMember]
        public XAAccount[] Account;

        /// <summary>
        /// Objects from an earlier query, passed back so the same administrators are selected
        /// again.
        /// </summary>
        [DataMember]
        public XAAdministrator[] InputObject;

        /// <summary>
        /// Filter the results to only the supplied folder and its subfolders if "ChildFolders" is set.
        /// </summary>
        [DataMember]
        public string FolderPath;

        /// <summary>
        /// Only has meaning together with FolderPath.
        /// </summary>
        [DataMember]
        public SwitchParameter ChildFolders;
    }

    /// <summary>
    /// One of the task input params for Set-XAAdministrator, New-XAAdministrator, Remove-XAAdministrator.
    /// </summary>
    [DataContract]
    public class AdministratorTaskParams : TaskParams
    {
        [DataMember]
        public XAAdministrator[] InputObject;

        [DataMember]
        public string ServerName;

        [DataMember]
        public string AdministratorName;
    }

    /// <summary>
    /// Add/RemoveAdministratorPrivilege task input params.
    /// </summary>
    [DataContract]
    public class AdministratorPrivilegeParams : TaskParams
    {
        [DataMember]
        public string AdministratorName;

        [DataMember]
        public string[] AdministratorPrivilege;

        [DataMember]
        public XAAdministrator[] InputObject;

        [DataMember]
        public string ServerName;
    }
    #endregion

    #region Application Data Contracts

    /// <summary>
    /// GetApp task results.  
    /// </summary>
    [DataContract]
    public class GetAppResults : TaskResults
    {
        /// <summary>
        /// One report per matching application; at DataLevel 0 only basic data is expected.
        /// </summary>
        [DataMember]
        public XAApplicationReport[] Apps;
    }

    /// <summary>
    /// GetAppIcon task results.
    /// </summary>
    [DataContract]
    public class GetAppIconResults : TaskResults
    {
        /// <summary>
        /// Raw icon bytes exactly as returned by the server; null when there is no icon.
        /// </summary>
        [DataMember]
        public byte[] IconStream;
    }

    /// <summary>
    /// GetAppReport task results.
    /// </summary>
    [DataContract]
    public class GetAppReportResults : TaskResults
    {
        [DataMember]
        public XAAppMonitorReport[] Report;
    }

    /// <summary>
    /// GetIcaFile task results.
    /// </summary>
    [DataContract]
    public class GetIcaFileResults : TaskResults
    {
        [DataMember]
        public string IcaFile;
    }

    /// <summary>
    /// GetApp input params.
    /// </summary>
    [DataContract]
    public class GetAppParams : TaskParams
    {
        [DataMember]
        public string[] ApplicationName;

        [DataMember]
        public string[] ServerName;

        [DataMember]
        public string ClientName;

        [DataMember]
        public XAAccount[] Account;

        /// <summary>
        /// Keys and values are sent through the serializer as object, so every type they hold must
        /// be known to the data contract serializer.
        /// </summary>
        [DataMember]
        public Hashtable MatchFilter;

        /// <summary>
        /// One key list per server filter group.
        /// </summary>
        [DataMember]
        public KeyList<string>[] ServerFilter;

        [DataMember]
        public XAApplicationReport[] InputObject;

        [DataMember]
        public string IconPath;

        [DataMember]
        public string VirtualAddress;

        [DataMember]
        public SwitchParameter BrowserAware;

        [DataMember]
        public SwitchParameter WorkerGroupPreference;

        [DataMember]
        public SwitchParameter LoadBalanced;

        [DataMember]
        public SwitchParameter PreLaunch;

        [DataMember]
        public SwitchParameter Visible; 

        [DataMember]
        public SwitchParameter ValidAccount;

        [DataMember]
        public SwitchParameter UnavailableAccount;

        [DataMember]
        public SwitchParameter GroupMember;

        [DataMember]
        public SwitchParameter InheritedAccount;

        [DataMember]
        public SwitchParameter ExplicitAccount;

        /// <summary>
        /// A plain int here, while GetFolderParams uses the DataLevel type; the two must stay in
        /// step when mapped.
        /// </summary>
        [DataMember]
        public int DataLevel;

        #region GetAppReport filters
        /// <summary>
        /// DateTime default (MinValue) counts as unset; only the GetAppReport operations read it.
        /// </summary>
        [DataMember]
        public DateTime StartTime;

        /// <summary>
        /// Paired with StartTime to bound the report window.
        /// </summary>
        [DataMember]
        public DateTime EndTime;

        [DataMember]
        public SwitchParameter AppSessionDetails;

        [DataMember]
        public SwitchParameter AppIcaSessions;

        [DataMember]
        public SwitchParameter AppLaunchStats;

        [DataMember]
        public SwitchParameter AppUsageSummary;

        [DataMember]
        public SwitchParameter AppCurrentStats;
        #endregion
    }
    #endregion

    #region Application Tasks params

    /// <summary>
    /// One of the input task params for Remove-XAAppication task.
    /// </summary>
    [DataContract]
    public class AppTaskParams : TaskParams
    {
        /// <summary>
        /// When set, it takes the place of Name and ServerName as the selection.
        /// </summary>
        [DataMember]
        public XAApplicationReport[] InputObject;

        [DataMember]
        public string BrowserName;

        [DataMember]
        public string[] ServerName;    

        [DataMember]
        public string[] Name;
    
    }

    /// <summary>
    /// Application task params.
    /// </summary>
    [DataContract]
    public class ApplicationRemoteTaskParams : AppTaskParams
    {
        /// <summary>
        /// Settings source used by copy and new operations; NewAppName names the result.
        /// </summary>
        [DataMember]
        public XAApplicationReport Template;

        [DataMember]
        public string NewAppName;

        [DataMember]
        public XAAccount[] Account;
    }

    /// <summary>
    /// Add-XAAppicationFileType task params.
    /// </summary>
    [DataContract]
    public class ApplicationFileTypeParams : ApplicationRemoteTaskParams
    {
        /// <summary>
        /// File type extensions to add to or remove from the application.
        /// </summary>
        [DataMember]
        public string[] FileType;
    }

    /// <summary>
    /// The GetIcaFile input params.
    /// </summary>
    [DataContract]
    public class GetIcaFileParams : TaskParams
    {
        [DataMember]
        public XAApplicationReport[] InputObject;
    }
    #endregion
    #region ConfigurationLog Data Contracts

    /// <summary>
    /// Get-XAConfigurationLog task results.  
    /// </summary>
    [DataContract]
    public class GetConfigurationLogResults : TaskResults
    {
        /// <summary>
        /// Uses List rather than an array, unlike the other results; callers should not assume
        /// array semantics.
        /// </summary>
        [DataMember]
        public List<XAConfigurationLog> ConfigLogs;
    }

    /// <summary>
    /// GetConfigurationLog input params.
    /// </summary>
    [DataContract]
    public class GetConfigurationLogParams : TaskParams
    {
        /// <summary>
        /// The EndTime parameter is used in conjunction with the StartTime parameter to return the log entries
        /// logged for a given date and time range.
        /// </summary>
        [DataMember]
        public DateTime EndTime;

        /// <summary>
        /// The ServerNames parameter is used to specify the utilization data will be returned for
        /// the server or servers from which the configuration log was created.
        /// </summary>
        [DataMember]
        public string[] ServerNames;

        /// <summary>
        /// The StartTime parameter is used in conjunction with the EndTime parameter to log configuration changes for a given date and time range.
        /// </summary>
        [DataMember]
        public DateTime StartTime;
    }

    /// <summary>
    /// One of the task input params for Test-XAConfigurationLog and Clear-XAConfigurationLog.
    /// </summary>
    [DataContract]
    public class ConfigurationLogTaskParams : TaskParams
    {
        /// <summary>
        /// Given its own name, separate from InputObject used by other parameter classes.
        /// </summary>
        [DataMember]
        public XAConfigurationLog ConfigLogInputObject;

        [DataMember]
        public string ServerName;

    }

    /// <summary>
    /// Set-XAConfigurationLog task input params.
    /// </summary>
    [DataContract]
    public class SetConfigurationLogParams : SetConfigurationLogInputParams
    {
        /// <summary>
        /// Its base class SetConfigurationLogInputParams is not shown here and supplies further
        /// members.
        /// </summary>
        [DataMember]
        public XAConfigurationLog InputObject;

        [DataMember]
        public string ServerName;

        /// <summary>
        /// By default, ConfigurationLogging has a maximum log file size of 10 Meg.  The LogSize
        /// parameter is used to override the default maximum log file size.  (A larger value will
        /// be reflected back into the object you are updating.)
        /// </summary>
        [DataMember]
        public int LogSize;

        /// <summary>
        /// The StorePath parameter is used to override the default folder location for
        /// the local ConfigurationLogging database or to specify an alternative verification
        /// folder path when verification of the digital signature of the local database is enabled.
        /// The path must be a fully-qualified path rather than a UNC path. Use the full pathname
        /// of a folder on the server or a mapped drive letter to the server's C: drive.
        /// (A larger value will be reflected back into the object you are updating.)
        /// </summary>
        [DataMember]
        public string StorePath;

    }
    #endregion

    #region Farm Data Contracts

    /// <summary>
    /// GetFarm results.
    /// </summary>
    [DataContract]
    public class GetFarmResults : TaskResults
    {
        /// <summary>
        /// Filled when a single farm is asked for; Farms holds the list when GetMemberList is set.
        /// </summary>
        [DataMember]
        public XAFarm Farm;

        [DataMember]
        public XAFarm[] Farms;
    }

    /// <summary>
    /// GetFarm input params.
    /// </summary>
    [DataContract]
    public class GetFarmParams : TaskParams
    {
        [DataMember]
        public SwitchParameter Child;

        [DataMember]
        public SwitchParameter Member;

        [DataMember]
        public SwitchParameter Parent;

        [DataMember]
        public SwitchParameter GetMemberList;
    }
    #endregion

    #region FileType Data Contracts

    /// <summary>
    /// GetFileType results.
    /// </summary>
    [DataContract]
    public class GetFileTypeResults : TaskResults
    {
        [DataMember]
        public XAFileType[] FileTypes;
    }

    /// <summary>
    /// GetFileType input params.
    /// </summary>
    [DataContract]
    public class GetFileTypeParams : TaskParams
    {
        [DataMember]
        public string[] ExtensionName;

        [DataMember]
        public string[] ServerName;

        [DataMember]
        public XAFileType[] InputObject;

        /// <summary>
        /// Returns every extension without taking ExtensionName into account.
        /// </summary>
        [DataMember]
        public SwitchParameter GetAllExtensions;

        [DataMember]
        public SwitchParameter IncludeInherited;
    }

    /// <summary>
    /// UpdateFileType input params.
    /// </summary>
    [DataContract]
    public class UpdateFileTypeParams : TaskParams
    {
        [DataMember]
        public string ServerName;

        [DataMember]
        public XAFileType[] InputObject;

        /// <summary>
        /// Each table maps a file type to its value; the entries are serialized as object.
        /// </summary>
        [DataMember]
        public Hashtable CommandLocations;

        [DataMember]
        public Hashtable Titles;
    }
    #endregion

    #region Folder Data Contracts

    /// <summary>
    /// GetFolder results.
    /// </summary>
    [DataContract]
    public class GetFolderResults : TaskResults
    {
        [DataMember]
        public XAFolderView[] Folders;
    }

    /// <summary>
    /// GetFolders input params.
    /// </summary>
    [DataContract]
    public class GetFolderParams : TaskParams
    {
        [DataMember]
        public string ApplicationName;

        [DataMember]
        public string BrowserName;

        /// <summary>
        /// Controls how much folder detail is returned.
        /// </summary>
        [DataMember]
        public DataLevel DataLevel;

        [DataMember]
        public string FolderPath;

        [DataMember]
        public XAFolderView[] InputObject;

        [DataMember]
        public SwitchParameter ChildFolders;

        [DataMember]
        public SwitchParameter IsFolder;
    }

    /// <summary>
    /// One of the Folder parameters.
    /// </summary>
    [DataContract]
    public class FolderItemParams : TaskParams
    {
        /// <summary>
        /// Maps items to their item types so that mixed items can be removed in one call.
        /// </summary>
        [DataMember]
        public Hashtable TypeOfItem;
    }

    /// <summary>
    /// Move-XAFolder input params.
    /// </summary>
    [DataContract]
    public class MoveFolderParams : TaskParams
    {
        [DataMember]
        public XAFolderView[] InputObject;

        /// <summary>
        /// An absolute folder path in the farm.
        /// </summary>
        [DataMember]
        public string DestinationFolder;
    }

    /// <summary>
    /// New-XAFolder input params.
    /// </summary>
    [DataContract]
    public class NewFolderParams : TaskParams
    {
        [DataMember]
        public string Name;

        [DataMember]
        public string Path;
    }

    /// <summary>
    /// Copy-XAFolderContent input params.
    /// </summary>
    [DataContract]
    public class CopyFolderParams : TaskParams
    {
        [DataMember]
        public XAFolderView[] InputObject;

        [DataMember]
        public string Path;

        /// <summary>
        /// When true the source is removed after the copy, which makes this a move.
        /// </summary>
        [DataMember]
        public bool Delete;

        /// <summary>
        /// When true, existing items at the target are replaced.
        /// </summary>
        [DataMember]
        public bool Overwrite;
    }

    /// <summary>
    /// Move the supplied folder to the indicated new absolute path.
    /// </summary>
    [DataContract]
    public class RenameFolderParams : TaskParams
    {
        [DataMember]
        public XAFolderView[] InputObject;

        /// <summary>
        /// The new absolute path; renaming is done as a move.
        /// </summary>
        [DataMember]
        public string Path;
    }
    #endregion

#endif
    #region Load Evaluator Data Contracts

#if OLDER_050_CONTRACTS
    /// <summary>
    /// Get-XALoadEvaluator results.  
    /// </summary>
    [DataContract]
    public class GetLoadEvaluatorResults : TaskResults
    {
        [DataMember]
        public XALoadEvaluatorView[] LoadEvaluators;
    }

#endif
    /// <summary>
    /// This enumeration defines the types of load evaluation rules that may be
    /// added to a load evaluator. Each of these maps to a specific class implementing
    /// an 'I...Rule' interface. See IServerLoadDefaultRule and IServerLoadEvaluator()
    /// for more details.
    /// </summary>
    public enum LoadEvaluatorRuleType
    {
        /// <summary>
        /// Default value for an unset rule type; a rule of this type should not be sent.
        /// </summary>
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
        /// <summary>
        /// The numbers are carried on the wire and must match the server side.
        /// </summary>
        LoadThrottling = 13,
    }

#if OLDER_050_CONTRACTS
    /// <summary>
    /// GetLoadEvaluator input params.
    /// </summary>
    [DataContract]
    public class GetLoadEvaluatorParams : TaskParams
    {
        [DataMember]
        public string LoadEvalName;

        [DataMember]
        public XALoadEvaluatorView[] InputObject;

        /// <summary>
        /// Names of the detail parts to include in the results.
        /// </summary>
        [DataMember]
        public string[] Detail;
    }

    /// <summary>
    /// One of the Load Evaluator task params for Set-XALoadEvaluator, New-XALoadEvaluator, Remove-XALoadEvaluator.
    /// </summary>
    [DataContract]
    public class LoadEvaluatorTaskParams : TaskParams
    {
        /// <summary>
        /// The method of this rule.
        /// </summary>
        [DataMember]
        public LoadEvaluatorRuleType RuleType;

        /// <summary>
        /// Value, Offset and Duration apply only to the counter-based rule types; unused fields
        /// stay at 0.
        /// </summary>
        [DataMember]
        public int Value;

        [DataMember]
        public int Offset;

        [DataMember]
        public int OffsetDataPointCount;

        [DataMember]
        public int OffsetTarget;

        [DataMember]
        public SwitchParameter OffsetTargetCritical;

        [DataMember]
        public SwitchParameter Disabled;

        [DataMember]
        public int Duration;

        [DataMember]
        public int DurationDataPointCount;

        [DataMember]
        public int DurationDataPointsRequired;

        [DataMember]
        public int DurationTarget;

        [DataMember]
        public SwitchParameter DurationTargetCritical;

        /// <summary>
        /// Only used by rules that contact a worker.
        /// </summary>
        [DataMember]
        public string DRAContactWorker;

        /// <summary>
        /// These pool and memory limits apply to the memory rule type.
        /// </summary>
        [DataMember]
        public int PagedPoolLimit;
        [DataMember]
        public int NonPagedPoolLimit;
        [DataMember]
        public int MemoryLimit;

        /// <summary>
        /// Only the block that matches RuleType is read; the others stay null.
        /// </summary>
        [DataMember]
        public IPRangeEvaluatorRuleParameters IpRangeParams;
        [DataMember]
        public ApplicationUserLoadEvaluatorRuleParameters AppUserParams;
        [DataMember]
        public ServerUserLoadEvaluatorRuleParameters ServerUserParams;
        [DataMember]
        public LicenseLoadEvaluatorParameters LicenseParams;
        [DataMember]
        public LoadThrottlingParameters LoadThrottlingParams;

        /// <summary>
        /// These threshold fields are kept as strings, not numbers; the receiver parses them.
        /// </summary>
        [DataMember]
        public string DataPointsRequired;

        [DataMember]
        public string SessionHighCritical;

        [DataMember]
        public string SessionHigh;

        [DataMember]
        public string SessionLow;

        [DataMember]
        public string DataPointCount;
    }

    /// <summary>
    /// A SOAP-enabled version of IPRangeEvaluatorRuleParameters, the parameter class for 
    /// the IPRange evaluator rule.
    /// </summary>
    [DataContract]
    public class IPRangeEvaluatorRuleParameters
    {
        /// <summary>
        /// Whether to use the client IP address for the rule evaluation.
        /// </summary>
        [DataMember]
        public SwitchParameter UseClientIP;

        /// <summary>
        /// Whether to use the network IP address for the rule evaluation.
        /// </summary>
        [DataMember]
        public SwitchParameter UseNetworkIP;

        /// <summary>
        /// The matching IP range.
        /// </summary>
        [DataMember]
        public IPAddressRange IPRange;

        /// <summary>
        /// The matching subnet.
        /// </summary>
        [DataMember]
        public IPAddressSubnet IPSubnet;
    }

    /// <summary>
    /// A SOAP-enabled object for ApplicationUserLoadEvaluatorRuleParameters, the parameter 
    /// class for the ApplicationUserLoad evaluator rule. An empty parameter class.
    /// </summary>
    [DataContract]
    public class ApplicationUserLoadEvaluatorRuleParameters
    {
    }

    /// <summary>
    /// A SOAP-enabled object for ServerUserLoadEvaluatorRuleParameters, the ServerUserLoad evaluator rule 
    /// class. An empty parameter class.
    /// </summary>
    [DataContract]
    public class ServerUserLoadEvaluatorRuleParameters
    {
    }

    /// <summary>
    /// A SOAP-enabled object for LicenseLoadEvaluatorParameters, the parameter class for the
    /// License evaluator rule.
    /// </summary>
    [DataContract]
    public class LicenseLoadEvaluatorParameters
    {
        /// <summary>
        /// A PooledLicense refers to the number of users who are permitted to have
        /// a session on a given server at a time, up to the given number.
        /// </summary>
        [DataMember]
        public int PooledLicense;

        /// <summary>
        /// A ConcurrentLicense refers to the number of connections that are permitted in 
        /// a specified period of time, up to a maximum possible. 
        /// 
        /// Every connection or reconnection counts as a use of a license during the specified period, as well as a logon.
        /// 
        /// The length of the interval affects how invalid licenses are managed.
        /// For example, if a concurrent license interval is set to 15 minutes, then an invalid license that is attempted
        /// to be used will not be allowed during that 15-minute period. Setting the interval to a lower value means that
        /// it is more likely that a license server will occasionally refuse a connection because a license was in-use.
        /// Setting the interval to too high a value will cause a license to be unavailable too long before it may be used again.
        /// </summary>
        [DataMember]
        public int ConcurrentLicense;
    }

    /// <summary>
    /// A SOAP-enabled object for LoadThrottlingParameters, the parameter class for the
    /// load throttling rule.
    /// </summary>
    [DataContract]
    public class LoadThrottlingParameters
    {
        /// <summary>
        /// Specifies the maximum number of logons permitted in the specified interval.
        /// </summary>
        [DataMember]
        public int IcaUnit;

        /// <summary>
        /// Specifies the interval (in seconds) at which LogonsAllowed logons are permitted.
        /// </summary>
        [DataMember]
        public int IcaInterval;
    }
#endif
    #endregion

#if OLDER_050_CONTRACTS
    #region Policy Data Contracts
    /// <summary>
    /// GetPolicy results.
    /// </summary>
    [DataContract]
    public class GetPolicyResults : TaskResults
    {
        /// <summary>
        /// Null or empty when no policy matched.
        /// </summary>
        [DataMember]
        public XAPolicyData[] Policy;
    }

    /// <summary>
    /// GetPolicyFilter results.
    /// </summary>
    [DataContract]
    public class GetPolicyFilterResults : TaskResults
    {
        [DataMember]
        public XAPolicyFilter[] PolicyFilter;
    }

    /// <summary>
    /// GetPolicyConfiguration results.
    /// </summary>
    [DataContract]
    public class GetPolicyConfigurationResults : TaskResults
    {
        /// <summary>
        /// Each entry is a setting/value pair formatted as one string.
        /// </summary>
        [DataMember]
        public string[] PolicyConfiguration;
    }

    /// <summary>
    /// GetPolicy input params.
    /// </summary>
    [DataContract]
    public class GetPolicyParams : TaskParams
    {
        [DataMember]
        public string[] PolicyName;
        [DataMember]
        public XAPolicyData[] InputObject;
        /// <summary>
        /// Restricts the results to enabled policies.
        /// </summary>
        [DataMember]
        public SwitchParameter ActiveOnly;
    }

    /// <summary>
    /// One of the Policy task params for Remove, Set and New policy tasks.
    /// </summary>
    [DataContract]
    public class PolicyTaskParams : TaskParams
    {
        [DataMember]
        public string ServerName;
        /// <summary>
        /// Name of the policy used as the source for the duplicate operation.
        /// </summary>
        [DataMember]
        public string Template;
        [DataMember]
        public XAPolicyData[] InputObject;
        [DataMember]
        public string[] PolicyName;
        [DataMember]
        public SwitchParameter Enabled;
    }

    /// <summary>
    /// One of the Policy task params for setting the policy filter.
    /// </summary>
    [DataContract]
    public class PolicyFilterTaskParams : TaskParams
    {
        [DataMember]
        public XAPolicyFilter[] InputObject;
        [DataMember]
        public XAAccount Account;
        [DataMember]
        public XAServer Server;
        [DataMember]
        public XAApplication Application;
    }

    /// <summary>
    /// One of the Policy task params for getting and setting the policy configuration.
    /// </summary>
    [DataContract]
    public class PolicyConfigurationTaskParams : TaskParams
    {
        [DataMember]
        public XAPolicyData[] InputObject;
        /// <summary>
        /// Settings to apply, keyed by name; values are serialized as object.
        /// </summary>
        [DataMember]
        public Hashtable Configuration;
        [DataMember]
        public SwitchParameter AllSettings;
    }

    /// <summary>
    /// One of the Policy task param for searching a policy.
    /// </summary>
    [DataContract]
    public class SearchPolicyParams
    {
        /// <summary>
        /// Not a TaskParams subclass, unlike the other inputs; it is passed straight to
        /// SearchPolicy.
        /// </summary>
        [DataMember]
        public string ServerName;
        [DataMember]
        public string ClientName;
        [DataMember]
        public string ClientIPAddress;
        /// <summary>
        /// Several client versions may be matched at once.
        /// </summary>
        [DataMember]
        public string[] ClientVersion;
        [DataMember]
        public XAAccount Account;
        [DataMember]
        public string ApplicationName;
        [DataMember]
        public XAServer Server;
        [DataMember]
        public IPAddressRange ServerIPRange;
    }

    /// <summary>
    /// One of the Policy task param for search policy results.
    /// </summary>
    [DataContract]
    public class SearchPolicyResults : TaskResults
    {
        [DataMember]
        public string[] PolicyName;
        [DataMember]
        public XAPolicyData[] PolicyInputObject;
    }
    #endregion

    #region Printer Data Contracts

    /// <summary>
    /// Input for UpdatePrinterDriver; names the print server to refresh the drivers from.
    /// </summary>
    [DataContract]
    public class UpdatePrintServerParams : TaskParams
    {
        [DataMember]
        public string Server;
    }

    /// <summary>
    /// The switches pick which driver list to return: all, current, or replacement.
    /// </summary>
    [DataContract]
    public class GetPrinterDriverParams : TaskParams
    {
        [DataMember]
        public SwitchParameter All;
        [DataMember]
        public SwitchParameter Current;
        [DataMember]
        public SwitchParameter Replacement;
    }

    [DataContract]
    public class GetPrinterDriverResults : TaskResults
    {
        [DataMember]
        public XAPrinterDriver[] PrinterDrivers;
    }

    /// <summary>
    /// Also used as the input to RemoveAutoReplicatedPrinterDriver.
    /// </summary>
    [DataContract]
    public class GetAutoReplicatedPrinterDriverParams : TaskParams
    {
        [DataMember]
        public string Name;
        [DataMember]
        public XAPrinterDriver[] InputObject;
    }

    [DataContract]
    public class GetAutoReplicatedPrinterDriverResults : TaskResults
    {
        [DataMember]
        public XAPrinterDriver[] PrinterDrivers;
    }

    /// <summary>
    /// Name is the entry to create; DriverName is the driver it points at.
    /// </summary>
    [DataContract]
    public class NewAutoReplicatedPrinterDriverParams : TaskParams
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string DriverName;
    }

    /// <summary>
    /// Copies drivers from SourceServer to each server in DestinationServer.
    /// </summary>
    [DataContract]
    public class ReplicatePrinterDriverParams : TaskParams
    {
        [DataMember]
        public XAPrinterDriver[] InputObject;
        [DataMember]
        public string SourceServer;
        [DataMember]
        public string[] DestinationServer;
        /// <summary>
        /// Credentials travel inside the message, so they are exposed to whatever binding carries
        /// it.
        /// </summary>
        [DataMember]
        public ObrotroCredential Credential;
        /// <summary>
        /// When set, drivers with the same name on the destination are replaced.
        /// </summary>
        [DataMember]
        public SwitchParameter ReplaceIfConflict;
        [DataMember]
        public string DestinationPath;
    }
    #endregion

    #region Server Data Contracts

    /// <summary>
    /// GetServer results.
    /// </summary>
    [DataContract]
    public class GetServerResults : TaskResults
    {
        [DataMember]
        public XAServer[] Servers;
    }

    /// <summary>
    /// GetMemoryOptimization results.  
    /// </summary>
    [DataContract]
    public class GetMemoryOptimizationResults : TaskResults
    {
        [DataMember]
        public XAMemoryOptimizationLog[] MemoryOptimizationLog;

        [DataMember]
        public XAServerMemoryOptimizationSchedule[] MemoryOptimizationSchedule;
    }

    /// <summary>
    /// Get-XAServerHotfix returns this.
    /// </summary>
    [DataContract]
    public class GetServerHotfixResults : TaskResults
    {
        [DataMember]
        public XASpecialFolder[] StartMenuFolders;

        [DataMember]
        public string WebIcaInstallFolder;

        [DataMember]
        public string[] WebIcaSoftwareUpdateFolders;

        /// <summary>
        /// Settings are returned as strings and hashtables taken from each component's
        /// configuration.
        /// </summary>
        [DataMember]
        public string PnAgentHosted;

        [DataMember]
        public string WebConfigFolder;

        [DataMember]
        public string JavaFolder;

        [DataMember]
        public string AccServerId;

        /// <summary>
        /// Keys and values are serialized as object.
        /// </summary>
        [DataMember]
        public Hashtable LpsSettingsHash;

        [DataMember]
        public Hashtable ZoneDataCollectorSettings;

        [DataMember]
        public Hashtable MpsSettingsHash;

        [DataMember]
        public Hashtable ImaSettingsHash;

        [DataMember]
        public Hashtable WpaSettingsHash;
    }

    /// <summary>
    /// One of the Server parameters for Set, Remove Server commands.
    /// </summary>
    [DataContract]
    public class ServerTaskParams : TaskParams
    {
        /// <summary>
        /// Output object(s) from a run of Get-XAServer.
        /// </summary>
        [DataMember]
        public XAServer[] ServerObject;

        /// <summary>
        /// Used when ServerObject is null.
        /// </summary>
        [DataMember]
        public string ServerName;

    }
    #endregion
#endif

    #region Session Data Contracts

    /// <summary>
    /// GetClientModule input params.
    /// </summary>
    [DataContract]
    public class GetClientModuleParams : TaskParams
    {
        /// <summary>
        /// Members from here on are auto-properties; DataContract serializes their generated
        /// backing through the property.
        /// </summary>
        [DataMember]
        public string ServerName { get; set; }
            
        /// <summary>
        /// An int rather than nullable, so 0 cannot be told apart from unset.
        /// </summary>
        [DataMember]
        public int SessionId { get; set; }
     
        [DataMember]
        public string ClientName { get; set; }

        [DataMember]
        public string UserName { get; set; }
     
        [DataMember]
        public XASession[] InputObject { get; set; }

    }

    /// <summary>
    /// GetClientModule results.
    /// </summary>
    [DataContract]
    public class GetClientModuleResults : TaskResults
    {
        [DataMember]
        public XAClientModule[] Modules { get; set; }
    }

    /// <summary>
    /// GetSessionProcess input params.
    /// </summary>
    [DataContract]
    public class GetSessionProcessParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset means no session filter, which differs from session 0.
        /// </summary>
        [DataMember]
        public System.Nullable<int> SessionId { get; set; }

        /// <summary>
        /// Null means every process in the session.
        /// </summary>
        [DataMember]
        public int[] ProcessId { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }
    }

    /// <summary>
    /// GetSessionProcess results.
    /// </summary>
    [DataContract]
    public class GetSessionProcessResults : TaskResults
    {
        [DataMember]
        public XASessionProcess[] Processes { get; set; }
    }

    /// <summary>
    /// StopSessionProcess input params.
    /// </summary>
    [DataContract]
    public class StopSessionProcessParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }
        
        [DataMember]
        public int[] ProcessId { get; set; }
        
        [DataMember]
        public int SessionId { get; set; }
        
        /// <summary>
        /// When set, it selects the processes directly, in place of the ids.
        /// </summary>
        [DataMember]
        public XASessionProcess[] InputObject { get; set; }

    }
    #endregion

    #region StreamingApp Data Contracts
    /// <summary>
    /// Input for reading the counters of one session.
    /// </summary>
    [DataContract]
    public class GetSessionCounterParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public int SessionId { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }
    }

    /// <summary>
    /// Input for setting a session's bandwidth cap.
    /// </summary>
    [DataContract]
    public class SetSessionCounterParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public int SessionId { get; set; }

        /// <summary>
        /// The value is applied as given; no unit conversion is done here.
        /// </summary>
        [DataMember]
        public long BandwidthCap { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }
    }

    /// <summary>
    /// GetProfileApp input params.
    /// </summary>
    [DataContract]
    public class GetProfileAppParams : TaskParams
    {
        [DataMember]
        public string[] ProfileLocation { get; set; }
    }

    /// <summary>
    /// GetStreamingSession input params.
    /// </summary>
    [DataContract]
    public class GetStreamingSessionParams : TaskParams
    {
        [DataMember]
        public string[] ServerName { get; set; }

        [DataMember]
        public string[] BrowserName { get; set; }

        [DataMember]
        public XAStreamingSession[] InputSession { get; set; }
    }

    /// <summary>
    /// GetStreamingSessionResults results.
    /// </summary>
    [DataContract]
    public class GetStreamingSessionResults : TaskResults
    {
        [DataMember]
        public XAStreamingSession[] Sessions { get; set; }
    }
    #endregion

    #region Session Data Contracts

    /// <summary>
    /// GetSession results.
    /// </summary>
    [DataContract]
    public class GetSessionResults : TaskResults
    {
        [DataMember]
        public XASession[] Sessions { get; set; }
    }

    /// <summary>
    /// GetSession input params.
    /// </summary>
    [DataContract]
    public class GetSessionParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        /// <summary>
        /// Null means all sessions on the server.
        /// </summary>
        [DataMember]
        public int[] SessionId { get; set; }

        [DataMember]
        public string BrowserName { get; set; }

        [DataMember]
        public XAAccount[] Account { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }

        /// <summary>
        /// Same int-based detail level as GetAppParams.
        /// </summary>
        [DataMember]
        public int DataLevel { get; set; }

        /// <summary>
        /// When true, only sessions on the local host are queried.
        /// </summary>
        [DataMember]
        public bool LocalhostOnly { get; set; }
    }

    /// <summary>
    /// One of the task input params for Disconnect-XASession and Stop-XASession.
    /// </summary>
    [DataContract]
    public class SessionTaskParams : TaskParams
    {
        [DataMember]
        public XASession[] Sessions { get; set; }
    }

    /// <summary>
    /// SendSessionMessage input params.
    /// </summary>
    [DataContract]
    public class SendSessionMessageParams : SessionTaskParams
    {
        [DataMember]
        public string MessageTitle { get; set; }

        [DataMember]
        public string MessageBody { get; set; }

        [DataMember]
        public MessageBoxIcon MessageBoxIcon { get; set; }

        /// <summary>
        /// Timeout for the message box; 0 is passed through unchanged.
        /// </summary>
        [DataMember]
        public int Timeout { get; set; }
    }

    /// <summary>
    /// ConnectSession input params. 
    /// All input parameters of Connect-XASession mapped as follows: Server -> ServerName, TargetServer -> TargetServerName,
    /// SourceId -> SourceSessionId, TargetId -> TargetSessionId, VerboseMessage -> Verbose, CacheReadPolicy ->
    /// ClientCachePolicy, ProfileStoragePolicy -> PersonalAppDataPolicy, PersonalSettingStoragePolicy ->
    /// PersonalSettingDataPolicy.
    /// </summary>
    [DataContract]
    public class ConnectSessionParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        /// <summary>
        /// Nullable so that the source session can be left out when shadowing.
        /// </summary>
        [DataMember]
        public System.Nullable<int> SourceSessionId { get; set; }

        [DataMember]
        public System.Nullable<int> TargetSessionId { get; set; }

        [DataMember]
        public string ClientName { get; set; }

        /// <summary>
        /// Credentials are carried in the message body.
        /// </summary>
        [DataMember]
        public ObrotroCredential Credential { get; set; }

        /// <summary>
        /// When true, the call returns only after the connection has finished.
        /// </summary>
        [DataMember]
        public bool Wait { get; set; }
    }

    /// <summary>
    /// GetSessionProfile input params.
    /// </summary>
    [DataContract]
    public class GetSessionProfileParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public int SessionId { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }
    }

    // Built from 052's GetSessionPrinterTask.cs.
#if OLDER_050_CONTRACTS
    /// <summary>
    /// GetSessionPrinter input params.
    /// </summary>
    [DataContract]
    public class GetSessionPrinterParams : TaskParams
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public int SessionId { get; set; }

        [DataMember]
        public XASession[] InputObject { get; set; }
    }

    /// <summary>
    /// GetSessionPrinter results.  
    /// </summary>
    [DataContract]
    public class GetSessionPrinterResults : TaskResults
    {
        [DataMember]
        public XASessionPrinter[] Printers { get; set; }
    }
#endif

    /// <summary>
    /// SessionProfile results.
    /// </summary>
    [DataContract]
    public class GetSessionProfileResults : TaskResults
    {
        [DataMember]
        public XASessionProfile[] Profile { get; set; }
    }
    #endregion

    #region Worker Group Data Contracts

    /// <summary>
    /// GetWorkerGroup results.
    /// </summary>
    [DataContract]
    public class GetWorkerGroupResults : TaskResults
    {
        [DataMember]
        public XAWorkerGroup[] WorkerGroups { get; set; }
    }

    /// <summary>
    /// GetWorkerGroup input params.
    /// </summary>
    [DataContract]
    public class GetWorkerGroupParams : TaskParams
    {
        [DataMember]
        public XAWorkerGroup[] InputObject { get; set; }

        [DataMember]
        public string[] Name { get; set; }

        /// <summary>
        /// Id values are strings, not numbers.
        /// </summary>
        [DataMember]
        public string[] Id { get; set; }

        [DataMember]
        public string[] BrowserName { get; set; }

        [DataMember]
        public string[] ServerName { get; set; }

        /// <summary>
        /// When true, only explicit membership is returned and inherited membership is left out.
        /// </summary>
        [DataMember]
        public bool ExplicitOnly { get; set; }

        [DataMember]
        public string[] FolderPath { get; set; }
    }

    /// <summary>
    /// One input task params for Set-XAWorkerGroup, Remove-XAWorkerGroup, New-XAWorkerGroup.
    /// </summary>
    [DataContract]
    public class WorkerGroupTaskParams : TaskParams
    {
        [DataMember]
        public string[] Names { get; set; }

        [DataMember]
        public XAWorkerGroup Template { get; set; }

        /// <summary>
        /// Lets the server go ahead despite conflicts or confirmations.
        /// </summary>
        [DataMember]
        public bool Force { get; set; }

        [DataMember]
        public ObrotroCredential Credential { get; set; }
    }

    /// <summary>
    /// Get-XAWorkerGroupServer results.
    /// </summary>
    [DataContract]
    public class GetWorkerGroupServerResults : TaskResults
    {
       [DataMember]
       public XAWorkerGroupServer[] WorkerGroupServers { get; set; }
    }
    #endregion

    #region Zone Data Contracts

    /// <summary>
    /// GetZone results.
    /// </summary>
    [DataContract]
    public class GetZoneResults : TaskResults
    {
        [DataMember]
        public XAZone[] Zones { get; set; }
    }

    /// <summary>
    /// Host names of the zones, returned as plain strings.
    /// </summary>
    [DataContract]
    public class GetZoneHostResults : TaskResults
    {
        [DataMember]
        public string[] Hosts { get; set; }
    }

    /// <summary>
    /// SetServerZone input params.
    /// </summary>
    [DataContract]
    public class SetServerZoneParams : TaskParams
    {
        [DataMember]
        public string[] Servers { get; set; }

        [DataMember]
        public string ZoneName { get; set; }

        /// <summary>
        /// Nullable; when null the election preference is left unchanged.
        /// </summary>
        [DataMember]
        public System.Nullable<ZoneElectionPreference> ElectionPreference { get; set; }

        [DataMember]
        public bool Force { get; set; }
    }

    /// <summary>
    /// GetZone input params.
    /// </summary>
    [DataContract]
    public class GetZoneParams : TaskParams
    {
        [DataMember]
        public string ZoneName { get; set; }
    }
    #endregion
}
