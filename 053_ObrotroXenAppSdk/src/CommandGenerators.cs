namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    
    /// <summary>
    /// Class implementing shell generation code for command 'Add-XAAutoReplicatedPrinterDriver' (parameter set 'ByName')
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAAutoReplicatedPrinterDriverByName: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAAutoReplicatedPrinterDriver>
    {
        private string _DriverName;
        private bool _DriverName_set;
        private string _SourceServerName;
        private bool _SourceServerName_set;
        private Nullable<bool> _Overwrite;
        private bool _Overwrite_set;

        public AddXAAutoReplicatedPrinterDriverByName(string DriverName)
        {
            this.DriverName = DriverName;
        }
        
        /// <summary>
        /// Gets or sets the value of DriverName.
        /// </summary>
        public string DriverName
        {
            get { return _DriverName; }
            set { _DriverName_set = true; _DriverName = value; }
        }

        /// <summary>
        /// Gets or sets the value of SourceServerName.
        /// </summary>
        public string SourceServerName
        {
            get { return _SourceServerName; }
            set { _SourceServerName_set = true; _SourceServerName = value; }
        }

        /// <summary>
        /// Gets or sets the value of Overwrite.
        /// </summary>
        public Nullable<bool> Overwrite
        {
            get { return _Overwrite; }
            set { _Overwrite_set = true; _Overwrite = value; }
        }

        /// <summary>
        /// Gets the command for Add-XAAutoReplicatedPrinterDriver (Default).
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Add-XAAutoReplicatedPrinterDriver");
                if (_DriverName_set)
                {
                    command.Parameters.Add("DriverName", DriverName);
                }
                if (_SourceServerName_set)
                {
                    command.Parameters.Add("SourceServerName", SourceServerName);
                }
                if (_Overwrite_set)
                {
                    command.Parameters.Add("Overwrite", Overwrite);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses the command result.
        /// </summary>
        public IEnumerable<XAAutoReplicatedPrinterDriver> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAAutoReplicatedPrinterDriver resultItem = PSObjectHelper.ConvertTo<XAAutoReplicatedPrinterDriver>(result);
                    if (resultItem != null)
                    {
                        yield return resultItem;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Class implementing shell generation code for command 'Add-XAAdministratorPrivilege' (parameter set 'ByName')
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAAdministratorPrivilegeByName: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {
        private string[] _AdministratorName;
        private bool _AdministratorName_set;
        private FarmPrivilege[] _FarmPrivileges;
        private bool _FarmPrivileges_set;
        private string[] _FolderPath;
        private bool _FolderPath_set;
        private FolderPrivilege[] _FolderPrivileges;
        private bool _FolderPrivileges_set;

        public AddXAAdministratorPrivilegeByName(string[] AdministratorName)
        {
            this.AdministratorName = AdministratorName;
        }
        
        /// <summary>
        /// Gets or sets the value of AdministratorName.
        /// </summary>
        public string[] AdministratorName
        {
            get { return _AdministratorName; }
            set { _AdministratorName_set = true; _AdministratorName = value; }
        }

        /// <summary>
        /// Gets or sets the value of FarmPrivileges.
        /// </summary>
        public FarmPrivilege[] FarmPrivileges
        {
            get { return _FarmPrivileges; }
            set { _FarmPrivileges_set = true; _FarmPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the value of FolderPath.
        /// </summary>
        public string[] FolderPath
        {
            get { return _FolderPath; }
            set { _FolderPath_set = true; _FolderPath = value; }
        }

        /// <summary>
        /// Gets or sets the value of FolderPrivileges.
        /// </summary>
        public FolderPrivilege[] FolderPrivileges
        {
            get { return _FolderPrivileges; }
            set { _FolderPrivileges_set = true; _FolderPrivileges = value; }
        }

        /// <summary>
        /// Gets the command for Add-XAAdministratorPrivilege (Default).
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Add-XAAdministratorPrivilege");
                if (_AdministratorName_set)
                {
                    command.Parameters.Add("AdministratorName", AdministratorName);
                }
                if (_FarmPrivileges_set)
                {
                    command.Parameters.Add("FarmPrivileges", FarmPrivileges);
                }
                if (_FolderPath_set)
                {
                    command.Parameters.Add("FolderPath", FolderPath);
                }
                if (_FolderPrivileges_set)
                {
                    command.Parameters.Add("FolderPrivileges", FolderPrivileges);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses the command result.
        /// </summary>
        public IEnumerable<XAAdministrator> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAAdministrator resultItem = PSObjectHelper.ConvertTo<XAAdministrator>(result);
                    if (resultItem != null)
                    {
                        yield return resultItem;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Class implementing shell generation code for command 'Add-XAAdministratorPrivilege' (parameter set 'ByObject')
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAAdministratorPrivilegeByObject: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {
        private XAAdministrator[] _InputObject;
        private bool _InputObject_set;
        private FarmPrivilege[] _FarmPrivileges;
        private bool _FarmPrivileges_set;
        private string[] _FolderPath;
        private bool _FolderPath_set;
        private FolderPrivilege[] _FolderPrivileges;
        private bool _FolderPrivileges_set;

        public AddXAAdministratorPrivilegeByObject(XAAdministrator[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        /// <summary>
        /// Gets or sets the value of InputObject.
        /// </summary>
        public XAAdministrator[] InputObject
        {
            get { return _InputObject; }
            set { _InputObject_set = true; _InputObject = value; }
        }

        /// <summary>
        /// Gets or sets the value of FarmPrivileges.
        /// </summary>
        public FarmPrivilege[] FarmPrivileges
        {
            get { return _FarmPrivileges; }
            set { _FarmPrivileges_set = true; _FarmPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the value of FolderPath.
        /// </summary>
        public string[] FolderPath
        {
            get { return _FolderPath; }
            set { _FolderPath_set = true; _FolderPath = value; }
        }

        /// <summary>
        /// Gets or sets the value of FolderPrivileges.
        /// </summary>
        public FolderPrivilege[] FolderPrivileges
        {
            get { return _FolderPrivileges; }
            set { _FolderPrivileges_set = true; _FolderPrivileges = value; }
        }

        /// <summary>
        /// Gets the command for Add-XAAdministratorPrivilege (Default).
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Add-XAAdministratorPrivilege");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                if (_FarmPrivileges_set)
                {
                    command.Parameters.Add("FarmPrivileges", FarmPrivileges);
                }
                if (_FolderPath_set)
                {
                    command.Parameters.Add("FolderPath", FolderPath);
                }
                if (_FolderPrivileges_set)
                {
                    command.Parameters.Add("FolderPrivileges", FolderPrivileges);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses the command result.
        /// </summary>
        public IEnumerable<XAAdministrator> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAAdministrator resultItem = PSObjectHelper.ConvertTo<XAAdministrator>(result);
                    if (resultItem != null)
                    {
                        yield return resultItem;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Class implementing shell generation code for command 'Clear-XAApplicationLoadEvaluator' (parameter set 'ByName')
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ClearXAApplicationLoadEvaluatorByName: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;

        public ClearXAApplicationLoadEvaluatorByName(string[] BrowserName)
        {
            this.BrowserName = BrowserName;
        }
        
        /// <summary>
        /// Gets or sets the value of BrowserName.
        /// </summary>
        public string[] BrowserName
        {
            get { return _BrowserName; }
            set { _BrowserName_set = true; _BrowserName = value; }
        }

        /// <summary>
        /// Gets the command for Clear-XAApplicationLoadEvaluator (Default).
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Clear-XAApplicationLoadEvaluator");
                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", BrowserName);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses the command result.
        /// </summary>
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAApplication resultItem = PSObjectHelper.ConvertTo<XAApplication>(result);
                    if (resultItem != null)
                    {
                        yield return resultItem;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Class implementing shell generation code for command 'Clear-XAApplicationLoadEvaluator' (parameter set 'ByObject')
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ClearXAApplicationLoadEvaluatorByObject: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private XAApplication[] _InputObject;
        private bool _InputObject_set;

        public ClearXAApplicationLoadEvaluatorByObject(XAApplication[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        /// <summary>
        /// Gets or sets the value of InputObject.
        /// </summary>
        public XAApplication[] InputObject
        {
            get { return _InputObject; }
            set { _InputObject_set = true; _InputObject = value; }
        }

        /// <summary>
        /// Gets the command for Clear-XAApplicationLoadEvaluator (Default).
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Clear-XAApplicationLoadEvaluator");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses the command result.
        /// </summary>
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAApplication resultItem = PSObjectHelper.ConvertTo<XAApplication>(result);
                    if (resultItem != null)
                    {
                        yield return resultItem;
                    }
                }
            }
        }
    }
}
