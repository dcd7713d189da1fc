namespace Obrotro.XenApp.Sdk {
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.CodeDom.Compiler;
    using Obrotro.Management.Automation;
    using XenApp = Obrotro.XenApp.Commands;
    using System.Collections;
    
    
    /// <summary>
    /// <para>Copy-XAWorkerGroup</para>
    /// <para>Copies XenApp worker groups to a target folder.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXAWorkerGroupByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XenApp.XAWorkerGroup> {
        
        private XenApp.XAWorkerGroup[] _InputObject;
        
        private bool _InputObject_set;
        
        private string _FolderPath;
        
        private bool _FolderPath_set;

        public CopyXAWorkerGroupByObject(XenApp.XAWorkerGroup[] InputObject) {
            this.InputObject = InputObject;
        }

        /// <summary>
        /// The worker groups to copy.
        /// </summary>
        public XenApp.XAWorkerGroup[] InputObject {
            set {
                _InputObject_set = true;
                _InputObject = value;
            }
            get {
                return _InputObject;
            }
        }

        /// <summary>
        /// Optional target folder path where the worker group(s) is/are to be copied to.
        /// </summary>
        public string FolderPath {
            set {
                _FolderPath_set = true;
                _FolderPath = value;
            }
            get {
                return _FolderPath;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Copy-XAWorkerGroup");
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", this.InputObject);
                }
                if (_FolderPath_set) {
                    command.Parameters.Add("FolderPath", this.FolderPath);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<XenApp.XAWorkerGroup> ParseResult(IEnumerable<PSObject> results) {
            if (results == null) {
                yield break;
            }
            foreach (PSObject psObject in results) {
                XenApp.XAWorkerGroup convertResult = psObject.ConvertTo<XenApp.XAWorkerGroup>();
                if (convertResult != null) {
                    yield return convertResult;
                }
            }
        }
    }
    
    /// <summary>
    /// <para>Remove-XAApplicationWorkerGroup</para>
    /// <para>Removes one or more worker groups from an existing application. Use the Get-XAWorkerGroup cmdlet to get a list of the worker groups.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XenApp.XAApplication> {
        
        private string[] _BrowserName;
        
        private bool _BrowserName_set;
        
        private string[] _WorkerGroupNames;
        
        private bool _WorkerGroupNames_set;
        
        private Nullable<bool> _PassThru;
        
        private bool _PassThru_set;

        public RemoveXAApplicationWorkerGroupByName(string[] BrowserName, string[] WorkerGroupNames) {
            this.BrowserName = BrowserName;
            this.WorkerGroupNames = WorkerGroupNames;
        }

        /// <summary>
        /// The name of the published application. This is also known as application's browser name.
        /// </summary>
        public string[] BrowserName {
            set {
                _BrowserName_set = true;
                _BrowserName = value;
            }
            get {
                return _BrowserName;
            }
        }

        /// <summary>
        /// Specify worker group(s) by name.
        /// </summary>
        public string[] WorkerGroupNames {
            set {
                _WorkerGroupNames_set = true;
                _WorkerGroupNames = value;
            }
            get {
                return _WorkerGroupNames;
            }
        }

        /// <summary>
        /// Pass the updated application object to the pipeline.
        /// </summary>
        public Nullable<bool> PassThru {
            set {
                _PassThru_set = true;
                _PassThru = value;
            }
            get {
                return _PassThru;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Remove-XAApplicationWorkerGroup");
                if (_BrowserName_set) {
                    command.Parameters.Add("BrowserName", this.BrowserName);
                }
                if (_WorkerGroupNames_set) {
                    command.Parameters.Add("WorkerGroupNames", this.WorkerGroupNames);
                }
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<XenApp.XAApplication> ParseResult(IEnumerable<PSObject> results) {
            if (results == null) {
                yield break;
            }
            foreach (PSObject psObject in results) {
                XenApp.XAApplication convertResult = psObject.ConvertTo<XenApp.XAApplication>();
                if (convertResult != null) {
                    yield return convertResult;
                }
            }
        }
    }
    
    /// <summary>
    /// <para>Remove-XAApplicationWorkerGroup</para>
    /// <para>Removes one or more worker groups from an existing application. Use the Get-XAWorkerGroup cmdlet to get a list of the worker groups.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationWorkerGroupByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XenApp.XAApplication> {
        
        private XenApp.XAApplication[] _InputObject;
        
        private bool _InputObject_set;
        
        private string[] _WorkerGroupNames;
        
        private bool _WorkerGroupNames_set;
        
        private Nullable<bool> _PassThru;
        
        private bool _PassThru_set;

        public RemoveXAApplicationWorkerGroupByObject(XenApp.XAApplication[] InputObject, string[] WorkerGroupNames) {
            this.InputObject = InputObject;
            this.WorkerGroupNames = WorkerGroupNames;
        }

        /// <summary>
        /// Specify application(s) from which worker group(s) are to be removed.
        /// </summary>
        public XenApp.XAApplication[] InputObject {
            set {
                _InputObject_set = true;
                _InputObject = value;
            }
            get {
                return _InputObject;
            }
        }

        /// <summary>
        /// Specify worker group(s) by name.
        /// </summary>
        public string[] WorkerGroupNames {
            set {
                _WorkerGroupNames_set = true;
                _WorkerGroupNames = value;
            }
            get {
                return _WorkerGroupNames;
            }
        }

        /// <summary>
        /// Pass the updated application object to the pipeline.
        /// </summary>
        public Nullable<bool> PassThru {
            set {
                _PassThru_set = true;
                _PassThru = value;
            }
            get {
                return _PassThru;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Remove-XAApplicationWorkerGroup");
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", this.InputObject);
                }
                if (_WorkerGroupNames_set) {
                    command.Parameters.Add("WorkerGroupNames", this.WorkerGroupNames);
                }
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<XenApp.XAApplication> ParseResult(IEnumerable<PSObject> results) {
            if (results == null) {
                yield break;
            }
            foreach (PSObject psObject in results) {
                XenApp.XAApplication convertResult = psObject.ConvertTo<XenApp.XAApplication>();
                if (convertResult != null) {
                    yield return convertResult;
                }
            }
        }
    }
    
    /// <summary>
    /// <para>Disable-XALoadBalancingPolicy</para>
    /// <para>Disables a load balancing policy, which disables it in all worker groups that the policy is applied to.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisableXALoadBalancingPolicyByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XenApp.XAPolicy> {
        
        private string[] _PolicyName;
        
        private bool _PolicyName_set;
        
        private Nullable<bool> _PassThru;
        
        private bool _PassThru_set;

        public DisableXALoadBalancingPolicyByName(string[] PolicyName) {
            this.PolicyName = PolicyName;
        }

        /// <summary>
        /// The policy name(s) to disable.
        /// </summary>
        public string[] PolicyName {
            set {
                _PolicyName_set = true;
                _PolicyName = value;
            }
            get {
                return _PolicyName;
            }
        }

        /// <summary>
        /// Returns the XALoadBalancingPolicy object. By default, this cmdlet does not generate any output.
        /// </summary>
        public Nullable<bool> PassThru {
            set {
                _PassThru_set = true;
                _PassThru = value;
            }
            get {
                return _PassThru;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Disable-XALoadBalancingPolicy");
                if (_PolicyName_set) {
                    command.Parameters.Add("PolicyName", this.PolicyName);
                }
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<XenApp.XAPolicy> ParseResult(IEnumerable<PSObject> results) {
            if (results == null) {
                yield break;
            }
            foreach (PSObject psObject in results) {
                XenApp.XAPolicy convertResult = psObject.ConvertTo<XenApp.XAPolicy>();
                if (convertResult != null) {
                    yield return convertResult;
                }
            }
        }
    }
    
    /// <summary>
    /// <para>Disable-XALoadBalancingPolicy</para>
    /// <para>Disables a load balancing policy, which disables it in all worker groups that the policy is applied to.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisableXALoadBalancingPolicyByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XenApp.XAPolicy> {
        
        private XenApp.XAPolicy[] _InputObject;
        
        private bool _InputObject_set;
        
        private Nullable<bool> _PassThru;
        
        private bool _PassThru_set;

        public DisableXALoadBalancingPolicyByObject(XenApp.XAPolicy[] InputObject) {
            this.InputObject = InputObject;
        }

        /// <summary>
        /// The policy object to disable
        /// </summary>
        public XenApp.XAPolicy[] InputObject {
            set {
                _InputObject_set = true;
                _InputObject = value;
            }
            get {
                return _InputObject;
            }
        }

        /// <summary>
        /// Returns the XALoadBalancingPolicy object. By default, this cmdlet does not generate any output.
        /// </summary>
        public Nullable<bool> PassThru {
            set {
                _PassThru_set = true;
                _PassThru = value;
            }
            get {
                return _PassThru;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Disable-XALoadBalancingPolicy");
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", this.InputObject);
                }
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<XenApp.XAPolicy> ParseResult(IEnumerable<PSObject> results) {
            if (results == null) {
                yield break;
            }
            foreach (PSObject psObject in results) {
                XenApp.XAPolicy convertResult = psObject.ConvertTo<XenApp.XAPolicy>();
                if (convertResult != null) {
                    yield return convertResult;
                }
            }
        }
    }
    
    /// <summary>
    /// <para>Disconnect-XASession</para>
    /// <para>Disconnects the specified session.</para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisconnectXASessionByServerName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject> {
        
        private string _ServerName;
        
        private bool _ServerName_set;
        
        private int[] _SessionId;
        
        private bool _SessionId_set;

        public DisconnectXASessionByServerName(int[] SessionId) {
            this.SessionId = SessionId;
        }

        /// <summary>
        /// Specifies an server name for which session to disconnect. This parameter only supports XenApp 5.0 or greater. For previous version, this parameter is ignored.
        /// </summary>
        public string ServerName {
            set {
                _ServerName_set = true;
                _ServerName = value;
            }
            get {
                return _ServerName;
            }
        }

        /// <summary>
        /// Specifies a session Id for which session object to return.
        /// </summary>
        public int[] SessionId {
            set {
                _SessionId_set = true;
                _SessionId = value;
            }
            get {
                return _SessionId;
            }
        }

        public override Command Command {
            get {
                Command command = new Command("Disconnect-XASession");
                if (_ServerName_set) {
                    command.Parameters.Add("ServerName", this.ServerName);
                }
                if (_SessionId_set) {
                    command.Parameters.Add("SessionId", this.SessionId);
                }
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results) {
            return results;
        }
    }
}
