namespace Obrotro.XenApp.Commands
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;

	// Interface-only classes
    /// <summary>
    /// Represents access rights for a folder to an administrator.
    /// </summary>
    [DataContract]
	public class AdministratorFolder
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="AdministratorFolder"/> class.
        /// </summary>
        internal AdministratorFolder() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministratorFolder"/> class by using a string that holds the folder path and its <see cref="FolderPrivilege"/> values.
        /// </summary>
        /// <param name="str">Folder path of a folder granted access rights.</param>
        public AdministratorFolder(string str)
        {
            // Null and empty input both raise ArgumentNullException, so callers cannot tell the
            // two cases apart by exception type.
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form is "path:priv1,priv2". Empty pieces are dropped, so a leading,
            // trailing or doubled colon is ignored rather than read as an empty path or empty
            // list.
            string[] strCollection = str.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            // Exactly one non-empty path and one non-empty privilege list are required. A path
            // that itself holds a colon, such as "C:\Apps:View", splits into three parts and is
            // rejected here.
            if (strCollection.Length != 2)
            {
                throw new ArgumentException(LocalizedStrings.InvalidStringRepresentation, "str");
            }

            this.FolderPath = strCollection[0];
            
            var privsStr = strCollection[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Each privilege name must match a FolderPrivilege member name exactly in case; an
            // unknown name makes Enum.Parse throw ArgumentException and the whole constructor
            // fails. Empty entries are dropped, so "Folder:A,,B" yields two privileges, and a
            // duplicated name yields a duplicated entry.
            this.FolderPrivileges = privsStr.Select((perm) => (FolderPrivilege)Enum.Parse(typeof(FolderPrivilege), perm)).ToArray();
        }

        /// <summary>
        /// Gets folder path of a folder granted access rights.
        /// </summary>
        [DataMember] public string FolderPath { get; internal set; }

        /// <summary>
        /// Gets the set of access rights for a folder. 
        /// </summary>
        [DataMember] public FolderPrivilege[] FolderPrivileges { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // A null privilege array yields a null string rather than "path: ", so callers must
            // handle null from ToString. A null FolderPath with privileges set still formats, with
            // an empty path before the colon.
            if (this.FolderPrivileges == null)
            {
                return null;
            }
            var strs = this.FolderPrivileges.Select((p) => p.ToString()).ToArray();

            // The output puts a space after the colon and after each comma, for example "Apps: A,
            // B". The constructor splits only on ':' and ',', so parsing this text keeps those
            // spaces on the pieces.
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", this.FolderPath, string.Join(", ", strs));
        }
	}


    /// <summary>
    /// Represents the alternate location for a user profile.
    /// </summary>
    [DataContract]
	public class AlternateProfile
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="AlternateProfile"/> class.
        /// </summary>
        internal AlternateProfile() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AlternateProfile"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an AlternateProfile object.</param>
        public AlternateProfile(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form is "range=location". Empty pieces are dropped, so "=loc" or "range="
            // leave a single piece and fail the check below.
            string[] strCollection = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            // A location or range that itself contains '=' splits into more than two pieces and is
            // rejected.
            if (strCollection.Length != 2)
            {
                throw new ArgumentException(LocalizedStrings.InvalidAlternateProfile, "str");
            }

            this.IPRange = strCollection[0];
            this.ProfileLocation = strCollection[1];
        }

        /// <summary>
        /// Gets the path to the profile in this IP range.
        /// </summary>
        [DataMember] public string ProfileLocation { get; internal set; }

        /// <summary>
        /// Gets an IP range.
        /// </summary>
        [DataMember] public string IPRange { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Both parts must be set to produce a text form; if either is null the result is null
            // instead of a half-built "range=" string.
            if ((this.IPRange == null) || (this.ProfileLocation == null))
            {
                return null;
            }

            return this.IPRange + "=" + this.ProfileLocation;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAAutoReplicatedPrinterDriver : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAAutoReplicatedPrinterDriver"/> class.
        /// </summary>
        internal XAAutoReplicatedPrinterDriver() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAAutoReplicatedPrinterDriver"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAAutoReplicatedPrinterDriver object.</param>
        public XAAutoReplicatedPrinterDriver(string str)
        {
            // Only the driver name comes from the text form; ServerName, Overwrite and DriverId
            // stay at their defaults (null) on this path.
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.DriverName = str;
        }

        /// <summary>
        /// Gets printer driver name on a XenApp server.
        /// </summary>
        [DataMember] public string DriverName { get; internal set; }

        /// <summary>
        /// Gets printer driver server on a XenApp Server.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets whether to reinstall the print driver.
        /// </summary>
        [DataMember] public bool? Overwrite { get; internal set; }

        /// <summary>
        /// Gets print driver's id number.
        /// </summary>
        [DataMember] public string DriverId { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // The text form is the driver name alone, so two drivers with the same name on
            // different servers print the same.
            return this.DriverName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAFolder : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAFolder"/> class.
        /// </summary>
        internal XAFolder() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAFolder"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAFolder object.</param>
        public XAFolder(string str)
        {
            // The whole string is taken as the path with no splitting, so colons and other
            // separators are kept as given.
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.FolderPath = str;
        }

        /// <summary>
        /// Gets a folder path.
        /// </summary>
        [DataMember] public string FolderPath { get; internal set; }

        /// <summary>
        /// Gets a folder guid.
        /// </summary>
        [DataMember] public string FolderId { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Returns null when built through the internal constructor and FolderPath was never
            // set.
            return this.FolderPath;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XALoadEvaluator : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XALoadEvaluator"/> class.
        /// </summary>
        internal XALoadEvaluator() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XALoadEvaluator"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XALoadEvaluator object.</param>
        public XALoadEvaluator(string str)
        {
            // Only the name is set from text; every Enabled flag stays false and every threshold
            // array stays null on this path.
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.LoadEvaluatorName = str;
        }

        /// <summary>
        /// Gets the name of the load evaluator.
        /// </summary>
        [DataMember] public string LoadEvaluatorName { get; internal set; }

        /// <summary>
        /// Gets the id of the load evaluator.
        /// </summary>
        [DataMember] public string LoadEvaluatorId { get; internal set; }

        /// <summary>
        /// Gets the description of the load evaluator.
        /// </summary>
        [DataMember] public string Description { get; internal set; }

        /// <summary>
        /// Gets whether the load evaluator is a built-in evaluator.
        /// </summary>
        [DataMember] public bool IsBuiltIn { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool ApplicationUserLoadEnabled { get; internal set; }
        
        /// <summary>
        /// Gets the application users per point.
        /// </summary>
        [DataMember] public int? ApplicationUserLoad { get; internal set; }

        /// <summary>
        /// Gets the name that is used to compute the user load of an application.
        /// </summary>
        [DataMember] public string ApplicationBrowserName { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool ContextSwitchesEnabled { get; internal set; }
        
        /// <summary>
        /// Gets switches range for the thresholds.
        /// </summary>
        [DataMember] public int[] ContextSwitches { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool CpuUtilizationEnabled { get; internal set; }
        
        /// <summary>
        /// Gets cpu thresholds for each load.
        /// </summary>
        [DataMember] public int[] CpuUtilization { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool DiskDataIOEnabled { get; internal set; }
        
        /// <summary>
        /// Gets disk thresholds for the load.
        /// </summary>
        [DataMember] public int[] DiskDataIO { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool DiskOperationsEnabled { get; internal set; }
        
        /// <summary>
        /// Gets operations range for the thresholds.
        /// </summary>
        [DataMember] public int[] DiskOperations { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool IPRangesEnabled { get; internal set; }
        
        /// <summary>
        /// Gets if clients are allowed to log on to the IP range.
        /// </summary>
        [DataMember] public bool? IPRangesAllowed { get; internal set; }
        
        /// <summary>
        /// Gets A list of IP ranges.
        /// </summary>
        [DataMember] public string[] IPRanges { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool LoadThrottlingEnabled { get; internal set; }
        
        /// <summary>
        /// Gets the maximum number of connections per server.
        /// </summary>
        [DataMember] public LogOnImpact? LoadThrottling { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool MemoryUsageEnabled { get; internal set; }
        
        /// <summary>
        /// Gets memory thresholds for the load.
        /// </summary>
        [DataMember] public int[] MemoryUsage { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool PageFaultsEnabled { get; internal set; }
        
        /// <summary>
        /// Gets page fault thresholds for the load.
        /// </summary>
        [DataMember] public int[] PageFaults { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool PageSwapsEnabled { get; internal set; }
        
        /// <summary>
        /// Gets page swap thresholds for the load.
        /// </summary>
        [DataMember] public int[] PageSwaps { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool ScheduleEnabled { get; internal set; }

        /// <summary>
        /// Gets the schedule for monday.
        /// </summary>
        [DataMember] public string[] MondaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for tuesday.
        /// </summary>
        [DataMember] public string[] TuesdaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for wednesday.
        /// </summary>
        [DataMember] public string[] WednesdaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for thursday.
        /// </summary>
        [DataMember] public string[] ThursdaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for friday.
        /// </summary>
        [DataMember] public string[] FridaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for saturday.
        /// </summary>
        [DataMember] public string[] SaturdaySchedule { get; internal set; }
        
        /// <summary>
        /// Gets the schedule for sunday.
        /// </summary>
        [DataMember] public string[] SundaySchedule { get; internal set; }

        /// <summary>
        /// Gets whether this factor is applied to the load evaluation.
        /// </summary>
        [DataMember] public bool ServerUserLoadEnabled { get; internal set; }
        
        /// <summary>
        /// Gets the number of session users allowed per load point.
        /// </summary>
        [DataMember] public int? ServerUserLoad { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Returns null if the evaluator was created without a name.
            return this.LoadEvaluatorName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAClientModule : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAClientModule"/> class.
        /// </summary>
        internal XAClientModule() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAClientModule"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAClientModule object.</param>
        public XAClientModule(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the file name is set; FileSize stays 0 and FileLastModifiedDate stays null on
            // this path.
            this.FileName = str;
        }

        /// <summary>
        /// Gets the name of the client-side module.
        /// </summary>
        [DataMember] public string FileName { get; internal set; }

        /// <summary>
        /// Gets the size (in bytes) of the module.
        /// </summary>
        [DataMember] public int FileSize { get; internal set; }

        /// <summary>
        /// Gets the version number of the client-side module.
        /// </summary>
        [DataMember] public string FileVersion { get; internal set; }

        /// <summary>
        /// Gets the date and time of the last modification of the client-side module.
        /// </summary>
        [DataMember] public DateTime? FileLastModifiedDate { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            return this.FileName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAPolicy : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicy"/> class.
        /// </summary>
        internal XAPolicy() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicy"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAPolicy object.</param>
        public XAPolicy(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the name is set; Enabled and Priority stay null, meaning unknown rather than
            // false or zero.
            this.PolicyName = str;
        }

        /// <summary>
        /// Gets the name of the policy.
        /// </summary>
        [DataMember] public string PolicyName { get; internal set; }

        /// <summary>
        /// Gets the unique id of the policy.
        /// </summary>
        [DataMember] public string PolicyId { get; internal set; }

        /// <summary>
        /// Gets the description of the policy.
        /// </summary>
        [DataMember] public string Description { get; internal set; }

        /// <summary>
        /// Gets whether the policy is enabled or not.
        /// </summary>
        [DataMember] public bool? Enabled { get; internal set; }

        /// <summary>
        /// Gets the priority of the policy.
        /// </summary>
        [DataMember] public int? Priority { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            return this.PolicyName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAPolicyConfiguration : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicyConfiguration"/> class.
        /// </summary>
        internal XAPolicyConfiguration() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicyConfiguration"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAPolicyConfiguration object.</param>
        public XAPolicyConfiguration(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the name is set; all state and option fields stay null on this path.
            this.PolicyName = str;
        }

        /// <summary>
        /// Gets the name of the policy.
        /// </summary>
        [DataMember] public string PolicyName { get; internal set; }

        /// <summary>
        /// Gets whether the Worker Group Preferences And Failover setting is enabled in the policy.
        /// </summary>
        [DataMember] public PolicyConfigurationState? WorkerGroupPreferenceAndFailoverState { get; internal set; }

        /// <summary>
        /// Gets the current policy's Worker Group Preferences. Worker Group names are separated by comma(,).
        /// </summary>
        [DataMember] public string[] WorkerGroupPreferences { get; internal set; }

        /// <summary>
        /// Gets whether the Streaming Delivery Protocol setting is enabled in the policy.
        /// </summary>
        [DataMember] public PolicyConfigurationState? StreamingDeliveryProtocolState { get; internal set; }

        /// <summary>
        /// Gets the streaming delivery option in the policy.
        /// </summary>
        [DataMember] public StreamingDeliveryOption? StreamingDeliveryOption { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            return this.PolicyName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAPolicyFilter : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicyFilter"/> class.
        /// </summary>
        internal XAPolicyFilter() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicyFilter"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAPolicyFilter object.</param>
        public XAPolicyFilter(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the name is set; every filter flag stays null and every list stays null on this
            // path.
            this.PolicyName = str;
        }

        /// <summary>
        /// Gets the name of the policy. 
        /// </summary>
        [DataMember] public string PolicyName { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this filter is enabled in the policy. 
        /// </summary>
        [DataMember] public bool? AccessControlEnabled { get; internal set; }
        
        /// <summary>
        /// Gets a value indicating whether to allow all connection types through the Obrotro Access Gateway.
        /// </summary>
        [DataMember] public bool? AllowConnectionsThroughAccessGateway { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether to allow other connection types.
        /// </summary>
        [DataMember] public bool? AllowOtherConnections { get; internal set; }
        
        /// <summary>
        /// Gets a list of Given string.
        /// </summary>
        [DataMember] public string[] AccessSessionConditions { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this filter is enabled in the policy. 
        /// </summary>
        [DataMember] public bool? ClientIPAddressEnabled { get; internal set; }
        
        /// <summary>
        /// Gets a value indicating whether to apply to all client IP addresses.
        /// </summary>
        [DataMember] public bool? ApplyToAllClientIPAddresses { get; internal set; }
        
        /// <summary>
        /// Gets a list of allowed IP addresses.
        /// </summary>
        [DataMember] public string[] AllowedIPAddresses { get; internal set; }
        
        /// <summary>
        /// Gets a list of denied IP addresses.
        /// </summary>
        [DataMember] public string[] DeniedIPAddresses { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this filter is enabled in the policy. 
        /// </summary>
        [DataMember] public bool? ClientNameEnabled { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether to apply to all client names.
        /// </summary>
        [DataMember] public bool? ApplyToAllClientNames { get; internal set; }
        
        /// <summary>
        /// Gets a list of allowed client names.
        /// </summary>
        [DataMember] public string[] AllowedClientNames { get; internal set; }
        
        /// <summary>
        /// Gets a list of denied client names.
        /// </summary>
        [DataMember] public string[] DeniedClientNames { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this filter is enabled in the policy. 
        /// </summary>
        [DataMember] public bool? AccountEnabled { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether to apply to all explicit accounts.
        /// </summary>
        [DataMember] public bool? ApplyToAllExplicitAccounts { get; internal set; }
        
        /// <summary>
        /// Gets a value indicating whether to apply to anonymous accounts.
        /// </summary>
        [DataMember] public bool? ApplyToAnonymousAccounts { get; internal set; }
        
        /// <summary>
        /// Gets a list of allowed account accounts.
        /// </summary>
        [DataMember] public XAAccount[] AllowedAccounts { get; internal set; }
        
        /// <summary>
        /// Gets a list of denied user accounts.
        /// </summary>
        [DataMember] public XAAccount[] DeniedAccounts { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            return this.PolicyName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAPolicySearchItem : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicySearchItem"/> class.
        /// </summary>
        internal XAPolicySearchItem() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAPolicySearchItem"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAPolicySearchItem object.</param>
        public XAPolicySearchItem(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the name is set; IsPartialMatch stays false on this path.
            this.PolicyName = str;
        }

        /// <summary>
        /// Gets a value indicating whether this filter is enabled in the policy. 
        /// </summary>
        [DataMember] public bool IsPartialMatch { get; internal set; }

        /// <summary>
        /// Gets the name of this policy.
        /// </summary>
        [DataMember] public string PolicyName { get; internal set; }

        /// <summary>
        /// Gets the description of this policy.
        /// </summary>
        [DataMember] public string Description { get; internal set; }

        /// <summary>
        /// Gets the priority of this policy.
        /// </summary>
        [DataMember] public int? Priority { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            return this.PolicyName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XASessionProcess : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XASessionProcess"/> class.
        /// </summary>
        internal XASessionProcess() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XASessionProcess"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XASessionProcess object.</param>
        public XASessionProcess(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the process name is set; ProcessId and SessionId stay 0 on this path, so such
            // an instance does not identify a running process.
            this.ProcessName = str;
        }

        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        [DataMember] public string ProcessName { get; internal set; }

        /// <summary>
        /// Gets the id of the process.
        /// </summary>
        [DataMember] public int ProcessId { get; internal set; }

        /// <summary>
        /// Gets the parent process.
        /// </summary>
        [DataMember] public uint? ParentId { get; internal set; }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        [DataMember] public int SessionId { get; internal set; }

        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets the account.
        /// </summary>
        [DataMember] public string AccountDisplayName { get; internal set; }

        /// <summary>
        /// Gets the process state.
        /// </summary>
        [DataMember] public ProcessState State { get; internal set; }

        /// <summary>
        /// Gets the time of the creation. 
        /// </summary>
        [DataMember] public DateTime? CreationTime { get; internal set; }

        /// <summary>
        /// Gets the cpu elpasped time. 
        /// </summary>
        [DataMember] public int? UserTime { get; internal set; }

        /// <summary>
        /// Gets the kernel time in 100 nanoseconds units.
        /// </summary>
        [DataMember] public int? KernelTime { get; internal set; }

        /// <summary>
        /// Gets the process base priority.
        /// </summary>
        [DataMember] public int BasePriority { get; internal set; }

        /// <summary>
        /// Gets the peak virtual set.
        /// </summary>
        [DataMember] public int PeakVirtualSize { get; internal set; }

        /// <summary>
        /// Gets the current virtual set size.
        /// </summary>
        [DataMember] public int CurrentVirtualSize { get; internal set; }

        /// <summary>
        /// Gets the page faulted.
        /// </summary>
        [DataMember] public int PageFaultCount { get; internal set; }

        /// <summary>
        /// Gets the peak working set.
        /// </summary>
        [DataMember] public int PeakWorkingSetSize { get; internal set; }

        /// <summary>
        /// Gets the current working set.
        /// </summary>
        [DataMember] public int CurrentWorkingSetSize { get; internal set; }

        /// <summary>
        /// Gets the peak paged pool quota.
        /// </summary>
        [DataMember] public int PeakPagedPoolQuota { get; internal set; }

        /// <summary>
        /// Gets the current paged pool quota.
        /// </summary>
        [DataMember] public int CurrentPagedPoolQuota { get; internal set; }

        /// <summary>
        /// Gets the peak non paged pool quota. 
        /// </summary>
        [DataMember] public int PeakNonPagedPoolQuota { get; internal set; }

        /// <summary>
        /// Gets the page file used in bytes.
        /// </summary>
        [DataMember] public int PageFileUsage { get; internal set; }

        /// <summary>
        /// Gets the private page count.
        /// </summary>
        [DataMember] public int PrivatePageCount { get; internal set; }

        /// <summary>
        /// Gets the percent cpu load on [0, 100] scale.
        /// </summary>
        [DataMember] public double? PercentCpuLoad { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // The text form is the process name alone, so several processes with the same
            // executable name print the same.
            return this.ProcessName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAServerHotfix : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAServerHotfix"/> class.
        /// </summary>
        internal XAServerHotfix() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAServerHotfix"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAServerHotfix object.</param>
        public XAServerHotfix(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form sets only the server name, not the hotfix name; this object is
            // identified by its server in both directions.
            this.ServerName = str;
        }

        /// <summary>
        /// Gets the server name of the server hotfix.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets the name of this hotfix.
        /// </summary>
        [DataMember] public string HotfixName { get; internal set; }

        /// <summary>
        /// Gets the account this hotfix is installed in.
        /// </summary>
        [DataMember] public string InstalledBy { get; internal set; }

        /// <summary>
        /// Gets the date of installation.
        /// </summary>
        [DataMember] public DateTime? InstalledOn { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this hotfix install is valid or not.
        /// </summary>
        [DataMember] public bool Valid { get; internal set; }

        /// <summary>
        /// Gets the product this hotfix is targeted for.
        /// </summary>
        [DataMember] public string TargetProduct { get; internal set; }

        /// <summary>
        /// Gets the type of this hotfix.
        /// </summary>
        [DataMember] public string HotfixType { get; internal set; }

        /// <summary>
        /// Gets the language of this hotfix. 
        /// </summary>
        [DataMember] public string LanguageId { get; internal set; }

        /// <summary>
        /// Gets the list of hotfixes replaced by this hotfix.
        /// </summary>
        [DataMember] public string[] HotfixesReplaced { get; internal set; }

        /// <summary>
        /// Gets where to find out more info about this hotfix.
        /// </summary>
        [DataMember] public string MoreInformationAt { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Mirrors the constructor: the server name, not HotfixName, is the text form, so every
            // hotfix on one server prints the same.
            return this.ServerName;
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAServerLoad : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAServerLoad"/> class.
        /// </summary>
        internal XAServerLoad() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAServerLoad"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAServerLoad object.</param>
        public XAServerLoad(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form is the load number only, not the server name. Parsing uses the current
            // UI culture, so group separators and digits follow that culture. Negative values and
            // values above uint.MaxValue throw; non-numeric text throws FormatException.
            this.Load = uint.Parse(str, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets the load of the server. 
        /// </summary>
        [DataMember] public uint Load { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Formats with the same culture used for parsing, so the number reads back under the
            // same UI culture. ServerName is not part of the text.
            return this.Load.ToString(CultureInfo.CurrentUICulture);
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XASession : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XASession"/> class.
        /// </summary>
        internal XASession() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XASession"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XASession object.</param>
        public XASession(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form is "server:sessionId". Empty pieces are dropped, so a missing server
            // or id fails the count check below.
            string[] strCollection = str.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (strCollection.Length != 2)
            {
                throw new ArgumentException(LocalizedStrings.InvalidStringRepresentation, "str");
            }

            this.ServerName = strCollection[0];
            // The id is parsed with the current UI culture; non-numeric text throws
            // FormatException and values outside the int range throw OverflowException.
            this.SessionId = int.Parse(strCollection[1], CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        [DataMember] public int? SessionId { get; internal set; }

        /// <summary>
        /// Gets the session name.
        /// </summary>
        [DataMember] public string SessionName { get; internal set; }

        /// <summary>
        /// Gets the Server name.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets the account name.
        /// </summary>
        [DataMember] public string AccountName { get; internal set; }

        /// <summary>
        /// Gets the browser name.
        /// </summary>
        [DataMember] public string BrowserName { get; internal set; }

        /// <summary>
        /// Gets the session connection state.
        /// </summary>
        [DataMember] public SessionConnectionState? State { get; internal set; }
  
        /// <summary>
        /// Gets the session application state.
        /// </summary>
        [DataMember] public SessionApplicationState? ApplicationState { get; internal set; }

        /// <summary>
        /// Gets the client name.
        /// </summary>
        [DataMember] public string ClientName { get; internal set; }

        /// <summary>
        /// Gets the client version.
        /// </summary>
        [DataMember] public string ClientVersion { get; internal set; }

        /// <summary>
        /// Gets the loggon time.
        /// </summary>
        [DataMember] public DateTime? LogOnTime { get; internal set; }

        /// <summary>
        /// Gets the connection protocol.
        /// </summary>
        [DataMember] public SessionProtocolType? Protocol { get; internal set; }

        /// <summary>
        /// Gets the access session guid.
        /// </summary>
        [DataMember] public string AccessSessionGuid { get; internal set; }

        /// <summary>
        /// Gets the smart access filters string, separated by comma.
        /// </summary>
        [DataMember] public string[] SmartAccessFilters { get; internal set; }

        /// <summary>
        /// Gets the virtual IP.
        /// </summary>
        [DataMember] public string VirtualIP { get; internal set; }

        /// <summary>
        /// Gets the encryption level.
        /// </summary>
        [DataMember] public EncryptionLevel EncryptionLevel { get; internal set; }

        /// <summary>
        /// Gets the server buffers.
        /// </summary>
        [DataMember] public string ServerBuffers { get; internal set; }

        /// <summary>
        /// Gets the ICAClient's IP4 address.
        /// </summary>
        [DataMember] public string ClientIPV4 { get; internal set; }

        /// <summary>
        /// Gets the client buffers.
        /// </summary>
        [DataMember] public string ClientBuffers { get; internal set; }

        /// <summary>
        /// Gets the client's build number.
        /// </summary>
        [DataMember] public int? ClientBuildNumber { get; internal set; }

        /// <summary>
        /// Gets the color depth.
        /// </summary>
        [DataMember] public ColorDepth? ColorDepth { get; internal set; }

        /// <summary>
        /// Gets the client directory.
        /// </summary>
        [DataMember] public string ClientDirectory { get; internal set; }

        /// <summary>
        /// Gets the client's product id.
        /// </summary>
        [DataMember] public int? ClientProductId { get; internal set; }

        /// <summary>
        /// Gets the client address.
        /// </summary>
        [DataMember] public string ClientAddress { get; internal set; }

        /// <summary>
        /// Gets the client id.
        /// </summary>
        [DataMember] public uint? ClientId { get; internal set; }

        /// <summary>
        /// Gets the horizontal resolution.
        /// </summary>
        [DataMember] public int? HorizontalResolution { get; internal set; }

        /// <summary>
        /// Gets the vertical resolution.
        /// </summary>
        [DataMember] public int? VerticalResolution { get; internal set; }

        /// <summary>
        /// Gets the connect time.
        /// </summary>
        [DataMember] public DateTime? ConnectTime { get; internal set; }

        /// <summary>
        /// Gets the disconnect time.
        /// </summary>
        [DataMember] public DateTime? DisconnectTime { get; internal set; }

        /// <summary>
        /// Gets the last input time.
        /// </summary>
        [DataMember] public DateTime? LastInputTime { get; internal set; }

        /// <summary>
        /// Gets the current time.
        /// </summary>
        [DataMember] public DateTime? CurrentTime { get; internal set; }

        /// <summary>
        /// Gets the client cache low.
        /// </summary>
        [DataMember] public uint? ClientCacheLow { get; internal set; }

        /// <summary>
        /// Gets the client cache tiny.
        /// </summary>
        [DataMember] public uint? ClientCacheTiny { get; internal set; }

        /// <summary>
        /// Gets the client cache Xms.
        /// </summary>
        [DataMember] public uint? ClientCacheXms { get; internal set; }

        /// <summary>
        /// Gets the client cace disk.
        /// </summary>
        [DataMember] public uint? ClientCacheDisk { get; internal set; }

        /// <summary>
        /// Gets the client cache size.
        /// </summary>
        [DataMember] public uint? ClientCacheSize { get; internal set; }

        /// <summary>
        /// Gets the client cache minimum bitmap size.
        /// </summary>
        [DataMember] public uint? ClientCacheMinBitmapSize { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether Flash is enabled for a SmoothRoaming connection.
        /// </summary>
        [DataMember] public bool? FlashEnabled { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether Windows Media Player is enabled for a SmoothRoaming connection.
        /// </summary>
        [DataMember] public bool? WmpEnabled { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether DirectX is enabled for a SmoothRoaming connection.
        /// </summary>
        [DataMember] public bool? DirectXEnabled { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether USB is enabled for a SmoothRoaming connection.
        /// </summary>
        [DataMember] public bool? UsbEnabled { get; internal set; }
        
        /// <summary>
        /// Gets the client type. 
        /// </summary>
        [DataMember] public string ClientType { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Writes the same "server:id" layout the constructor accepts, for example "SRV01:3". A
            // null SessionId prints as an empty id ("SRV01:"), which the constructor would reject.
            return string.Format(CultureInfo.CurrentUICulture,
                "{0}:{1}", this.ServerName, this.SessionId);
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAStreamingSession : XAObject
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="XAStreamingSession"/> class.
        /// </summary>
        internal XAStreamingSession() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAStreamingSession"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAStreamingSession object.</param>
        public XAStreamingSession(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // The text form is "server:guid"; the guid is kept as text and not checked for format.
            string[] strCollection = str.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            // A guid or server name holding a colon splits into more pieces and is rejected.
            if (strCollection.Length != 2)
            {
                throw new ArgumentException(LocalizedStrings.InvalidStringRepresentation, "str");
            }

            this.ServerName = strCollection[0];
            this.SessionGuid = strCollection[1];
        }

        /// <summary>
        /// Gets the connection state of an application.
        /// </summary>
        [DataMember] public SessionConnectionState State { get; internal set; }

        /// <summary>
        /// Gets the session type.
        /// </summary>
        [DataMember] public byte SessionType { get; internal set; }

        /// <summary>
        /// Gets the product type.
        /// </summary>
        [DataMember] public uint ProductType { get; internal set; }

        /// <summary>
        /// Gets the session guid.
        /// </summary>
        [DataMember] public string SessionGuid { get; internal set; }

        /// <summary>
        /// Gets the session start time.
        /// </summary>
        [DataMember] public DateTime? StartTime { get; internal set; }

        /// <summary>
        /// Gets the session name.
        /// </summary>
        [DataMember] public string SessionName { get; internal set; }

        /// <summary>
        /// Gets the client ID.
        /// </summary>
        [DataMember] public string ClientId { get; internal set; }

        /// <summary>
        /// Gets the client name.
        /// </summary>
        [DataMember] public string ClientName { get; internal set; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        [DataMember] public string UserName { get; internal set; }

        /// <summary>
        /// Gets the server name.
        /// </summary>
        [DataMember] public string ServerName { get; internal set; }

        /// <summary>
        /// Gets the name of an application.
        /// </summary>
        [DataMember] public string AppName { get; internal set; }

        /// <summary>
        /// Gets the name of the session created on the back-end server.
        /// </summary>
        [DataMember] public string LaunchedBrowserName { get; internal set; }

        /// <summary>
        /// Gets the name used by the client to connect to the server.
        /// </summary>
        [DataMember] public string InitialBrowserName { get; internal set; }

        /// <summary>
        /// Gets the path to the Streaming Profile of the user profile setting in the policy. 
        /// </summary>
        [DataMember] public string FileServerPath { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Uses the invariant culture, unlike the session form, and writes the same
            // "server:guid" layout the constructor reads.
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", this.ServerName, this.SessionGuid);
        }
	}

    /// <summary>
    /// Interface-Only.
    /// </summary>
    [DataContract]
	public class XAFarm : XAObject
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="XAFarm"/> class.
        /// </summary>
        internal XAFarm() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="XAFarm"/> class by using string.
        /// </summary>
        /// <param name="str">String that represents an XAFarm object.</param>
        public XAFarm(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Only the farm name is set; ServerVersion, AdministratorType and SessionCount stay
            // null on this path.
            this.FarmName = str;
        }

        /// <summary>
        /// Gets the name of the XenApp server farm.
        /// </summary>
        [DataMember] public string FarmName { get; internal set; }

        /// <summary>
        /// Gets the version of the current server in the farm.
        /// </summary>
        [DataMember] public Version ServerVersion { get; internal set; }

        /// <summary>
        /// Gets the type of the administrator.
        /// </summary>
        [DataMember] public AdministratorType? AdministratorType { get; internal set; }

        /// <summary>
        /// Gets the number of active and disconnected sessions for the XenApp server farm.
        /// </summary>
        [DataMember] public int? SessionCount { get; internal set; }

        /// <summary>
        /// Returns a string that represents the specified object. 
        /// </summary>
        /// <returns>The string that presents the object.</returns>
        public override string ToString()
        {
            // Returns null if the farm was created without a name.
            return this.FarmName;
        }
	}
}
