using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using Obrotro.XenApp.Commands;
    
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class NewXAApplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        
        private ApplicationType? _ApplicationType;
        
        private bool _ApplicationType_set;
        
        private string _DisplayName;
        
        private bool _DisplayName_set;
        
        private string _FolderPath;
        
        private bool _FolderPath_set;
        
        private string _BrowserName;
        
        private bool _BrowserName_set;
        
        private string _Description;
        
        private bool _Description_set;
        
        private System.Nullable<bool> _Enabled;
        
        private bool _Enabled_set;
        
        private System.Nullable<bool> _HideWhenDisabled;
        
        private bool _HideWhenDisabled_set;
        
        private string _CommandLineExecutable;
        
        private bool _CommandLineExecutable_set;
        
        private string _WorkingDirectory;
        
        private bool _WorkingDirectory_set;
        
        private string[] _ServerNames;
        
        private bool _ServerNames_set;
        
        private string[] _WorkerGroupNames;
        
        private bool _WorkerGroupNames_set;
        
        private System.Nullable<bool> _AnonymousConnectionsAllowed;
        
        private bool _AnonymousConnectionsAllowed_set;
        
        private string[] _Accounts;
        
        private bool _Accounts_set;
        
        private byte[] _IconData;
        
        private bool _IconData_set;
        
        private string _EncodedIconData;
        
        private bool _EncodedIconData_set;
        
        private string _ClientFolder;
        
        private bool _ClientFolder_set;
        
        private System.Nullable<bool> _AddToClientStartMenu;
        
        private bool _AddToClientStartMenu_set;
        
        private string _StartMenuFolder;
        
        private bool _StartMenuFolder_set;
        
        private System.Nullable<bool> _AddToClientDesktop;
        
        private bool _AddToClientDesktop_set;
        
        private System.Nullable<bool> _ConnectionsThroughAccessGatewayAllowed;
        
        private bool _ConnectionsThroughAccessGatewayAllowed_set;
        
        private System.Nullable<bool> _AccessSessionConditionsEnabled;
        
        private bool _AccessSessionConditionsEnabled_set;
        
        private System.Nullable<bool> _OtherConnectionsAllowed;
        
        private bool _OtherConnectionsAllowed_set;
        
        private string[] _AccessSessionConditions;
        
        private bool _AccessSessionConditions_set;
        
        private string[] _FileTypeNames;
        
        private bool _FileTypeNames_set;
        
        private System.Nullable<int> _InstanceLimit;
        
        private bool _InstanceLimit_set;
        
        private System.Nullable<bool> _MultipleInstancesPerUserAllowed;
        
        private bool _MultipleInstancesPerUserAllowed_set;
        
        private System.Nullable<CpuPriorityLevel> _CpuPriorityLevel;
        
        private bool _CpuPriorityLevel_set;
        
        private System.Nullable<AudioType> _AudioType;
        
        private bool _AudioType_set;
        
        private System.Nullable<bool> _AudioRequired;
        
        private bool _AudioRequired_set;
        
        private System.Nullable<bool> _SslConnectionEnabled;
        
        private bool _SslConnectionEnabled_set;
        
        private System.Nullable<EncryptionLevel> _EncryptionLevel;
        
        private bool _EncryptionLevel_set;
        
        private System.Nullable<bool> _EncryptionRequired;
        
        private bool _EncryptionRequired_set;
        
        private System.Nullable<bool> _WaitOnPrinterCreation;
        
        private bool _WaitOnPrinterCreation_set;
        
        private string _WindowType;
        
        private bool _WindowType_set;
        
        private System.Nullable<ColorDepth> _ColorDepth;
        
        private bool _ColorDepth_set;
        
        private System.Nullable<bool> _TitleBarHidden;
        
        private bool _TitleBarHidden_set;
        
        private System.Nullable<bool> _MaximizedOnStartup;
        
        private bool _MaximizedOnStartup_set;
        
        private System.Nullable<bool> _LoadBalancingApplicationCheckEnabled;
        
        private bool _LoadBalancingApplicationCheckEnabled_set;
        
        private System.Nullable<bool> _PreLaunch;
        
        private bool _PreLaunch_set;
        
        private string _ProfileLocation;
        
        private bool _ProfileLocation_set;
        
        private string _ProfileProgramName;
        
        private bool _ProfileProgramName_set;
        
        private string _ProfileProgramArguments;
        
        private bool _ProfileProgramArguments_set;
        
        private string[] _AlternateProfiles;
        
        private bool _AlternateProfiles_set;
        
        private System.Nullable<bool> _OfflineAccessAllowed;
        
        private bool _OfflineAccessAllowed_set;
        
        private System.Nullable<StreamedAppCachingOption> _CachingOption;
        
        private bool _CachingOption_set;
        
        private System.Nullable<bool> _RunAsLeastPrivilegedUser;
        
        private bool _RunAsLeastPrivilegedUser_set;
        
        private string _ContentAddress;
        
        private bool _ContentAddress_set;
        
        private System.Nullable<bool> _SkipPassThru;
        
        private bool _SkipPassThru_set;
        
        private System.Nullable<bool> _Force;
        
        private bool _Force_set;
        
        public NewXAApplicationByName(System.Nullable<ApplicationType> ApplicationType, string DisplayName) : 
                base()
        {
            this.ApplicationType = ApplicationType;
            this.DisplayName = DisplayName;
        }
        
        public System.Nullable<ApplicationType> ApplicationType
        {
            get
            {
                return this._ApplicationType;
            }
            set
            {
                this._ApplicationType_set = true;
                this._ApplicationType = value;
            }
        }
        
        public string DisplayName
        {
            get
            {
                return this._DisplayName;
            }
            set
            {
                this._DisplayName_set = true;
                this._DisplayName = value;
            }
        }
        
        public string FolderPath
        {
            get
            {
                return this._FolderPath;
            }
            set
            {
                this._FolderPath_set = true;
                this._FolderPath = value;
            }
        }
        
        public string BrowserName
        {
            get
            {
                return this._BrowserName;
            }
            set
            {
                this._BrowserName_set = true;
                this._BrowserName = value;
            }
        }
        
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description_set = true;
                this._Description = value;
            }
        }
        
        public System.Nullable<bool> Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                this._Enabled_set = true;
                this._Enabled = value;
            }
        }
        
        public System.Nullable<bool> HideWhenDisabled
        {
            get
            {
                return this._HideWhenDisabled;
            }
            set
            {
                this._HideWhenDisabled_set = true;
                this._HideWhenDisabled = value;
            }
        }
        
        public string CommandLineExecutable
        {
            get
            {
                return this._CommandLineExecutable;
            }
            set
            {
                this._CommandLineExecutable_set = true;
                this._CommandLineExecutable = value;
            }
        }
        
        public string WorkingDirectory
        {
            get
            {
                return this._WorkingDirectory;
            }
            set
            {
                this._WorkingDirectory_set = true;
                this._WorkingDirectory = value;
            }
        }
        
        public string[] ServerNames
        {
            get
            {
                return this._ServerNames;
            }
            set
            {
                this._ServerNames_set = true;
                this._ServerNames = value;
            }
        }
        
        public string[] WorkerGroupNames
        {
            get
            {
                return this._WorkerGroupNames;
            }
            set
            {
                this._WorkerGroupNames_set = true;
                this._WorkerGroupNames = value;
            }
        }
        
        public System.Nullable<bool> AnonymousConnectionsAllowed
        {
            get
            {
                return this._AnonymousConnectionsAllowed;
            }
            set
            {
                this._AnonymousConnectionsAllowed_set = true;
                this._AnonymousConnectionsAllowed = value;
            }
        }
        
        public string[] Accounts
        {
            get
            {
                return this._Accounts;
            }
            set
            {
                this._Accounts_set = true;
                this._Accounts = value;
            }
        }
        
        public byte[] IconData
        {
            get
            {
                return this._IconData;
            }
            set
            {
                this._IconData_set = true;
                this._IconData = value;
            }
        }
        
        public string EncodedIconData
        {
            get
            {
                return this._EncodedIconData;
            }
            set
            {
                this._EncodedIconData_set = true;
                this._EncodedIconData = value;
            }
        }
        
        public string ClientFolder
        {
            get
            {
                return this._ClientFolder;
            }
            set
            {
                this._ClientFolder_set = true;
                this._ClientFolder = value;
            }
        }
        
        public System.Nullable<bool> AddToClientStartMenu
        {
            get
            {
                return this._AddToClientStartMenu;
            }
            set
            {
                this._AddToClientStartMenu_set = true;
                this._AddToClientStartMenu = value;
            }
        }
        
        public string StartMenuFolder
        {
            get
            {
                return this._StartMenuFolder;
            }
            set
            {
                this._StartMenuFolder_set = true;
                this._StartMenuFolder = value;
            }
        }
        
        public System.Nullable<bool> AddToClientDesktop
        {
            get
            {
                return this._AddToClientDesktop;
            }
            set
            {
                this._AddToClientDesktop_set = true;
                this._AddToClientDesktop = value;
            }
        }
        
        public System.Nullable<bool> ConnectionsThroughAccessGatewayAllowed
        {
            get
            {
                return this._ConnectionsThroughAccessGatewayAllowed;
            }
            set
            {
                this._ConnectionsThroughAccessGatewayAllowed_set = true;
                this._ConnectionsThroughAccessGatewayAllowed = value;
            }
        }
        
        public System.Nullable<bool> AccessSessionConditionsEnabled
        {
            get
            {
                return this._AccessSessionConditionsEnabled;
            }
            set
            {
                this._AccessSessionConditionsEnabled_set = true;
                this._AccessSessionConditionsEnabled = value;
            }
        }
        
        public System.Nullable<bool> OtherConnectionsAllowed
        {
            get
            {
                return this._OtherConnectionsAllowed;
            }
            set
            {
                this._OtherConnectionsAllowed_set = true;
                this._OtherConnectionsAllowed = value;
            }
        }
        
        public string[] AccessSessionConditions
        {
            get
            {
                return this._AccessSessionConditions;
            }
            set
            {
                this._AccessSessionConditions_set = true;
                this._AccessSessionConditions = value;
            }
        }
        
        public string[] FileTypeNames
        {
            get
            {
                return this._FileTypeNames;
            }
            set
            {
                this._FileTypeNames_set = true;
                this._FileTypeNames = value;
            }
        }
        
        public System.Nullable<int> InstanceLimit
        {
            get
            {
                return this._InstanceLimit;
            }
            set
            {
                this._InstanceLimit_set = true;
                this._InstanceLimit = value;
            }
        }
        
        public System.Nullable<bool> MultipleInstancesPerUserAllowed
        {
            get
            {
                return this._MultipleInstancesPerUserAllowed;
            }
            set
            {
                this._MultipleInstancesPerUserAllowed_set = true;
                this._MultipleInstancesPerUserAllowed = value;
            }
        }
        
        public System.Nullable<CpuPriorityLevel> CpuPriorityLevel
        {
            get
            {
                return this._CpuPriorityLevel;
            }
            set
            {
                this._CpuPriorityLevel_set = true;
                this._CpuPriorityLevel = value;
            }
        }
        
        public System.Nullable<AudioType> AudioType
        {
            get
            {
                return this._AudioType;
            }
            set
            {
                this._AudioType_set = true;
                this._AudioType = value;
            }
        }
        
        public System.Nullable<bool> AudioRequired
        {
            get
            {
                return this._AudioRequired;
            }
            set
            {
                this._AudioRequired_set = true;
                this._AudioRequired = value;
            }
        }
        
        public System.Nullable<bool> SslConnectionEnabled
        {
            get
            {
                return this._SslConnectionEnabled;
            }
            set
            {
                this._SslConnectionEnabled_set = true;
                this._SslConnectionEnabled = value;
            }
        }
        
        public System.Nullable<EncryptionLevel> EncryptionLevel
        {
            get
            {
                return this._EncryptionLevel;
            }
            set
            {
                this._EncryptionLevel_set = true;
                this._EncryptionLevel = value;
            }
        }
        
        public System.Nullable<bool> EncryptionRequired
        {
            get
            {
                return this._EncryptionRequired;
            }
            set
            {
                this._EncryptionRequired_set = true;
                this._EncryptionRequired = value;
            }
        }
        
        public System.Nullable<bool> WaitOnPrinterCreation
        {
            get
            {
                return this._WaitOnPrinterCreation;
            }
            set
            {
                this._WaitOnPrinterCreation_set = true;
                this._WaitOnPrinterCreation = value;
            }
        }
        
        public string WindowType
        {
            get
            {
                return this._WindowType;
            }
            set
            {
                this._WindowType_set = true;
                this._WindowType = value;
            }
        }
        
        public System.Nullable<ColorDepth> ColorDepth
        {
            get
            {
                return this._ColorDepth;
            }
            set
            {
                this._ColorDepth_set = true;
                this._ColorDepth = value;
            }
        }
        
        public System.Nullable<bool> TitleBarHidden
        {
            get
            {
                return this._TitleBarHidden;
            }
            set
            {
                this._TitleBarHidden_set = true;
                this._TitleBarHidden = value;
            }
        }
        
        public System.Nullable<bool> MaximizedOnStartup
        {
            get
            {
                return this._MaximizedOnStartup;
            }
            set
            {
                this._MaximizedOnStartup_set = true;
                this._MaximizedOnStartup = value;
            }
        }
        
        public System.Nullable<bool> LoadBalancingApplicationCheckEnabled
        {
            get
            {
                return this._LoadBalancingApplicationCheckEnabled;
            }
            set
            {
                this._LoadBalancingApplicationCheckEnabled_set = true;
                this._LoadBalancingApplicationCheckEnabled = value;
            }
        }
        
        public System.Nullable<bool> PreLaunch
        {
            get
            {
                return this._PreLaunch;
            }
            set
            {
                this._PreLaunch_set = true;
                this._PreLaunch = value;
            }
        }
        
        public string ProfileLocation
        {
            get
            {
                return this._ProfileLocation;
            }
            set
            {
                this._ProfileLocation_set = true;
                this._ProfileLocation = value;
            }
        }
        
        public string ProfileProgramName
        {
            get
            {
                return this._ProfileProgramName;
            }
            set
            {
                this._ProfileProgramName_set = true;
                this._ProfileProgramName = value;
            }
        }
        
        public string ProfileProgramArguments
        {
            get
            {
                return this._ProfileProgramArguments;
            }
            set
            {
                this._ProfileProgramArguments_set = true;
                this._ProfileProgramArguments = value;
            }
        }
        
        public string[] AlternateProfiles
        {
            get
            {
                return this._AlternateProfiles;
            }
            set
            {
                this._AlternateProfiles_set = true;
                this._AlternateProfiles = value;
            }
        }
        
        public System.Nullable<bool> OfflineAccessAllowed
        {
            get
            {
                return this._OfflineAccessAllowed;
            }
            set
            {
                this._OfflineAccessAllowed_set = true;
                this._OfflineAccessAllowed = value;
            }
        }
        
        public System.Nullable<StreamedAppCachingOption> CachingOption
        {
            get
            {
                return this._CachingOption;
            }
            set
            {
                this._CachingOption_set = true;
                this._CachingOption = value;
            }
        }
        
        public System.Nullable<bool> RunAsLeastPrivilegedUser
        {
            get
            {
                return this._RunAsLeastPrivilegedUser;
            }
            set
            {
                this._RunAsLeastPrivilegedUser_set = true;
                this._RunAsLeastPrivilegedUser = value;
            }
        }
        
        public string ContentAddress
        {
            get
            {
                return this._ContentAddress;
            }
            set
            {
                this._ContentAddress_set = true;
                this._ContentAddress = value;
            }
        }
        
        public System.Nullable<bool> SkipPassThru
        {
            get
            {
                return this._SkipPassThru;
            }
            set
            {
                this._SkipPassThru_set = true;
                this._SkipPassThru = value;
            }
        }
        
        public System.Nullable<bool> Force
        {
            get
            {
                return this._Force;
            }
            set
            {
                this._Force_set = true;
                this._Force = value;
            }
        }
        
        public override Command Command
        {
            get
            {
                Command command = new Command("New-XAApplication");
                if (this._ApplicationType_set)
                {
                    command.Parameters.Add("ApplicationType", (this.ApplicationType == null ? null : this.ApplicationType.ToString()));
                }
                if (this._DisplayName_set)
                {
                    command.Parameters.Add("DisplayName", this.DisplayName);
                }
                if (this._FolderPath_set)
                {
                    command.Parameters.Add("FolderPath", this.FolderPath);
                }
                if (this._BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", this.BrowserName);
                }
                if (this._Description_set)
                {
                    command.Parameters.Add("Description", this.Description);
                }
                if (this._Enabled_set)
                {
                    command.Parameters.Add("Enabled", this.Enabled);
                }
                if (this._HideWhenDisabled_set)
                {
                    command.Parameters.Add("HideWhenDisabled", this.HideWhenDisabled);
                }
                if (this._CommandLineExecutable_set)
                {
                    command.Parameters.Add("CommandLineExecutable", this.CommandLineExecutable);
                }
                if (this._WorkingDirectory_set)
                {
                    command.Parameters.Add("WorkingDirectory", this.WorkingDirectory);
                }
                if (this._ServerNames_set)
                {
                    command.Parameters.Add("ServerNames", this.ServerNames);
                }
                if (this._WorkerGroupNames_set)
                {
                    command.Parameters.Add("WorkerGroupNames", this.WorkerGroupNames);
                }
                if (this._AnonymousConnectionsAllowed_set)
                {
                    command.Parameters.Add("AnonymousConnectionsAllowed", this.AnonymousConnectionsAllowed);
                }
                if (this._Accounts_set)
                {
                    command.Parameters.Add("Accounts", this.Accounts);
                }
                if (this._IconData_set)
                {
                    command.Parameters.Add("IconData", this.IconData);
                }
                if (this._EncodedIconData_set)
                {
                    command.Parameters.Add("EncodedIconData", this.EncodedIconData);
                }
                if (this._ClientFolder_set)
                {
                    command.Parameters.Add("ClientFolder", this.ClientFolder);
                }
                if (this._AddToClientStartMenu_set)
                {
                    command.Parameters.Add("AddToClientStartMenu", this.AddToClientStartMenu);
                }
                if (this._StartMenuFolder_set)
                {
                    command.Parameters.Add("StartMenuFolder", this.StartMenuFolder);
                }
                if (this._AddToClientDesktop_set)
                {
                    command.Parameters.Add("AddToClientDesktop", this.AddToClientDesktop);
                }
                if (this._ConnectionsThroughAccessGatewayAllowed_set)
                {
                    command.Parameters.Add("ConnectionsThroughAccessGatewayAllowed", this.ConnectionsThroughAccessGatewayAllowed);
                }
                if (this._AccessSessionConditionsEnabled_set)
                {
                    command.Parameters.Add("AccessSessionConditionsEnabled", this.AccessSessionConditionsEnabled);
                }
                if (this._OtherConnectionsAllowed_set)
                {
                    command.Parameters.Add("OtherConnectionsAllowed", this.OtherConnectionsAllowed);
                }
                if (this._AccessSessionConditions_set)
                {
                    command.Parameters.Add("AccessSessionConditions", this.AccessSessionConditions);
                }
                if (this._FileTypeNames_set)
                {
                    command.Parameters.Add("FileTypeNames", this.FileTypeNames);
                }
                if (this._InstanceLimit_set)
                {
                    command.Parameters.Add("InstanceLimit", this.InstanceLimit);
                }
                if (this._MultipleInstancesPerUserAllowed_set)
                {
                    command.Parameters.Add("MultipleInstancesPerUserAllowed", this.MultipleInstancesPerUserAllowed);
                }
                if (this._CpuPriorityLevel_set)
                {
                    command.Parameters.Add("CpuPriorityLevel", (this.CpuPriorityLevel == null ? null : this.CpuPriorityLevel.ToString()));
                }
                if (this._AudioType_set)
                {
                    command.Parameters.Add("AudioType", (this.AudioType == null ? null : this.AudioType.ToString()));
                }
                if (this._AudioRequired_set)
                {
                    command.Parameters.Add("AudioRequired", this.AudioRequired);
                }
                if (this._SslConnectionEnabled_set)
                {
                    command.Parameters.Add("SslConnectionEnabled", this.SslConnectionEnabled);
                }
                if (this._EncryptionLevel_set)
                {
                    command.Parameters.Add("EncryptionLevel", (this.EncryptionLevel == null ? null : this.EncryptionLevel.ToString()));
                }
                if (this._EncryptionRequired_set)
                {
                    command.Parameters.Add("EncryptionRequired", this.EncryptionRequired);
                }
                if (this._WaitOnPrinterCreation_set)
                {
                    command.Parameters.Add("WaitOnPrinterCreation", this.WaitOnPrinterCreation);
                }
                if (this._WindowType_set)
                {
                    command.Parameters.Add("WindowType", this.WindowType);
                }
                if (this._ColorDepth_set)
                {
                    command.Parameters.Add("ColorDepth", (this.ColorDepth == null ? null : this.ColorDepth.ToString()));
                }
                if (this._TitleBarHidden_set)
                {
                    command.Parameters.Add("TitleBarHidden", this.TitleBarHidden);
                }
                if (this._MaximizedOnStartup_set)
                {
                    command.Parameters.Add("MaximizedOnStartup", this.MaximizedOnStartup);
                }
                if (this._LoadBalancingApplicationCheckEnabled_set)
                {
                    command.Parameters.Add("LoadBalancingApplicationCheckEnabled", this.LoadBalancingApplicationCheckEnabled);
                }
                if (this._PreLaunch_set)
                {
                    command.Parameters.Add("PreLaunch", this.PreLaunch);
                }
                if (this._ProfileLocation_set)
                {
                    command.Parameters.Add("ProfileLocation", this.ProfileLocation);
                }
                if (this._ProfileProgramName_set)
                {
                    command.Parameters.Add("ProfileProgramName", this.ProfileProgramName);
                }
                if (this._ProfileProgramArguments_set)
                {
                    command.Parameters.Add("ProfileProgramArguments", this.ProfileProgramArguments);
                }
                if (this._AlternateProfiles_set)
                {
                    command.Parameters.Add("AlternateProfiles", this.AlternateProfiles);
                }
                if (this._OfflineAccessAllowed_set)
                {
                    command.Parameters.Add("OfflineAccessAllowed", this.OfflineAccessAllowed);
                }
                if (this._CachingOption_set)
                {
                    command.Parameters.Add("CachingOption", (this.CachingOption == null ? null : this.CachingOption.ToString()));
                }
                if (this._RunAsLeastPrivilegedUser_set)
                {
                    command.Parameters.Add("RunAsLeastPrivilegedUser", this.RunAsLeastPrivilegedUser);
                }
                if (this._ContentAddress_set)
                {
                    command.Parameters.Add("ContentAddress", this.ContentAddress);
                }
                if (this._SkipPassThru_set)
                {
                    command.Parameters.Add("SkipPassThru", this.SkipPassThru);
                }
                if (this._Force_set)
                {
                    command.Parameters.Add("Force", this.Force);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }
        
        public System.Collections.Generic.IEnumerable<XAApplication> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            XAApplication _current = default(XAApplication);
            if ((results != null))
            {
                foreach (PSObject result in results)
                {
                    _current = PSObjectHelper.ConvertTo<XAApplication>(result);
                    if ((_current != null))
                    {
                        yield return _current;
                    }
                }
            }
        }
    }
}
