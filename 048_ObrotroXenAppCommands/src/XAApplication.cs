/*
 * Describes a published application as a serializable set of settings: name and folder, launch
 * command and profile, client shortcuts, connection and session rules, instance limits, audio,
 * encryption, window display, streaming caching and alternate profiles. The public constructor
 * records only BrowserName from a command-line string, and ToString returns it, so that name is
 * what identifies the object in text. Every other property is nullable or a reference type and
 * stays null until set through an internal setter or by deserialization. A null therefore means no
 * value was supplied, not false or zero.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// The KnownType entry lets DataContractSerializer accept an XAApplicationReport wherever an
    /// XAApplication is declared in a contract.
    /// </summary>
    [DataContractAttribute()]
    [KnownType(typeof(XAApplicationReport))]
    public class XAApplication : XAObject
    {
        #region Constructors
        internal XAApplication()
        { 
        }

        /// <summary>
        /// Chains to the internal constructor, which runs the XAObject constructor and so records
        /// the local MachineName before BrowserName is checked and set. Null or empty names throw
        /// ArgumentNullException.
        /// </summary>
        public XAApplication(string str)
            : this()
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // BrowserName is the only property this constructor fills. DisplayName, ApplicationId
            // and every other setting remain null.
            this.BrowserName = str;
        }
        #endregion
        [DataMemberAttribute]
        public ApplicationType? ApplicationType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? PreLaunch
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string DisplayName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ApplicationId
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string Description
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string FolderPath
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string BrowserName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? Enabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? HideWhenDisabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public int? SequenceNumber
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? LoadBalancingApplicationCheckEnabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ContentAddress
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string CommandLineExecutable
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string WorkingDirectory
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ProfileLocation
        {
            get;
            internal set;
        }

        [DataMemberAttribute]
        public string ProfileProgramName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ProfileProgramArguments
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? AnonymousConnectionsAllowed
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ClientFolder
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? AddToClientStartMenu
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string StartMenuFolder
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? AddToClientDesktop
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? ConnectionsThroughAccessGatewayAllowed
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? OtherConnectionsAllowed
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? AccessSessionConditionsEnabled
        {
            get;
            internal set;
        }
        /// <summary>
        /// No constructor assigns this array, so code reading it must handle null as well as an
        /// empty array.
        /// </summary>
        [DataMemberAttribute]
        public string[] AccessSessionConditions
        {
            get;
            internal set;
        }
        /// <summary>
        /// Nullable like the other settings, so null here means no limit value was supplied, which
        /// is different from zero.
        /// </summary>
        [DataMemberAttribute]
        public int? InstanceLimit
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? MultipleInstancesPerUserAllowed
        {
            get;
            internal set;
        }
        /// <summary>
        /// The enum-valued settings here and below are nullable, so an unset level is null rather
        /// than the enum's default member.
        /// </summary>
        [DataMemberAttribute]
        public CpuPriorityLevel? CpuPriorityLevel
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public AudioType? AudioType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? AudioRequired
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? SslConnectionEnabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public EncryptionLevel? EncryptionLevel
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? EncryptionRequired
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? WaitOnPrinterCreation
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string WindowType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public ColorDepth? ColorDepth
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? TitleBarHidden
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? MaximizedOnStartup
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? OfflineAccessAllowed 
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public StreamedAppCachingOption? CachingOption 
        {
            get;
            internal set;
        }
        /// <summary>
        /// Like AccessSessionConditions, this array may be null, not just empty, when no profiles
        /// were supplied.
        /// </summary>
        [DataMemberAttribute]
        public AlternateProfile[] AlternateProfiles
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? RunAsLeastPrivilegedUser
        {
            get;
            internal set;
        }
        #region Overrides
        /// <summary>
        /// Returns null for an instance made by the internal constructor or deserialized without a
        /// BrowserName.
        /// </summary>
        public override string ToString()
        {
            return this.BrowserName;
        }
        #endregion
    }
}
