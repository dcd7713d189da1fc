/*
 * Defines PowerShell cmdlets that edit load-balancing policies, their configuration and their
 * filters, and that create, rename, move, remove and list worker groups or fetch application
 * reports. Most parameters read and write straight through to a state object owned by a base
 * class, such as Policy, WorkerGroup, Input or InputParams, or to a private template object. The
 * classes that override ProcessRecordInternal all follow one path. They collect the targets
 * through an enumerating helper and return early when none remain. They then call one task method
 * on a service obtained with GetService and pass ErrorItems to CheckImaError. When PassThru is
 * set, they write the affected items again, matched by the names in PassthruItems. The "ByName"
 * and "ByObject" parameter sets choose whether targets come from name strings or from piped
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Declares no processing method of its own; each parameter only maps onto inherited members
    /// (InputName, InputPolicy, Policy, InputPassThru), so the update is driven by
    /// SetPolicyCmdletBase from that state.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XALoadBalancingPolicy", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAPolicy))]
    public class SetPolicyCmdlet : SetPolicyCmdletBase
    {
        /// <summary>
        /// Mandatory only in the ByName set; the Name alias plus ValueFromPipelineByPropertyName
        /// lets a piped object carrying a Name property bind here, and ValidateNotNullOrEmpty
        /// rejects a null or empty array before the setter runs.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true,
                   ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return InputName; }
            set { InputName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return InputPolicy; }
            set { InputPolicy = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            // Writes straight into the inherited Policy object, so this value travels with it
            // rather than being stored on the cmdlet.
            get { return Policy.Description; }
            set { Policy.Description = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            // The nullable types let an unbound Enabled or Priority stay null, which is distinct
            // from false or 0.
            get { return Policy.Enabled; }
            set { Policy.Enabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? Priority
        {
            get { return Policy.Priority; }
            set { Policy.Priority = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }

    /// <summary>
    /// Inherits target resolution from GetPolicyCmdletBase through Input, while the settings to
    /// apply collect in TemplateConfiguration and are sent once per record to
    /// IPolicyTasks.SetPolicyConfiguration.
    /// </summary>
    [Cmdlet("Set", "XALoadBalancingPolicyConfiguration", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAPolicyConfiguration))]
    public class SetPolicyConfigurationCmdlet : GetPolicyCmdletBase
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true,
                   ParameterSetName = "ByName")]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// Holds every setting bound from parameters and is passed as Template for all target
        /// policies; because one cmdlet instance serves every pipeline record, a value bound for
        /// one record stays here for later records unless it is rebound.
        /// </summary>
        private XAPolicyConfiguration TemplateConfiguration = new XAPolicyConfiguration();

        
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public PolicyConfigurationState? WorkerGroupPreferenceAndFailoverState
        {
            get { return TemplateConfiguration.WorkerGroupPreferenceAndFailoverState; }
            set { TemplateConfiguration.WorkerGroupPreferenceAndFailoverState = value; }
        }

        /// <summary>
        /// Each entry must split on '=' into exactly two parts, which ValidatePreference checks
        /// before any service call.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] WorkerGroupPreferences
        {
            get { return TemplateConfiguration.WorkerGroupPreferences; }
            set { TemplateConfiguration.WorkerGroupPreferences = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public PolicyConfigurationState? StreamingDeliveryProtocolState
        {
            get { return TemplateConfiguration.StreamingDeliveryProtocolState; }
            set { TemplateConfiguration.StreamingDeliveryProtocolState = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public StreamingDeliveryOption? StreamingDeliveryOption
        {
            get { return TemplateConfiguration.StreamingDeliveryOption; }
            set { TemplateConfiguration.StreamingDeliveryOption = value; }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Validation runs first so that a malformed preference stops the record before any target
        /// is enumerated or any change is attempted.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            if (!ValidatePreference())
                return;

            var service = GetService<IPolicyTasks>();
            // ToArray runs the enumeration once, so the Length check and the service call see the
            // same names.
            var parms = new PolicyConfigurationTaskParams
            {
                ParameterSetName = ParameterSetName,
                Names = EnumShouldProcessPolicies().ToArray(),
                Template = TemplateConfiguration,
            };
            // Nothing matched or confirmed, so the service is not called and nothing is written.
            if (parms.Names.Length == 0)
                return;

            TaskResults results = service.SetPolicyConfiguration(parms);

            // Errors are reported before PassThru output, and only the names listed in
            // PassthruItems are re-read afterwards.
            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                // Re-reads the updated configuration through the static helper on
                // GetPolicyConfigurationCmdlet, with this cmdlet as context; the true argument
                // writes each result as a separate pipeline object.
                WriteObject(GetPolicyConfigurationCmdlet.GetPolicyConfigurationByName(results.PassthruItems, service, this), true);
            }
        }


        /// <summary>
        /// Returns true when no preferences were given; otherwise it checks each entry's shape
        /// only, not whether the worker group it names exists.
        /// </summary>
        private bool ValidatePreference()
        {
            if(WorkerGroupPreferences == null)
            {
                return true;
            }

            foreach (string preference in WorkerGroupPreferences)
            {
                // Splitting "WG1=2" gives two parts and passes, while "WG1" gives one and "a=b=c"
                // gives three, and both of those fail; "WG1=" also passes because Split keeps the
                // empty trailing part.
                string[] values = preference.Split(new char[] { '=' });
                if (values.Length != 2)
                {
                    ThrowArgumentError(LocalizedStrings.ErrorInvalidPreferenceEntry(preference), "ValidatePreference", preference);
                    // The false return makes ProcessRecordInternal stop even if ThrowArgumentError
                    // returns instead of throwing.
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Uses the same target-resolution and PassThru pattern as SetPolicyConfigurationCmdlet, but
    /// collects filter settings in TemplateFilter and sends them to IPolicyTasks.SetPolicyFilter.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XALoadBalancingPolicyFilter", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAPolicyFilter))]
    public class SetPolicyFilterCmdlet : GetPolicyCmdletBase
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true,
                   ParameterSetName = "ByName")]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// Receives every filter parameter and is sent as Template for all target policies; as with
        /// the configuration template, values persist across pipeline records unless rebound.
        /// </summary>
        private XAPolicyFilter TemplateFilter = new XAPolicyFilter();


        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccessControlEnabled
        {
            get { return TemplateFilter.AccessControlEnabled; }
            set { TemplateFilter.AccessControlEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AllowConnectionsThroughAccessGateway
        {
            get { return TemplateFilter.AllowConnectionsThroughAccessGateway; }
            set { TemplateFilter.AllowConnectionsThroughAccessGateway = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AllowOtherConnections
        {
            get { return TemplateFilter.AllowOtherConnections; }
            set { TemplateFilter.AllowOtherConnections = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AccessSessionConditions
        {
            get { return TemplateFilter.AccessSessionConditions; }
            set { TemplateFilter.AccessSessionConditions = value; }
        }


        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ClientIPAddressEnabled
        {
            get { return TemplateFilter.ClientIPAddressEnabled; }
            set { TemplateFilter.ClientIPAddressEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ApplyToAllClientIPAddresses
        {
            get { return TemplateFilter.ApplyToAllClientIPAddresses; }
            set { TemplateFilter.ApplyToAllClientIPAddresses = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AllowedIPAddresses
        {
            get { return TemplateFilter.AllowedIPAddresses; }
            set { TemplateFilter.AllowedIPAddresses = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] DeniedIPAddresses
        {
            get { return TemplateFilter.DeniedIPAddresses; }
            set { TemplateFilter.DeniedIPAddresses = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ClientNameEnabled
        {
            get { return TemplateFilter.ClientNameEnabled; }
            set { TemplateFilter.ClientNameEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ApplyToAllClientNames
        {
            get { return TemplateFilter.ApplyToAllClientNames; }
            set { TemplateFilter.ApplyToAllClientNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AllowedClientNames
        {
            get { return TemplateFilter.AllowedClientNames; }
            set { TemplateFilter.AllowedClientNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] DeniedClientNames
        {
            get { return TemplateFilter.DeniedClientNames; }
            set { TemplateFilter.DeniedClientNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccountEnabled
        {
            get { return TemplateFilter.AccountEnabled; }
            set { TemplateFilter.AccountEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ApplyToAllExplicitAccounts
        {
            get { return TemplateFilter.ApplyToAllExplicitAccounts; }
            set { TemplateFilter.ApplyToAllExplicitAccounts = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ApplyToAnonymousAccounts
        {
            get { return TemplateFilter.ApplyToAnonymousAccounts; }
            set { TemplateFilter.ApplyToAnonymousAccounts = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AllowedAccounts
        {
            // The setter turns the input strings into account objects through DataConverter, and
            // the getter converts them back, so readers such as BeginProcessingInternal see
            // converted strings rather than the array that was bound.
            get { return DataConverter.GetInputStringsFromXAAccounts(TemplateFilter.AllowedAccounts); }
            set { TemplateFilter.AllowedAccounts = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] DeniedAccounts
        {
            get { return DataConverter.GetInputStringsFromXAAccounts(TemplateFilter.DeniedAccounts); }
            set { TemplateFilter.DeniedAccounts = DataConverter.GetXAAccountsFromInputStrings(value); }
        }


        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Runs once before any record, so it checks only values bound on the command line; values
        /// bound later from piped objects are not checked for allowed and denied overlap.
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // Any entry present in both the allowed and denied list of the same kind (client
            // names, IP addresses or accounts) fails the whole command before anything is sent.
            if (DuplicateItemsInLists(AllowedClientNames, DeniedClientNames) ||
                DuplicateItemsInLists(AllowedIPAddresses, DeniedIPAddresses) ||
                DuplicateItemsInLists(AllowedAccounts, DeniedAccounts))
                ThrowArgumentError(LocalizedStrings.ErrorItemInBothAllowedAndDenied, "", null);
        }

        /// <summary>
        /// A null list on either side counts as no conflict; Intersect uses default string
        /// equality, so allowed {"a","b"} with denied {"b"} returns true, but "PC1" against "pc1"
        /// does not match.
        /// </summary>
        private static bool DuplicateItemsInLists(string[] allowed, string[] denied)
        {
            return allowed != null && denied != null && allowed.Intersect(denied).Any();
        }

        /// <summary>
        /// Follows the same steps as the configuration cmdlet, except that filter settings have no
        /// per-entry format check.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            var service = GetService<IPolicyTasks>();
            var parms = new PolicyFilterTaskParams
            {
                ParameterSetName = ParameterSetName,
                Names = EnumShouldProcessPolicies().ToArray(),
                Template = TemplateFilter,
            };

            if (parms.Names.Length == 0)
                return;

            TaskResults results = service.SetPolicyFilter(parms);

            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                WriteObject(GetPolicyFilterCmdlet.GetPolicyFilterByName(results.PassthruItems, service, this), true);
            }
        }
    }

    /// <summary>
    /// Like SetPolicyCmdlet, it only maps parameters onto inherited members (InputName,
    /// InputWorkerGroup, WorkerGroup, InputCredential, InputPassThru), and the base class does the
    /// processing.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAWorkerGroup", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class SetWorkerGroupCmdlet : SetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            get { return InputName; }
            set { InputName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return InputWorkerGroup; }
            set { InputWorkerGroup = value; }
        }
        
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return WorkerGroup.Description; }
            set { WorkerGroup.Description = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServerNames
        {
            get { return WorkerGroup.ServerNames; }
            set { WorkerGroup.ServerNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServerGroups
        {
            get { return WorkerGroup.ServerGroups; }
            set { WorkerGroup.ServerGroups = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] OUs
        {
            get { return WorkerGroup.OUs; }
            set { WorkerGroup.OUs = value; }
        }

        /// <summary>
        /// The Credential attribute lets a plain user name be given, and PowerShell then prompts
        /// for the password to build the PSCredential; the result is stored as InputCredential on
        /// the base.
        /// </summary>
        [Parameter]
        [Credential]
        public PSCredential Credential
        {
            get { return InputCredential; }
            set { InputCredential = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }

    /// <summary>
    /// The move goes through IFolderTasks, but PassThru output is re-read through
    /// IWorkerGroupTasks, since the move result carries only names in PassthruItems.
    /// </summary>
    [Cmdlet(VerbsCommon.Move, "XAWorkerGroup", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class MoveWorkerGroupCmdlet : GetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        public string[] WorkerGroupName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// Optional despite its position; when omitted, null is passed to the service as
        /// ToFolderPath.
        /// </summary>
        [Parameter(Position = 1)]
        [ValidateNotNullOrEmpty]
        public string ToFolderPath { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            var wgService = this.GetService<IFolderTasks>();
            var parms = new MoveFolderParams
            {
                Items = EnumShouldProcessWorkerGroups().ToArray(),
                ToFolderPath = ToFolderPath,
                Force = Force,
            };

            // Returns without calling the service when no worker group was found or confirmed.
            if (parms.Items.Length == 0)
                return;

            TaskResults results = wgService.MoveWorkerGroup(parms);

            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                var service = GetService<IWorkerGroupTasks>();
                // Uses the static lookup on GetWorkerGroupCmdletBase to turn the names in
                // PassthruItems back into worker group objects.
                WriteObject(GetWorkerGroupCmdletBase.GetWorkerGroupByName(results.PassthruItems, service, this), true);
            }
        }
    }

    /// <summary>
    /// Takes a single name or object and stores it as a one-element array in the inherited
    /// InputName or InputWorkerGroup, so it can reuse SetWorkerGroupCmdletBase; the new name goes
    /// into WorkerGroup instead.
    /// </summary>
    [Cmdlet(VerbsCommon.Rename, "XAWorkerGroup", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class RenameWorkerGroupCmdlet : SetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string WorkerGroupName
        {
            // Returns the first element or null, matching the one-element array the setter builds.
            get { return InputName == null ? null : InputName[0]; }
            set { InputName = new [] { value }; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAWorkerGroup InputObject
        {
            get { return InputWorkerGroup == null ? null : InputWorkerGroup[0]; }
            set { InputWorkerGroup = new [] { value }; }
        }

        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string NewName
        {
            // WorkerGroup.WorkerGroupName carries the new name, while the current name that
            // identifies the target lives in InputName.
            get { return WorkerGroup.WorkerGroupName; }
            set { WorkerGroup.WorkerGroupName = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }

    /// <summary>
    /// Has no DefaultParameterSetName, and WorkerGroupName fills the WorkerGroup object directly
    /// instead of naming an existing target.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "XAWorkerGroup", SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class NewWorkerGroupCmdlet : SetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string WorkerGroupName
        {
            get { return WorkerGroup.WorkerGroupName; }
            set { WorkerGroup.WorkerGroupName = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return WorkerGroup.Description; }
            set { WorkerGroup.Description = value; }
        }

        /// <summary>
        /// ValidateNotNull rejects an explicit null but lets an empty string through.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string FolderPath
        {
            get { return WorkerGroup.FolderPath; }
            set { WorkerGroup.FolderPath = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServerNames
        {
            get { return WorkerGroup.ServerNames; }
            set { WorkerGroup.ServerNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServerGroups
        {
            get { return WorkerGroup.ServerGroups; }
            set { WorkerGroup.ServerGroups = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] OUs
        {
            get { return WorkerGroup.OUs; }
            set { WorkerGroup.OUs = value; }
        }


        [Parameter]
        [Credential]
        public PSCredential Credential
        {
            get { return InputCredential; }
            set { InputCredential = value; }
        }

        [Parameter]
        public SwitchParameter Force
        {
            get { return InputForce; }
            set { InputForce = value; }
        }

        /// <summary>
        /// Among the SetWorkerGroupCmdletBase subclasses here, only this one overrides IsAddCmdlet,
        /// and it always returns true.
        /// </summary>
        protected override bool IsAddCmdlet
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Resolves targets itself rather than through the Set base, because removal needs the objects
    /// in hand to echo them under PassThru.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "XAWorkerGroup", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class RemoveWorkerGroupCmdlet : GetWorkerGroupCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// With PassThru it uses the EnumWorkerGroups(this, ParameterSetName) overload, otherwise
        /// the parameterless one; each group is offered to ShouldProcess under its name, or its id
        /// when the name is null, and is yielded only if confirmed.
        /// </summary>
        private IEnumerable<XAWorkerGroup> EnumShouldDeleteWorkerGroups()
        {
            var wgs = PassThru ? EnumWorkerGroups(this, ParameterSetName) : EnumWorkerGroups();
            foreach(XAWorkerGroup wg in wgs)
            {
                if (ShouldProcess(wg.WorkerGroupName ?? wg.WorkerGroupId))
                    yield return wg;
            }
        }

        protected override void ProcessRecordInternal()
        {
            var wgService = GetService<IWorkerGroupTasks>();
            // ToArray forces every confirmation prompt to finish before anything is removed.
            var workerGroups = EnumShouldDeleteWorkerGroups().ToArray();
            if (workerGroups.Length == 0)
                return;
            var parms = new WorkerGroupTaskParams
            {
                ParameterSetName = ParameterSetName,
                Names = workerGroups.Select(wg => wg.WorkerGroupName ?? wg.WorkerGroupId).ToArray(),
            };
            TaskResults results = wgService.RemoveWorkerGroup(parms);

            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                foreach (XAWorkerGroup wg in workerGroups)
                {
                    // Writes the objects captured before removal, instead of fetching them again,
                    // keeping only those whose name or id appears in PassthruItems.
                    if (results.PassthruItems.Contains(wg.WorkerGroupName) || results.PassthruItems.Contains(wg.WorkerGroupId))
                        WriteObject(wg);
                }
            }
        }
    }

    /// <summary>
    /// The parameter set decides how EnumWorkerGroups selects groups: by name, by application
    /// browser name, by server (optionally ExplicitOnly), by folder path, or from piped objects.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "XAWorkerGroup", DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAWorkerGroup))]
    public class GetWorkerGroupCmdlet : GetWorkerGroupCmdletBase
    {
        /// <summary>
        /// Unlike the other parameter sets, ByName is not mandatory here, so a call with no
        /// arguments binds the default ByName set with no names.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByApplicationName")]
        [ValidateNotNullOrEmpty]
        public string[] BrowserName
        {
            get { return Input.BrowserName; }
            set { Input.BrowserName = value; }
        }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByServerName")]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return Input.ServerName; }
            set { Input.ServerName = value; }
        }

        [Parameter(ParameterSetName = "ByServerName")]
        public SwitchParameter ExplicitOnly
        {
            get { return Input.ExplicitOnly; }
            set { Input.ExplicitOnly = value; }
        }

        /// <summary>
        /// ValueFromPipelineByPropertyName is false, so a piped object's FolderPath property does
        /// not bind here, unlike the other selectors.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = false, ParameterSetName = "ByFolderPath")]
        [ValidateNotNullOrEmpty]
        public string[] FolderPath
        {
            get { return Input.FolderPath; }
            set { Input.FolderPath = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // The true argument writes each matching worker group as its own pipeline object.
            WriteObject(EnumWorkerGroups(this, ParameterSetName), true);
        }
    }

    /// <summary>
    /// Both parameter sets are mandatory, so a target is always named or piped; InputParams,
    /// inherited from GetAppCmdletBase, carries the selection that EnumAppReports reads.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "XAApplicationReport", DefaultParameterSetName = "ByName")]
    [XAOutputType(typeof(XAApplicationReport))]
    public class GetAppReportCmdlet : GetAppCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string[] BrowserName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // Each report is written separately because the true argument enumerates the result.
            WriteObject(EnumAppReports(), true);
        }
    }
}
