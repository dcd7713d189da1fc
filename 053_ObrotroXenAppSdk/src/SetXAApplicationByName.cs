/*
 * Builds a PowerShell Command for the Set-XAApplication cmdlet from a set of optional settings,
 * and turns the cmdlet's output back into XAApplication objects. Each public property pairs a
 * value field with a flag that its setter raises. The Command getter walks those flags in a fixed
 * order and adds a named parameter only for properties that were assigned. Nullable enum settings
 * are sent as text and all other values as stored, and the inherited AddCommonParameters is
 * applied last. ParseResult takes the PSObjects returned when that command runs, converts each one
 * and skips any that convert to null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class SetXAApplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
	{
		/// <summary>
		/// Assigns through the BrowserName property rather than the field, so the flag is raised.
		/// BrowserName is therefore sent on every command built from an instance made here, even
		/// when the array passed is null.
		/// </summary>
		public SetXAApplicationByName(string[] BrowserName)
		{
			this.BrowserName = BrowserName;
		}

		/// <summary>
		/// Like every property below, the getter only returns the field, while the setter also
		/// marks the value as assigned. Nothing in this class clears that mark, so once a property
		/// is assigned, its parameter stays in every later command.
		/// </summary>
		public string[] BrowserName
		{
			get
			{
				return _BrowserName;
			}
			set
			{
				_BrowserName_set = true;
				_BrowserName = value;
			}
		}
		private string[] _BrowserName;
		/// <summary>
		/// The flag is kept apart from the value so an explicit null can be told from never
		/// assigned: BrowserName = null still yields a BrowserName parameter with a null value,
		/// while an untouched property yields none.
		/// </summary>
		private bool _BrowserName_set;

		/// <summary>
		/// Passed as a plain nullable bool, so setting it to false sends PassThru with false rather
		/// than leaving it out; only never assigning it omits the parameter.
		/// </summary>
		public bool? PassThru
		{
			get
			{
				return _PassThru;
			}
			set
			{
				_PassThru_set = true;
				_PassThru = value;
			}
		}
		private bool? _PassThru;
		private bool _PassThru_set;

		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				_Description_set = true;
				_Description = value;
			}
		}
		private string _Description;
		private bool _Description_set;

		public bool? Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				_Enabled_set = true;
				_Enabled = value;
			}
		}
		private bool? _Enabled;
		private bool _Enabled_set;

		public bool? HideWhenDisabled
		{
			get
			{
				return _HideWhenDisabled;
			}
			set
			{
				_HideWhenDisabled_set = true;
				_HideWhenDisabled = value;
			}
		}
		private bool? _HideWhenDisabled;
		private bool _HideWhenDisabled_set;

		public string CommandLineExecutable
		{
			get
			{
				return _CommandLineExecutable;
			}
			set
			{
				_CommandLineExecutable_set = true;
				_CommandLineExecutable = value;
			}
		}
		private string _CommandLineExecutable;
		private bool _CommandLineExecutable_set;

		public string WorkingDirectory
		{
			get
			{
				return _WorkingDirectory;
			}
			set
			{
				_WorkingDirectory_set = true;
				_WorkingDirectory = value;
			}
		}
		private string _WorkingDirectory;
		private bool _WorkingDirectory_set;

		public string[] ServerNames
		{
			get
			{
				return _ServerNames;
			}
			set
			{
				_ServerNames_set = true;
				_ServerNames = value;
			}
		}
		private string[] _ServerNames;
		private bool _ServerNames_set;

		public string[] WorkerGroupNames
		{
			get
			{
				return _WorkerGroupNames;
			}
			set
			{
				_WorkerGroupNames_set = true;
				_WorkerGroupNames = value;
			}
		}
		private string[] _WorkerGroupNames;
		private bool _WorkerGroupNames_set;

		public bool? AnonymousConnectionsAllowed
		{
			get
			{
				return _AnonymousConnectionsAllowed;
			}
			set
			{
				_AnonymousConnectionsAllowed_set = true;
				_AnonymousConnectionsAllowed = value;
			}
		}
		private bool? _AnonymousConnectionsAllowed;
		private bool _AnonymousConnectionsAllowed_set;

		public string[] Accounts
		{
			get
			{
				return _Accounts;
			}
			set
			{
				_Accounts_set = true;
				_Accounts = value;
			}
		}
		private string[] _Accounts;
		private bool _Accounts_set;

		/// <summary>
		/// IconData and EncodedIconData are tracked independently; if both are assigned, both
		/// parameters are added to the command, IconData first.
		/// </summary>
		public byte[] IconData
		{
			get
			{
				return _IconData;
			}
			set
			{
				_IconData_set = true;
				_IconData = value;
			}
		}
		private byte[] _IconData;
		private bool _IconData_set;

		public string EncodedIconData
		{
			get
			{
				return _EncodedIconData;
			}
			set
			{
				_EncodedIconData_set = true;
				_EncodedIconData = value;
			}
		}
		private string _EncodedIconData;
		private bool _EncodedIconData_set;

		public string ClientFolder
		{
			get
			{
				return _ClientFolder;
			}
			set
			{
				_ClientFolder_set = true;
				_ClientFolder = value;
			}
		}
		private string _ClientFolder;
		private bool _ClientFolder_set;

		public bool? AddToClientStartMenu
		{
			get
			{
				return _AddToClientStartMenu;
			}
			set
			{
				_AddToClientStartMenu_set = true;
				_AddToClientStartMenu = value;
			}
		}
		private bool? _AddToClientStartMenu;
		private bool _AddToClientStartMenu_set;

		public string StartMenuFolder
		{
			get
			{
				return _StartMenuFolder;
			}
			set
			{
				_StartMenuFolder_set = true;
				_StartMenuFolder = value;
			}
		}
		private string _StartMenuFolder;
		private bool _StartMenuFolder_set;

		public bool? AddToClientDesktop
		{
			get
			{
				return _AddToClientDesktop;
			}
			set
			{
				_AddToClientDesktop_set = true;
				_AddToClientDesktop = value;
			}
		}
		private bool? _AddToClientDesktop;
		private bool _AddToClientDesktop_set;

		public bool? ConnectionsThroughAccessGatewayAllowed
		{
			get
			{
				return _ConnectionsThroughAccessGatewayAllowed;
			}
			set
			{
				_ConnectionsThroughAccessGatewayAllowed_set = true;
				_ConnectionsThroughAccessGatewayAllowed = value;
			}
		}
		private bool? _ConnectionsThroughAccessGatewayAllowed;
		private bool _ConnectionsThroughAccessGatewayAllowed_set;

		public bool? AccessSessionConditionsEnabled
		{
			get
			{
				return _AccessSessionConditionsEnabled;
			}
			set
			{
				_AccessSessionConditionsEnabled_set = true;
				_AccessSessionConditionsEnabled = value;
			}
		}
		private bool? _AccessSessionConditionsEnabled;
		private bool _AccessSessionConditionsEnabled_set;

		public bool? OtherConnectionsAllowed
		{
			get
			{
				return _OtherConnectionsAllowed;
			}
			set
			{
				_OtherConnectionsAllowed_set = true;
				_OtherConnectionsAllowed = value;
			}
		}
		private bool? _OtherConnectionsAllowed;
		private bool _OtherConnectionsAllowed_set;

		public string[] AccessSessionConditions
		{
			get
			{
				return _AccessSessionConditions;
			}
			set
			{
				_AccessSessionConditions_set = true;
				_AccessSessionConditions = value;
			}
		}
		private string[] _AccessSessionConditions;
		private bool _AccessSessionConditions_set;

		public string[] FileTypeNames
		{
			get
			{
				return _FileTypeNames;
			}
			set
			{
				_FileTypeNames_set = true;
				_FileTypeNames = value;
			}
		}
		private string[] _FileTypeNames;
		private bool _FileTypeNames_set;

		/// <summary>
		/// No range check is made here; any int, zero or negative included, is handed to the cmdlet
		/// as it is.
		/// </summary>
		public int? InstanceLimit
		{
			get
			{
				return _InstanceLimit;
			}
			set
			{
				_InstanceLimit_set = true;
				_InstanceLimit = value;
			}
		}
		private int? _InstanceLimit;
		private bool _InstanceLimit_set;

		public bool? MultipleInstancesPerUserAllowed
		{
			get
			{
				return _MultipleInstancesPerUserAllowed;
			}
			set
			{
				_MultipleInstancesPerUserAllowed_set = true;
				_MultipleInstancesPerUserAllowed = value;
			}
		}
		private bool? _MultipleInstancesPerUserAllowed;
		private bool _MultipleInstancesPerUserAllowed_set;

		/// <summary>
		/// Stored as the enum but sent as text by the Command getter; see the conversion there.
		/// </summary>
		public CpuPriorityLevel? CpuPriorityLevel
		{
			get
			{
				return _CpuPriorityLevel;
			}
			set
			{
				_CpuPriorityLevel_set = true;
				_CpuPriorityLevel = value;
			}
		}
		private CpuPriorityLevel? _CpuPriorityLevel;
		private bool _CpuPriorityLevel_set;

		public AudioType? AudioType
		{
			get
			{
				return _AudioType;
			}
			set
			{
				_AudioType_set = true;
				_AudioType = value;
			}
		}
		private AudioType? _AudioType;
		private bool _AudioType_set;

		public bool? AudioRequired
		{
			get
			{
				return _AudioRequired;
			}
			set
			{
				_AudioRequired_set = true;
				_AudioRequired = value;
			}
		}
		private bool? _AudioRequired;
		private bool _AudioRequired_set;

		public bool? SslConnectionEnabled
		{
			get
			{
				return _SslConnectionEnabled;
			}
			set
			{
				_SslConnectionEnabled_set = true;
				_SslConnectionEnabled = value;
			}
		}
		private bool? _SslConnectionEnabled;
		private bool _SslConnectionEnabled_set;

		public EncryptionLevel? EncryptionLevel
		{
			get
			{
				return _EncryptionLevel;
			}
			set
			{
				_EncryptionLevel_set = true;
				_EncryptionLevel = value;
			}
		}
		private EncryptionLevel? _EncryptionLevel;
		private bool _EncryptionLevel_set;

		public bool? EncryptionRequired
		{
			get
			{
				return _EncryptionRequired;
			}
			set
			{
				_EncryptionRequired_set = true;
				_EncryptionRequired = value;
			}
		}
		private bool? _EncryptionRequired;
		private bool _EncryptionRequired_set;

		public bool? WaitOnPrinterCreation
		{
			get
			{
				return _WaitOnPrinterCreation;
			}
			set
			{
				_WaitOnPrinterCreation_set = true;
				_WaitOnPrinterCreation = value;
			}
		}
		private bool? _WaitOnPrinterCreation;
		private bool _WaitOnPrinterCreation_set;

		/// <summary>
		/// Unlike ColorDepth and the other enum-backed settings, this is already a string and is
		/// sent without conversion.
		/// </summary>
		public string WindowType
		{
			get
			{
				return _WindowType;
			}
			set
			{
				_WindowType_set = true;
				_WindowType = value;
			}
		}
		private string _WindowType;
		private bool _WindowType_set;

		public ColorDepth? ColorDepth
		{
			get
			{
				return _ColorDepth;
			}
			set
			{
				_ColorDepth_set = true;
				_ColorDepth = value;
			}
		}
		private ColorDepth? _ColorDepth;
		private bool _ColorDepth_set;

		public bool? TitleBarHidden
		{
			get
			{
				return _TitleBarHidden;
			}
			set
			{
				_TitleBarHidden_set = true;
				_TitleBarHidden = value;
			}
		}
		private bool? _TitleBarHidden;
		private bool _TitleBarHidden_set;

		public bool? MaximizedOnStartup
		{
			get
			{
				return _MaximizedOnStartup;
			}
			set
			{
				_MaximizedOnStartup_set = true;
				_MaximizedOnStartup = value;
			}
		}
		private bool? _MaximizedOnStartup;
		private bool _MaximizedOnStartup_set;

		public string ProfileLocation
		{
			get
			{
				return _ProfileLocation;
			}
			set
			{
				_ProfileLocation_set = true;
				_ProfileLocation = value;
			}
		}
		private string _ProfileLocation;
		private bool _ProfileLocation_set;

		public string ProfileProgramName
		{
			get
			{
				return _ProfileProgramName;
			}
			set
			{
				_ProfileProgramName_set = true;
				_ProfileProgramName = value;
			}
		}
		private string _ProfileProgramName;
		private bool _ProfileProgramName_set;

		public string ProfileProgramArguments
		{
			get
			{
				return _ProfileProgramArguments;
			}
			set
			{
				_ProfileProgramArguments_set = true;
				_ProfileProgramArguments = value;
			}
		}
		private string _ProfileProgramArguments;
		private bool _ProfileProgramArguments_set;

		public string[] AlternateProfiles
		{
			get
			{
				return _AlternateProfiles;
			}
			set
			{
				_AlternateProfiles_set = true;
				_AlternateProfiles = value;
			}
		}
		private string[] _AlternateProfiles;
		private bool _AlternateProfiles_set;

		public bool? OfflineAccessAllowed
		{
			get
			{
				return _OfflineAccessAllowed;
			}
			set
			{
				_OfflineAccessAllowed_set = true;
				_OfflineAccessAllowed = value;
			}
		}
		private bool? _OfflineAccessAllowed;
		private bool _OfflineAccessAllowed_set;

		/// <summary>
		/// Like the other enum settings, this is kept typed here and only turned into text when the
		/// command is built.
		/// </summary>
		public StreamedAppCachingOption? CachingOption
		{
			get
			{
				return _CachingOption;
			}
			set
			{
				_CachingOption_set = true;
				_CachingOption = value;
			}
		}
		private StreamedAppCachingOption? _CachingOption;
		private bool _CachingOption_set;

		public bool? RunAsLeastPrivilegedUser
		{
			get
			{
				return _RunAsLeastPrivilegedUser;
			}
			set
			{
				_RunAsLeastPrivilegedUser_set = true;
				_RunAsLeastPrivilegedUser = value;
			}
		}
		private bool? _RunAsLeastPrivilegedUser;
		private bool _RunAsLeastPrivilegedUser_set;

		public string ContentAddress
		{
			get
			{
				return _ContentAddress;
			}
			set
			{
				_ContentAddress_set = true;
				_ContentAddress = value;
			}
		}
		private string _ContentAddress;
		private bool _ContentAddress_set;

		/// <summary>
		/// Handled the same way as PassThru: an assigned false is sent as false, not omitted. Its
		/// parameter is the last one added before the inherited ones.
		/// </summary>
		public bool? Force
		{
			get
			{
				return _Force;
			}
			set
			{
				_Force_set = true;
				_Force = value;
			}
		}
		private bool? _Force;
		private bool _Force_set;

		/// <summary>
		/// Builds a new Command object on every read, so property changes made between reads show
		/// up in the next one, and Command objects already returned are not touched. Parameters are
		/// added in the order the properties are declared, each under its property's exact name,
		/// with the value read through the getter at the time of the read.
		/// </summary>
		public override Command Command
		{
			get
			{
				// The cmdlet name is fixed; the instance only decides which parameters go with it.
				var command = new Command("Set-XAApplication");

				// Always true for instances built with the constructor, since that constructor
				// assigns BrowserName.
				if (_BrowserName_set)
				{
					command.Parameters.Add("BrowserName", BrowserName);
				}

				if (_PassThru_set)
				{
					command.Parameters.Add("PassThru", PassThru);
				}

				if (_Description_set)
				{
					command.Parameters.Add("Description", Description);
				}

				if (_Enabled_set)
				{
					command.Parameters.Add("Enabled", Enabled);
				}

				if (_HideWhenDisabled_set)
				{
					command.Parameters.Add("HideWhenDisabled", HideWhenDisabled);
				}

				if (_CommandLineExecutable_set)
				{
					command.Parameters.Add("CommandLineExecutable", CommandLineExecutable);
				}

				if (_WorkingDirectory_set)
				{
					command.Parameters.Add("WorkingDirectory", WorkingDirectory);
				}

				if (_ServerNames_set)
				{
					command.Parameters.Add("ServerNames", ServerNames);
				}

				if (_WorkerGroupNames_set)
				{
					command.Parameters.Add("WorkerGroupNames", WorkerGroupNames);
				}

				if (_AnonymousConnectionsAllowed_set)
				{
					command.Parameters.Add("AnonymousConnectionsAllowed", AnonymousConnectionsAllowed);
				}

				if (_Accounts_set)
				{
					command.Parameters.Add("Accounts", Accounts);
				}

				// The byte array is added as it is, with no encoding; EncodedIconData below
				// carries a string instead.
				if (_IconData_set)
				{
					command.Parameters.Add("IconData", IconData);
				}

				if (_EncodedIconData_set)
				{
					command.Parameters.Add("EncodedIconData", EncodedIconData);
				}

				if (_ClientFolder_set)
				{
					command.Parameters.Add("ClientFolder", ClientFolder);
				}

				if (_AddToClientStartMenu_set)
				{
					command.Parameters.Add("AddToClientStartMenu", AddToClientStartMenu);
				}

				if (_StartMenuFolder_set)
				{
					command.Parameters.Add("StartMenuFolder", StartMenuFolder);
				}

				if (_AddToClientDesktop_set)
				{
					command.Parameters.Add("AddToClientDesktop", AddToClientDesktop);
				}

				if (_ConnectionsThroughAccessGatewayAllowed_set)
				{
					command.Parameters.Add("ConnectionsThroughAccessGatewayAllowed", ConnectionsThroughAccessGatewayAllowed);
				}

				if (_AccessSessionConditionsEnabled_set)
				{
					command.Parameters.Add("AccessSessionConditionsEnabled", AccessSessionConditionsEnabled);
				}

				if (_OtherConnectionsAllowed_set)
				{
					command.Parameters.Add("OtherConnectionsAllowed", OtherConnectionsAllowed);
				}

				if (_AccessSessionConditions_set)
				{
					command.Parameters.Add("AccessSessionConditions", AccessSessionConditions);
				}

				if (_FileTypeNames_set)
				{
					command.Parameters.Add("FileTypeNames", FileTypeNames);
				}

				if (_InstanceLimit_set)
				{
					// Added as a nullable int, so an assigned null is sent as a null value rather
					// than zero.
					command.Parameters.Add("InstanceLimit", InstanceLimit);
				}

				if (_MultipleInstancesPerUserAllowed_set)
				{
					command.Parameters.Add("MultipleInstancesPerUserAllowed", MultipleInstancesPerUserAllowed);
				}

				if (_CpuPriorityLevel_set)
				{
					// Nullable enums are turned into text: a set value becomes its ToString
					// result, such as the member name. An assigned null stays null rather than
					// becoming the empty string that ToString on an empty Nullable would give.
					command.Parameters.Add("CpuPriorityLevel", CpuPriorityLevel == null ? null : CpuPriorityLevel.ToString());
				}

				if (_AudioType_set)
				{
					command.Parameters.Add("AudioType", AudioType == null ? null : AudioType.ToString());
				}

				if (_AudioRequired_set)
				{
					command.Parameters.Add("AudioRequired", AudioRequired);
				}

				if (_SslConnectionEnabled_set)
				{
					command.Parameters.Add("SslConnectionEnabled", SslConnectionEnabled);
				}

				if (_EncryptionLevel_set)
				{
					command.Parameters.Add("EncryptionLevel", EncryptionLevel == null ? null : EncryptionLevel.ToString());
				}

				if (_EncryptionRequired_set)
				{
					command.Parameters.Add("EncryptionRequired", EncryptionRequired);
				}

				if (_WaitOnPrinterCreation_set)
				{
					command.Parameters.Add("WaitOnPrinterCreation", WaitOnPrinterCreation);
				}

				if (_WindowType_set)
				{
					// Passed as stored; no ToString is needed because the property is already a
					// string.
					command.Parameters.Add("WindowType", WindowType);
				}

				if (_ColorDepth_set)
				{
					command.Parameters.Add("ColorDepth", ColorDepth == null ? null : ColorDepth.ToString());
				}

				if (_TitleBarHidden_set)
				{
					command.Parameters.Add("TitleBarHidden", TitleBarHidden);
				}

				if (_MaximizedOnStartup_set)
				{
					command.Parameters.Add("MaximizedOnStartup", MaximizedOnStartup);
				}

				if (_ProfileLocation_set)
				{
					command.Parameters.Add("ProfileLocation", ProfileLocation);
				}

				if (_ProfileProgramName_set)
				{
					command.Parameters.Add("ProfileProgramName", ProfileProgramName);
				}

				if (_ProfileProgramArguments_set)
				{
					command.Parameters.Add("ProfileProgramArguments", ProfileProgramArguments);
				}

				if (_AlternateProfiles_set)
				{
					command.Parameters.Add("AlternateProfiles", AlternateProfiles);
				}

				if (_OfflineAccessAllowed_set)
				{
					command.Parameters.Add("OfflineAccessAllowed", OfflineAccessAllowed);
				}

				if (_CachingOption_set)
				{
					// Uses the same null-preserving conversion as CpuPriorityLevel, applied to the
					// StreamedAppCachingOption value.
					command.Parameters.Add("CachingOption", CachingOption == null ? null : CachingOption.ToString());
				}

				if (_RunAsLeastPrivilegedUser_set)
				{
					command.Parameters.Add("RunAsLeastPrivilegedUser", RunAsLeastPrivilegedUser);
				}

				if (_ContentAddress_set)
				{
					command.Parameters.Add("ContentAddress", ContentAddress);
				}

				if (_Force_set)
				{
					command.Parameters.Add("Force", Force);
				}

				// Called after every application parameter, so whatever the base contributes
				// follows them in the collection; the command is returned only after this step has
				// run.
				AddCommonParameters(command);

				return command;
			}
		}

		/// <summary>
		/// Runs lazily as an iterator: nothing is converted until the caller enumerates, and any
		/// exception from a conversion surfaces during enumeration rather than at this call.
		/// </summary>
		public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
		{
			// A null result set yields an empty sequence instead of throwing.
			if (results != null)
			{
				foreach (var item in results)
				{
					// Each item is converted on its own, so a failed conversion of one item does
					// not depend on the items before it.
					var result = PSObjectHelper.ConvertTo<XAApplication>(item);
					// Items that convert to null are dropped, so the output can hold fewer
					// elements than the input; for example, three PSObjects where one converts to
					// null give two applications.
					if (result != null)
					{
						yield return result;
					}
				}
			}
		}
	}
}
