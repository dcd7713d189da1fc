using System;
using System.Collections.Generic;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class SetXAApplicationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
{
    private XAApplication[] _InputObject;
    private bool _InputObject_set;
    private Nullable<bool> _PassThru;
    private bool _PassThru_set;
    private string _Description;
    private bool _Description_set;
    private Nullable<bool> _Enabled;
    private bool _Enabled_set;
    private Nullable<bool> _HideWhenDisabled;
    private bool _HideWhenDisabled_set;
    private string _CommandLineExecutable;
    private bool _CommandLineExecutable_set;
    private string _WorkingDirectory;
    private bool _WorkingDirectory_set;
    private string[] _ServerNames;
    private bool _ServerNames_set;
    private string[] _WorkerGroupNames;
    private bool _WorkerGroupNames_set;
    private Nullable<bool> _AnonymousConnectionsAllowed;
    private bool _AnonymousConnectionsAllowed_set;
    private string[] _Accounts;
    private bool _Accounts_set;
    private byte[] _IconData;
    private bool _IconData_set;
    private string _EncodedIconData;
    private bool _EncodedIconData_set;
    private string _ClientFolder;
    private bool _ClientFolder_set;
    private Nullable<bool> _AddToClientStartMenu;
    private bool _AddToClientStartMenu_set;
    private string _StartMenuFolder;
    private bool _StartMenuFolder_set;
    private Nullable<bool> _AddToClientDesktop;
    private bool _AddToClientDesktop_set;
    private Nullable<bool> _ConnectionsThroughAccessGatewayAllowed;
    private bool _ConnectionsThroughAccessGatewayAllowed_set;
    private Nullable<bool> _AccessSessionConditionsEnabled;
    private bool _AccessSessionConditionsEnabled_set;
    private Nullable<bool> _OtherConnectionsAllowed;
    private bool _OtherConnectionsAllowed_set;
    private string[] _AccessSessionConditions;
    private bool _AccessSessionConditions_set;
    private string[] _FileTypeNames;
    private bool _FileTypeNames_set;
    private Nullable<int> _InstanceLimit;
    private bool _InstanceLimit_set;
    private Nullable<bool> _MultipleInstancesPerUserAllowed;
    private bool _MultipleInstancesPerUserAllowed_set;
    private Nullable<CpuPriorityLevel> _CpuPriorityLevel;
    private bool _CpuPriorityLevel_set;
    private Nullable<AudioType> _AudioType;
    private bool _AudioType_set;
    private Nullable<bool> _AudioRequired;
    private bool _AudioRequired_set;
    private Nullable<bool> _SslConnectionEnabled;
    private bool _SslConnectionEnabled_set;
    private Nullable<EncryptionLevel> _EncryptionLevel;
    private bool _EncryptionLevel_set;
    private Nullable<bool> _EncryptionRequired;
    private bool _EncryptionRequired_set;
    private Nullable<bool> _WaitOnPrinterCreation;
    private bool _WaitOnPrinterCreation_set;
    private string _WindowType;
    private bool _WindowType_set;
    private Nullable<ColorDepth> _ColorDepth;
    private bool _ColorDepth_set;
    private Nullable<bool> _TitleBarHidden;
    private bool _TitleBarHidden_set;
    private Nullable<bool> _MaximizedOnStartup;
    private bool _MaximizedOnStartup_set;
    private string _ProfileLocation;
    private bool _ProfileLocation_set;
    private string _ProfileProgramName;
    private bool _ProfileProgramName_set;
    private string _ProfileProgramArguments;
    private bool _ProfileProgramArguments_set;
    private string[] _AlternateProfiles;
    private bool _AlternateProfiles_set;
    private Nullable<bool> _OfflineAccessAllowed;
    private bool _OfflineAccessAllowed_set;
    private Nullable<StreamedAppCachingOption> _CachingOption;
    private bool _CachingOption_set;
    private Nullable<bool> _RunAsLeastPrivilegedUser;
    private bool _RunAsLeastPrivilegedUser_set;
    private string _ContentAddress;
    private bool _ContentAddress_set;
    private Nullable<bool> _Force;
    private bool _Force_set;
    public SetXAApplicationByObject(XAApplication[] InputObject)
    {
        this.InputObject = InputObject;
    }

    public XAApplication[] InputObject
    {
        get {return _InputObject;}
        set {_InputObject_set = true; _InputObject = value;}
    }
    public Nullable<bool> PassThru
    {
        get {return _PassThru;}
        set {_PassThru_set = true; _PassThru = value;}
    }
    public string Description
    {
        get {return _Description;}
        set {_Description_set = true; _Description = value;}
    }
    public Nullable<bool> Enabled
    {
        get {return _Enabled;}
        set {_Enabled_set = true; _Enabled = value;}
    }
    public Nullable<bool> HideWhenDisabled
    {
        get {return _HideWhenDisabled;}
        set {_HideWhenDisabled_set = true; _HideWhenDisabled = value;}
    }
    public string CommandLineExecutable
    {
        get {return _CommandLineExecutable;}
        set {_CommandLineExecutable_set = true; _CommandLineExecutable = value;}
    }
    public string WorkingDirectory
    {
        get {return _WorkingDirectory;}
        set {_WorkingDirectory_set = true; _WorkingDirectory = value;}
    }
    public string[] ServerNames
    {
        get {return _ServerNames;}
        set {_ServerNames_set = true; _ServerNames = value;}
    }
    public string[] WorkerGroupNames
    {
        get {return _WorkerGroupNames;}
        set {_WorkerGroupNames_set = true; _WorkerGroupNames = value;}
    }
    public Nullable<bool> AnonymousConnectionsAllowed
    {
        get {return _AnonymousConnectionsAllowed;}
        set {_AnonymousConnectionsAllowed_set = true; _AnonymousConnectionsAllowed = value;}
    }
    public string[] Accounts
    {
        get {return _Accounts;}
        set {_Accounts_set = true; _Accounts = value;}
    }
    public byte[] IconData
    {
        get {return _IconData;}
        set {_IconData_set = true; _IconData = value;}
    }
    public string EncodedIconData
    {
        get {return _EncodedIconData;}
        set {_EncodedIconData_set = true; _EncodedIconData = value;}
    }
    public string ClientFolder
    {
        get {return _ClientFolder;}
        set {_ClientFolder_set = true; _ClientFolder = value;}
    }
    public Nullable<bool> AddToClientStartMenu
    {
        get {return _AddToClientStartMenu;}
        set {_AddToClientStartMenu_set = true; _AddToClientStartMenu = value;}
    }
    public string StartMenuFolder
    {
        get {return _StartMenuFolder;}
        set {_StartMenuFolder_set = true; _StartMenuFolder = value;}
    }
    public Nullable<bool> AddToClientDesktop
    {
        get {return _AddToClientDesktop;}
        set {_AddToClientDesktop_set = true; _AddToClientDesktop = value;}
    }
    public Nullable<bool> ConnectionsThroughAccessGatewayAllowed
    {
        get {return _ConnectionsThroughAccessGatewayAllowed;}
        set {_ConnectionsThroughAccessGatewayAllowed_set = true; _ConnectionsThroughAccessGatewayAllowed = value;}
    }
    public Nullable<bool> AccessSessionConditionsEnabled
    {
        get {return _AccessSessionConditionsEnabled;}
        set {_AccessSessionConditionsEnabled_set = true; _AccessSessionConditionsEnabled = value;}
    }
    public Nullable<bool> OtherConnectionsAllowed
    {
        get {return _OtherConnectionsAllowed;}
        set {_OtherConnectionsAllowed_set = true; _OtherConnectionsAllowed = value;}
    }
    public string[] AccessSessionConditions
    {
        get {return _AccessSessionConditions;}
        set {_AccessSessionConditions_set = true; _AccessSessionConditions = value;}
    }
    public string[] FileTypeNames
    {
        get {return _FileTypeNames;}
        set {_FileTypeNames_set = true; _FileTypeNames = value;}
    }
    public Nullable<int> InstanceLimit
    {
        get {return _InstanceLimit;}
        set {_InstanceLimit_set = true; _InstanceLimit = value;}
    }
    public Nullable<bool> MultipleInstancesPerUserAllowed
    {
        get {return _MultipleInstancesPerUserAllowed;}
        set {_MultipleInstancesPerUserAllowed_set = true; _MultipleInstancesPerUserAllowed = value;}
    }
    public Nullable<CpuPriorityLevel> CpuPriorityLevel
    {
        get {return _CpuPriorityLevel;}
        set {_CpuPriorityLevel_set = true; _CpuPriorityLevel = value;}
    }
    public Nullable<AudioType> AudioType
    {
        get {return _AudioType;}
        set {_AudioType_set = true; _AudioType = value;}
    }
    public Nullable<bool> AudioRequired
    {
        get {return _AudioRequired;}
        set {_AudioRequired_set = true; _AudioRequired = value;}
    }
    public Nullable<bool> SslConnectionEnabled
    {
        get {return _SslConnectionEnabled;}
        set {_SslConnectionEnabled_set = true; _SslConnectionEnabled = value;}
    }
    public Nullable<EncryptionLevel> EncryptionLevel
    {
        get {return _EncryptionLevel;}
        set {_EncryptionLevel_set = true; _EncryptionLevel = value;}
    }
    public Nullable<bool> EncryptionRequired
    {
        get {return _EncryptionRequired;}
        set {_EncryptionRequired_set = true; _EncryptionRequired = value;}
    }
    public Nullable<bool> WaitOnPrinterCreation
    {
        get {return _WaitOnPrinterCreation;}
        set {_WaitOnPrinterCreation_set = true; _WaitOnPrinterCreation = value;}
    }
    public string WindowType
    {
        get {return _WindowType;}
        set {_WindowType_set = true; _WindowType = value;}
    }
    public Nullable<ColorDepth> ColorDepth
    {
        get {return _ColorDepth;}
        set {_ColorDepth_set = true; _ColorDepth = value;}
    }
    public Nullable<bool> TitleBarHidden
    {
        get {return _TitleBarHidden;}
        set {_TitleBarHidden_set = true; _TitleBarHidden = value;}
    }
    public Nullable<bool> MaximizedOnStartup
    {
        get {return _MaximizedOnStartup;}
        set {_MaximizedOnStartup_set = true; _MaximizedOnStartup = value;}
    }
    public string ProfileLocation
    {
        get {return _ProfileLocation;}
        set {_ProfileLocation_set = true; _ProfileLocation = value;}
    }
    public string ProfileProgramName
    {
        get {return _ProfileProgramName;}
        set {_ProfileProgramName_set = true; _ProfileProgramName = value;}
    }
    public string ProfileProgramArguments
    {
        get {return _ProfileProgramArguments;}
        set {_ProfileProgramArguments_set = true; _ProfileProgramArguments = value;}
    }
    public string[] AlternateProfiles
    {
        get {return _AlternateProfiles;}
        set {_AlternateProfiles_set = true; _AlternateProfiles = value;}
    }
    public Nullable<bool> OfflineAccessAllowed
    {
        get {return _OfflineAccessAllowed;}
        set {_OfflineAccessAllowed_set = true; _OfflineAccessAllowed = value;}
    }
    public Nullable<StreamedAppCachingOption> CachingOption
    {
        get {return _CachingOption;}
        set {_CachingOption_set = true; _CachingOption = value;}
    }
    public Nullable<bool> RunAsLeastPrivilegedUser
    {
        get {return _RunAsLeastPrivilegedUser;}
        set {_RunAsLeastPrivilegedUser_set = true; _RunAsLeastPrivilegedUser = value;}
    }
    public string ContentAddress
    {
        get {return _ContentAddress;}
        set {_ContentAddress_set = true; _ContentAddress = value;}
    }
    public Nullable<bool> Force
    {
        get {return _Force;}
        set {_Force_set = true; _Force = value;}
    }
    
    public override System.Management.Automation.Runspaces.Command Command
    {
        get
        {
            var cmd = new System.Management.Automation.Runspaces.Command("Set-XAApplication");
            if (_InputObject_set) cmd.Parameters.Add("InputObject", InputObject);
            if (_PassThru_set) cmd.Parameters.Add("PassThru", PassThru);
            if (_Description_set) cmd.Parameters.Add("Description", Description);
            if (_Enabled_set) cmd.Parameters.Add("Enabled", Enabled);
            if (_HideWhenDisabled_set) cmd.Parameters.Add("HideWhenDisabled", HideWhenDisabled);
            if (_CommandLineExecutable_set) cmd.Parameters.Add("CommandLineExecutable", CommandLineExecutable);
            if (_WorkingDirectory_set) cmd.Parameters.Add("WorkingDirectory", WorkingDirectory);
            if (_ServerNames_set) cmd.Parameters.Add("ServerNames", ServerNames);
            if (_WorkerGroupNames_set) cmd.Parameters.Add("WorkerGroupNames", WorkerGroupNames);
            if (_AnonymousConnectionsAllowed_set) cmd.Parameters.Add("AnonymousConnectionsAllowed", AnonymousConnectionsAllowed);
            if (_Accounts_set) cmd.Parameters.Add("Accounts", Accounts);
            if (_IconData_set) cmd.Parameters.Add("IconData", IconData);
            if (_EncodedIconData_set) cmd.Parameters.Add("EncodedIconData", EncodedIconData);
            if (_ClientFolder_set) cmd.Parameters.Add("ClientFolder", ClientFolder);
            if (_AddToClientStartMenu_set) cmd.Parameters.Add("AddToClientStartMenu", AddToClientStartMenu);
            if (_StartMenuFolder_set) cmd.Parameters.Add("StartMenuFolder", StartMenuFolder);
            if (_AddToClientDesktop_set) cmd.Parameters.Add("AddToClientDesktop", AddToClientDesktop);
            if (_ConnectionsThroughAccessGatewayAllowed_set) cmd.Parameters.Add("ConnectionsThroughAccessGatewayAllowed", ConnectionsThroughAccessGatewayAllowed);
            if (_AccessSessionConditionsEnabled_set) cmd.Parameters.Add("AccessSessionConditionsEnabled", AccessSessionConditionsEnabled);
            if (_OtherConnectionsAllowed_set) cmd.Parameters.Add("OtherConnectionsAllowed", OtherConnectionsAllowed);
            if (_AccessSessionConditions_set) cmd.Parameters.Add("AccessSessionConditions", AccessSessionConditions);
            if (_FileTypeNames_set) cmd.Parameters.Add("FileTypeNames", FileTypeNames);
            if (_InstanceLimit_set) cmd.Parameters.Add("InstanceLimit", InstanceLimit);
            if (_MultipleInstancesPerUserAllowed_set) cmd.Parameters.Add("MultipleInstancesPerUserAllowed", MultipleInstancesPerUserAllowed);
            if (_CpuPriorityLevel_set) cmd.Parameters.Add("CpuPriorityLevel", CpuPriorityLevel == null ? (string)null : CpuPriorityLevel.ToString());
            if (_AudioType_set) cmd.Parameters.Add("AudioType", AudioType == null ? (string)null : AudioType.ToString());
            if (_AudioRequired_set) cmd.Parameters.Add("AudioRequired", AudioRequired);
            if (_SslConnectionEnabled_set) cmd.Parameters.Add("SslConnectionEnabled", SslConnectionEnabled);
            if (_EncryptionLevel_set) cmd.Parameters.Add("EncryptionLevel", EncryptionLevel == null ? (string)null : EncryptionLevel.ToString());
            if (_EncryptionRequired_set) cmd.Parameters.Add("EncryptionRequired", EncryptionRequired);
            if (_WaitOnPrinterCreation_set) cmd.Parameters.Add("WaitOnPrinterCreation", WaitOnPrinterCreation);
            if (_WindowType_set) cmd.Parameters.Add("WindowType", WindowType);
            if (_ColorDepth_set) cmd.Parameters.Add("ColorDepth", ColorDepth == null ? (string)null : ColorDepth.ToString());
            if (_TitleBarHidden_set) cmd.Parameters.Add("TitleBarHidden", TitleBarHidden);
            if (_MaximizedOnStartup_set) cmd.Parameters.Add("MaximizedOnStartup", MaximizedOnStartup);
            if (_ProfileLocation_set) cmd.Parameters.Add("ProfileLocation", ProfileLocation);
            if (_ProfileProgramName_set) cmd.Parameters.Add("ProfileProgramName", ProfileProgramName);
            if (_ProfileProgramArguments_set) cmd.Parameters.Add("ProfileProgramArguments", ProfileProgramArguments);
            if (_AlternateProfiles_set) cmd.Parameters.Add("AlternateProfiles", AlternateProfiles);
            if (_OfflineAccessAllowed_set) cmd.Parameters.Add("OfflineAccessAllowed", OfflineAccessAllowed);
            if (_CachingOption_set) cmd.Parameters.Add("CachingOption", CachingOption == null ? (string)null : CachingOption.ToString());
            if (_RunAsLeastPrivilegedUser_set) cmd.Parameters.Add("RunAsLeastPrivilegedUser", RunAsLeastPrivilegedUser);
            if (_ContentAddress_set) cmd.Parameters.Add("ContentAddress", ContentAddress);
            if (_Force_set) cmd.Parameters.Add("Force", Force);
            AddCommonParameters(cmd);
            return cmd;
        }
    }
    
    public IEnumerable<XAApplication> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
    {
        if (results != null)
        {
            foreach (System.Management.Automation.PSObject result in results)
            {
                var item = PSObjectHelper.ConvertTo<XAApplication>(result);
                if (item != null)
                {
                    yield return item;
                }
            }
        }
    }
}
}
