namespace Obrotro.XenApp.Sdk {
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    /// <summary>
    /// Generates a command based on the input parameters
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXALoadEvaluatorByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XALoadEvaluator> {
        
        private XALoadEvaluator[] _InputObject;

        private bool _InputObject_set = false;

        private string _Description;

        private bool _Description_set = false;

        private Nullable<int> _ApplicationUserLoad;

        private bool _ApplicationUserLoad_set = false;

        private string _ApplicationBrowserName;

        private bool _ApplicationBrowserName_set = false;

        private Int32[] _ContextSwitches;

        private bool _ContextSwitches_set = false;

        private Int32[] _CpuUtilization;

        private bool _CpuUtilization_set = false;

        private Int32[] _DiskDataIO;

        private bool _DiskDataIO_set = false;

        private Int32[] _DiskOperations;

        private bool _DiskOperations_set = false;

        private string[] _IPRanges;

        private bool _IPRanges_set = false;

        private Nullable<bool> _IPRangesAllowed;

        private bool _IPRangesAllowed_set = false;

        private Nullable<LogOnImpact> _LoadThrottling;

        private bool _LoadThrottling_set = false;

        private Int32[] _MemoryUsage;

        private bool _MemoryUsage_set = false;

        private Int32[] _PageFaults;

        private bool _PageFaults_set = false;

        private Int32[] _PageSwaps;

        private bool _PageSwaps_set = false;

        private string[] _MondaySchedule;

        private bool _MondaySchedule_set = false;

        private string[] _TuesdaySchedule;

        private bool _TuesdaySchedule_set = false;

        private string[] _WednesdaySchedule;

        private bool _WednesdaySchedule_set = false;

        private string[] _ThursdaySchedule;

        private bool _ThursdaySchedule_set = false;

        private string[] _FridaySchedule;

        private bool _FridaySchedule_set = false;

        private string[] _SaturdaySchedule;

        private bool _SaturdaySchedule_set = false;

        private string[] _SundaySchedule;

        private bool _SundaySchedule_set = false;

        private Nullable<int> _ServerUserLoad;

        private bool _ServerUserLoad_set = false;

        private bool _ApplicationUserLoadEnabled;

        private bool _ApplicationUserLoadEnabled_set = false;

        private bool _ContextSwitchesEnabled;

        private bool _ContextSwitchesEnabled_set = false;

        private bool _CpuUtilizationEnabled;

        private bool _CpuUtilizationEnabled_set = false;

        private bool _DiskDataIOEnabled;

        private bool _DiskDataIOEnabled_set = false;

        private bool _DiskOperationsEnabled;

        private bool _DiskOperationsEnabled_set = false;

        private bool _IPRangesEnabled;

        private bool _IPRangesEnabled_set = false;

        private bool _LoadThrottlingEnabled;

        private bool _LoadThrottlingEnabled_set = false;

        private bool _MemoryUsageEnabled;

        private bool _MemoryUsageEnabled_set = false;

        private bool _PageFaultsEnabled;

        private bool _PageFaultsEnabled_set = false;

        private bool _PageSwapsEnabled;

        private bool _PageSwapsEnabled_set = false;

        private bool _ScheduleEnabled;

        private bool _ScheduleEnabled_set = false;

        private bool _ServerUserLoadEnabled;

        private bool _ServerUserLoadEnabled_set = false;

        private Nullable<bool> _PassThru;

        private bool _PassThru_set = false;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SetXALoadEvaluatorByObject(XALoadEvaluator[] InputObject) {
            this.InputObject = InputObject;
        }

        public XALoadEvaluator[] InputObject {
            get {
                return this._InputObject;
            }
            set {
                this._InputObject_set = true;
                this._InputObject = value;
            }
        }
        
        public string Description {
            get {
                return this._Description;
            }
            set {
                this._Description_set = true;
                this._Description = value;
            }
        }
        
        public Nullable<int> ApplicationUserLoad {
            get {
                return this._ApplicationUserLoad;
            }
            set {
                this._ApplicationUserLoad_set = true;
                this._ApplicationUserLoad = value;
            }
        }
        
        public string ApplicationBrowserName {
            get {
                return this._ApplicationBrowserName;
            }
            set {
                this._ApplicationBrowserName_set = true;
                this._ApplicationBrowserName = value;
            }
        }
        
        public Int32[] ContextSwitches {
            get {
                return this._ContextSwitches;
            }
            set {
                this._ContextSwitches_set = true;
                this._ContextSwitches = value;
            }
        }
        
        public Int32[] CpuUtilization {
            get {
                return this._CpuUtilization;
            }
            set {
                this._CpuUtilization_set = true;
                this._CpuUtilization = value;
            }
        }
        
        public Int32[] DiskDataIO {
            get {
                return this._DiskDataIO;
            }
            set {
                this._DiskDataIO_set = true;
                this._DiskDataIO = value;
            }
        }
        
        public Int32[] DiskOperations {
            get {
                return this._DiskOperations;
            }
            set {
                this._DiskOperations_set = true;
                this._DiskOperations = value;
            }
        }
        
        public string[] IPRanges {
            get {
                return this._IPRanges;
            }
            set {
                this._IPRanges_set = true;
                this._IPRanges = value;
            }
        }
        
        public Nullable<bool> IPRangesAllowed {
            get {
                return this._IPRangesAllowed;
            }
            set {
                this._IPRangesAllowed_set = true;
                this._IPRangesAllowed = value;
            }
        }
        
        public Nullable<LogOnImpact> LoadThrottling {
            get {
                return this._LoadThrottling;
            }
            set {
                this._LoadThrottling_set = true;
                this._LoadThrottling = value;
            }
        }
        
        public Int32[] MemoryUsage {
            get {
                return this._MemoryUsage;
            }
            set {
                this._MemoryUsage_set = true;
                this._MemoryUsage = value;
            }
        }
        
        public Int32[] PageFaults {
            get {
                return this._PageFaults;
            }
            set {
                this._PageFaults_set = true;
                this._PageFaults = value;
            }
        }
        
        public Int32[] PageSwaps {
            get {
                return this._PageSwaps;
            }
            set {
                this._PageSwaps_set = true;
                this._PageSwaps = value;
            }
        }
        
        public string[] MondaySchedule {
            get {
                return this._MondaySchedule;
            }
            set {
                this._MondaySchedule_set = true;
                this._MondaySchedule = value;
            }
        }
        
        public string[] TuesdaySchedule {
            get {
                return this._TuesdaySchedule;
            }
            set {
                this._TuesdaySchedule_set = true;
                this._TuesdaySchedule = value;
            }
        }
        
        public string[] WednesdaySchedule {
            get {
                return this._WednesdaySchedule;
            }
            set {
                this._WednesdaySchedule_set = true;
                this._WednesdaySchedule = value;
            }
        }
        
        public string[] ThursdaySchedule {
            get {
                return this._ThursdaySchedule;
            }
            set {
                this._ThursdaySchedule_set = true;
                this._ThursdaySchedule = value;
            }
        }
        
        public string[] FridaySchedule {
            get {
                return this._FridaySchedule;
            }
            set {
                this._FridaySchedule_set = true;
                this._FridaySchedule = value;
            }
        }
        
        public string[] SaturdaySchedule {
            get {
                return this._SaturdaySchedule;
            }
            set {
                this._SaturdaySchedule_set = true;
                this._SaturdaySchedule = value;
            }
        }
        
        public string[] SundaySchedule {
            get {
                return this._SundaySchedule;
            }
            set {
                this._SundaySchedule_set = true;
                this._SundaySchedule = value;
            }
        }
        
        public Nullable<int> ServerUserLoad {
            get {
                return this._ServerUserLoad;
            }
            set {
                this._ServerUserLoad_set = true;
                this._ServerUserLoad = value;
            }
        }
        
        public bool ApplicationUserLoadEnabled {
            get {
                return this._ApplicationUserLoadEnabled;
            }
            set {
                this._ApplicationUserLoadEnabled_set = true;
                this._ApplicationUserLoadEnabled = value;
            }
        }
        
        public bool ContextSwitchesEnabled {
            get {
                return this._ContextSwitchesEnabled;
            }
            set {
                this._ContextSwitchesEnabled_set = true;
                this._ContextSwitchesEnabled = value;
            }
        }
        
        public bool CpuUtilizationEnabled {
            get {
                return this._CpuUtilizationEnabled;
            }
            set {
                this._CpuUtilizationEnabled_set = true;
                this._CpuUtilizationEnabled = value;
            }
        }
        
        public bool DiskDataIOEnabled {
            get {
                return this._DiskDataIOEnabled;
            }
            set {
                this._DiskDataIOEnabled_set = true;
                this._DiskDataIOEnabled = value;
            }
        }
        
        public bool DiskOperationsEnabled {
            get {
                return this._DiskOperationsEnabled;
            }
            set {
                this._DiskOperationsEnabled_set = true;
                this._DiskOperationsEnabled = value;
            }
        }
        
        public bool IPRangesEnabled {
            get {
                return this._IPRangesEnabled;
            }
            set {
                this._IPRangesEnabled_set = true;
                this._IPRangesEnabled = value;
            }
        }
        
        public bool LoadThrottlingEnabled {
            get {
                return this._LoadThrottlingEnabled;
            }
            set {
                this._LoadThrottlingEnabled_set = true;
                this._LoadThrottlingEnabled = value;
            }
        }
        
        public bool MemoryUsageEnabled {
            get {
                return this._MemoryUsageEnabled;
            }
            set {
                this._MemoryUsageEnabled_set = true;
                this._MemoryUsageEnabled = value;
            }
        }
        
        public bool PageFaultsEnabled {
            get {
                return this._PageFaultsEnabled;
            }
            set {
                this._PageFaultsEnabled_set = true;
                this._PageFaultsEnabled = value;
            }
        }
        
        public bool PageSwapsEnabled {
            get {
                return this._PageSwapsEnabled;
            }
            set {
                this._PageSwapsEnabled_set = true;
                this._PageSwapsEnabled = value;
            }
        }
        
        public bool ScheduleEnabled {
            get {
                return this._ScheduleEnabled;
            }
            set {
                this._ScheduleEnabled_set = true;
                this._ScheduleEnabled = value;
            }
        }
        
        public bool ServerUserLoadEnabled {
            get {
                return this._ServerUserLoadEnabled;
            }
            set {
                this._ServerUserLoadEnabled_set = true;
                this._ServerUserLoadEnabled = value;
            }
        }
        
        public Nullable<bool> PassThru {
            get {
                return this._PassThru;
            }
            set {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        public override Command Command {
            get {
                Command result = new Command("Set-XALoadEvaluator");
                if (this._InputObject_set) {
                    result.Parameters.Add("InputObject", this.InputObject);
                }
                if (this._Description_set) {
                    result.Parameters.Add("Description", this.Description);
                }
                if (this._ApplicationUserLoad_set) {
                    result.Parameters.Add("ApplicationUserLoad", this.ApplicationUserLoad);
                }
                if (this._ApplicationBrowserName_set) {
                    result.Parameters.Add("ApplicationBrowserName", this.ApplicationBrowserName);
                }
                if (this._ContextSwitches_set) {
                    result.Parameters.Add("ContextSwitches", this.ContextSwitches);
                }
                if (this._CpuUtilization_set) {
                    result.Parameters.Add("CpuUtilization", this.CpuUtilization);
                }
                if (this._DiskDataIO_set) {
                    result.Parameters.Add("DiskDataIO", this.DiskDataIO);
                }
                if (this._DiskOperations_set) {
                    result.Parameters.Add("DiskOperations", this.DiskOperations);
                }
                if (this._IPRanges_set) {
                    result.Parameters.Add("IPRanges", this.IPRanges);
                }
                if (this._IPRangesAllowed_set) {
                    result.Parameters.Add("IPRangesAllowed", this.IPRangesAllowed);
                }
                if (this._LoadThrottling_set) {
                    result.Parameters.Add("LoadThrottling", (this.LoadThrottling.HasValue ? this.LoadThrottling.ToString() : null));
                }
                if (this._MemoryUsage_set) {
                    result.Parameters.Add("MemoryUsage", this.MemoryUsage);
                }
                if (this._PageFaults_set) {
                    result.Parameters.Add("PageFaults", this.PageFaults);
                }
                if (this._PageSwaps_set) {
                    result.Parameters.Add("PageSwaps", this.PageSwaps);
                }
                if (this._MondaySchedule_set) {
                    result.Parameters.Add("MondaySchedule", this.MondaySchedule);
                }
                if (this._TuesdaySchedule_set) {
                    result.Parameters.Add("TuesdaySchedule", this.TuesdaySchedule);
                }
                if (this._WednesdaySchedule_set) {
                    result.Parameters.Add("WednesdaySchedule", this.WednesdaySchedule);
                }
                if (this._ThursdaySchedule_set) {
                    result.Parameters.Add("ThursdaySchedule", this.ThursdaySchedule);
                }
                if (this._FridaySchedule_set) {
                    result.Parameters.Add("FridaySchedule", this.FridaySchedule);
                }
                if (this._SaturdaySchedule_set) {
                    result.Parameters.Add("SaturdaySchedule", this.SaturdaySchedule);
                }
                if (this._SundaySchedule_set) {
                    result.Parameters.Add("SundaySchedule", this.SundaySchedule);
                }
                if (this._ServerUserLoad_set) {
                    result.Parameters.Add("ServerUserLoad", this.ServerUserLoad);
                }
                if (this._ApplicationUserLoadEnabled_set) {
                    result.Parameters.Add("ApplicationUserLoadEnabled", this.ApplicationUserLoadEnabled);
                }
                if (this._ContextSwitchesEnabled_set) {
                    result.Parameters.Add("ContextSwitchesEnabled", this.ContextSwitchesEnabled);
                }
                if (this._CpuUtilizationEnabled_set) {
                    result.Parameters.Add("CpuUtilizationEnabled", this.CpuUtilizationEnabled);
                }
                if (this._DiskDataIOEnabled_set) {
                    result.Parameters.Add("DiskDataIOEnabled", this.DiskDataIOEnabled);
                }
                if (this._DiskOperationsEnabled_set) {
                    result.Parameters.Add("DiskOperationsEnabled", this.DiskOperationsEnabled);
                }
                if (this._IPRangesEnabled_set) {
                    result.Parameters.Add("IPRangesEnabled", this.IPRangesEnabled);
                }
                if (this._LoadThrottlingEnabled_set) {
                    result.Parameters.Add("LoadThrottlingEnabled", this.LoadThrottlingEnabled);
                }
                if (this._MemoryUsageEnabled_set) {
                    result.Parameters.Add("MemoryUsageEnabled", this.MemoryUsageEnabled);
                }
                if (this._PageFaultsEnabled_set) {
                    result.Parameters.Add("PageFaultsEnabled", this.PageFaultsEnabled);
                }
                if (this._PageSwapsEnabled_set) {
                    result.Parameters.Add("PageSwapsEnabled", this.PageSwapsEnabled);
                }
                if (this._ScheduleEnabled_set) {
                    result.Parameters.Add("ScheduleEnabled", this.ScheduleEnabled);
                }
                if (this._ServerUserLoadEnabled_set) {
                    result.Parameters.Add("ServerUserLoadEnabled", this.ServerUserLoadEnabled);
                }
                if (this._PassThru_set) {
                    result.Parameters.Add("PassThru", this.PassThru);
                }
                this.AddCommonParameters(result); 
                return result;
            }
        }
        
        public IEnumerable<XALoadEvaluator> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                IEnumerator<PSObject> enumerator = results.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        PSObject psObject = enumerator.Current;
                        XALoadEvaluator obj = PSObjectHelper.ConvertTo<XALoadEvaluator>(psObject);
                        if ((obj != null)) {
                            yield return obj;
                        }
                    }
                }
                finally {
                    enumerator.Dispose();
                }
            }
        }
    }
    
    /// <summary>
    /// Generates a command based on the input parameters
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAServerLoadEvaluatorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAServer> {
        
        private string[] _ServerName;

        private bool _ServerName_set = false;

        private string _LoadEvaluatorName;

        private bool _LoadEvaluatorName_set = false;

        private Nullable<bool> _PassThru;

        private bool _PassThru_set = false;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SetXAServerLoadEvaluatorByName(string[] ServerName, string LoadEvaluatorName) {
            this.ServerName = ServerName;
            this.LoadEvaluatorName = LoadEvaluatorName;
        }

        public string[] ServerName {
            get {
                return this._ServerName;
            }
            set {
                this._ServerName_set = true;
                this._ServerName = value;
            }
        }
        
        public string LoadEvaluatorName {
            get {
                return this._LoadEvaluatorName;
            }
            set {
                this._LoadEvaluatorName_set = true;
                this._LoadEvaluatorName = value;
            }
        }
        
        public Nullable<bool> PassThru {
            get {
                return this._PassThru;
            }
            set {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        public override Command Command {
            get {
                Command result = new Command("Set-XAServerLoadEvaluator");
                if (this._ServerName_set) {
                    result.Parameters.Add("ServerName", this.ServerName);
                }
                if (this._LoadEvaluatorName_set) {
                    result.Parameters.Add("LoadEvaluatorName", this.LoadEvaluatorName);
                }
                if (this._PassThru_set) {
                    result.Parameters.Add("PassThru", this.PassThru);
                }
                this.AddCommonParameters(result); 
                return result;
            }
        }
        
        public IEnumerable<XAServer> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                IEnumerator<PSObject> enumerator = results.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        PSObject psObject = enumerator.Current;
                        XAServer obj = PSObjectHelper.ConvertTo<XAServer>(psObject);
                        if ((obj != null)) {
                            yield return obj;
                        }
                    }
                }
                finally {
                    enumerator.Dispose();
                }
            }
        }
    }
}
