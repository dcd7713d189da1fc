namespace Obrotro.CloudServices.AgentHub.Api
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Obrotro.CloudServices.ApiModels.Sanitize;
    using Obrotro.CloudServices.ApiModels.Validation;
    using Newtonsoft.Json;

    /// <summary>
    /// Class containing the properties for Cloud Connector (Edge Server) resource.
    /// </summary>
    public sealed class EdgeServerModel
    {
        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Id.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Fqdn.
        /// </summary>
        [Sanitize]
        [Identifier]
        public string Fqdn { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource role.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Role { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource windows security identifier.
        /// </summary>
        [Sanitize]
        [Identifier]
        public string WindowsSid { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource location.
        /// </summary>
        [Sanitize]
        [Identifier]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource status whether connected or not.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource current version.
        /// </summary>
        [Sanitize]
        [VersionType]
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource current bootstrapper version.
        /// </summary>
        [Sanitize]
        [VersionType]
        public string CurrentBootstrapperVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource expected version.
        /// </summary>
        [Sanitize]
        [VersionType]
        public string ExpectedVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource expected bootstrapper version.
        /// </summary>
        [Sanitize]
        [VersionType]
        public string ExpectedBootStrapperVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource versioning state.
        /// </summary>
        [Sanitize]
        [CustomEnum(typeof(VersionState))]
        public string VersionState { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource upgrading version.
        /// </summary>
        [Sanitize]
        [VersionType]
        public string UpgradingVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource upgrading status.
        /// </summary>
        [Sanitize]
        [CustomEnum(typeof(UpgradingStatus))]
        public string UpgradingStatus { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource upgrading fail reason, if failed upgrade.
        /// </summary>
        [Sanitize]
        [CustomEnum(typeof(FailedUpgradeReason), Required = false)]
        public string FailedUpgradeReason { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource last upgrade attempt date.
        /// </summary>
        public DateTime? LastUpgradeDate { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource last upgrade completed date.
        /// </summary>
        public DateTime? LastUpgradeCompletedDate { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource last contact date.
        /// </summary>
        public DateTime? LastContactDate { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource lease end date time.
        /// </summary>
        public DateTime? LeaseEndDateTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cloud Connector (Edge Server) resource is in maintenance or not.
        /// </summary>
        public bool InMaintenance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cloud Connector (Edge Server) resource is in disableupgrade or not.
        /// </summary>
        public bool UpgradeDisabled { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource connector type.
        /// </summary>
        [Sanitize]
        [CustomEnum(typeof(ConnectorType))]
        public ConnectorType ConnectorType { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerModel class.
        /// </summary>
        internal static EdgeServerModel Sample
        {
            // This builds a new instance on every read, so callers can change the returned object
            // without affecting later reads.
            get
            {
                // The enum-backed string properties are filled with the enum member names through
                // ToString, which is the form their CustomEnum attributes check against.
                // ConnectorType is typed as the enum itself, so it is assigned directly. Each
                // DateTime.MinValue goes through ToUniversalTime, which treats the Unspecified
                // value as local time and returns a value of Kind Utc. The resulting instant can
                // therefore differ from DateTime.MinValue by the local offset, so this sample may
                // serialize differently on machines in different time zones.
                // CurrentBootstrapperVersion and WindowsSid are left null in this sample.
                return new EdgeServerModel
                {
                    Id = "25892e17-80f6-415f-9c65-7395632f0223",
                    Fqdn = "connector.test.example",
                    Role = "UnifiedDefault",
                    Location = "123",
                    Status = "connected",
                    CurrentVersion = "1.0.0.0",
                    ExpectedVersion = "1.1.0.0",
                    ExpectedBootStrapperVersion = "1.0.0.0",
                    LastContactDate = DateTime.MinValue.ToUniversalTime(),
                    LastUpgradeDate = DateTime.MinValue.ToUniversalTime(),
                    LastUpgradeCompletedDate = DateTime.MinValue.ToUniversalTime(),
                    VersionState = Api.VersionState.Normal.ToString(),
                    UpgradingStatus = Api.UpgradingStatus.Upgraded.ToString(),
                    FailedUpgradeReason = Api.FailedUpgradeReason.Unknown.ToString(),
                    UpgradingVersion = "1.1.0.0",
                    LeaseEndDateTime = DateTime.MinValue.ToUniversalTime(),
                    InMaintenance = false,
                    UpgradeDisabled = false,
                    ConnectorType = Api.ConnectorType.Windows
                };
            }
        }
    }

    /// <summary>
    /// Represents an msi product installed on the Cloud Connector (Edge Server) resource.
    /// </summary>
    public sealed class EdgeServerMsiProductModel
    {
        /// <summary>
        /// Gets or sets the product code of the msi.
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the product name of the msi.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the product version of the msi.
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the publisher of the msi.
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this msi is a bundle (such Clean_Removal.exe or Clean_Upgrade_Runner). Value will be true it this
        /// msi is a bundle. Otherwise the value will be false.
        /// </summary>
        public bool IsBundle { get; set; }

        /// <summary>
        /// Gets or sets the upgrade code of the msi.
        /// </summary>
        public Guid? UpgradeCode { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerMsiProductModel class.
        /// </summary>
        internal static EdgeServerMsiProductModel Sample
        {
            get
            {
                // ProductCode is kept as a braced GUID string, while UpgradeCode is a nullable
                // Guid. The null here shows that a product may report no upgrade code. IsBundle
                // false marks a plain msi rather than a bundle.
                return new EdgeServerMsiProductModel()
                {
                    ProductCode = "{376B7AB0-E95D-4561-8193-93D4D4DA58AE}",
                    ProductName = "Obrotro Cloud Services Agent WatchDog",
                    ProductVersion = "5.28.0.0",
                    Publisher = "Obrotro Systems, Inc",
                    IsBundle = false,
                    UpgradeCode = null,
                };
            }
        }
    }

    /// <summary>
    /// Represents the results of a local msi operation.
    /// </summary>
    public sealed class EdgeServerMsiProductOperationModel
    {
        /// <summary>
        /// Gets or sets the operation exist code.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Gets or sets the output message for the operation.
        /// </summary>
        [Sanitize]
        [StringLength(8192)]
        public string Message { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerMsiProductOperationModel class.
        /// </summary>
        internal static EdgeServerMsiProductOperationModel Sample
        {
            get
            {
                // Message is limited to 8192 characters by StringLength.
                return new EdgeServerMsiProductOperationModel()
                {
                    ExitCode = 0,  // ERROR_SUCCESS
                    Message = "OK"
                };
            }
        }
    }

    /// <summary>
    /// Represents the results of a local msi operation. This class also contains the original operation name.
    /// Note that this class should not be exposed as an API model because it contains properties unsuitable for an API model.
    /// </summary>
    public sealed class EdgeServerMsiProductOperationModelInternal
    {
        /// <summary>
        /// Gets or sets the operation exist code.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Gets or sets the output message for the operation.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the MsiOperation value for this operation.
        /// </summary>
        public MsiOperation Operation { get; set; }

        /// <summary>
        /// Gets or sets the list of msi products after the operation.
        /// </summary>
        public IList<EdgeServerMsiProductModel> Products { get; set; }
    }

    /// <summary>
    /// Class containing the properties for Cloud Connector (Edge Server) resource query.
    /// </summary>
    public sealed class EdgeServerQueryModel
    {
        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Location.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to retrieve extended data.
        /// </summary>
        [Sanitize]
        public bool ExtendedData { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource connector type.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string ConnectorType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to retrieve expected version.
        /// </summary>
        [Sanitize]
        public bool? RetrieveExpectedVersion { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerQueryModel class.
        /// </summary>
        internal static EdgeServerQueryModel Sample
        {
            // nameof yields the member name "All" at compile time, so renaming the enum member
            // updates this string too. ConnectorType stays a string here, checked only as a
            // ShortString. RetrieveExpectedVersion is left null, which is distinct from an
            // explicit false.
            get
            {
                // ExtendedData is a plain bool, so omitting it is the same as sending false.
                return new EdgeServerQueryModel
                {
                    Location = "123",
                    ExtendedData = false,
                    ConnectorType = nameof(Api.ConnectorType.All),
                };
            }
        }
    }

    /// <summary>
    /// Represents the input parameters for Cloud Connector (Edge Server) resource reboot operation.
    /// </summary>
    public sealed class EdgeServerRebootModel
    {
        /// <summary>
        /// Gets or sets the customer Id.
        /// </summary>
        [Sanitize]
        [CustomerId(isLowerCaseValidationRequired: false)]
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Id.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        [AntiXss]
        [Required(AllowEmptyStrings = false)]
        public string EdgeServerId { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRebootModel class.
        /// </summary>
        internal static EdgeServerRebootModel Sample
        {
            // EdgeServerId comes from Guid.NewGuid on every read, so two reads of this sample
            // never match. Do not use it where a stable value is needed. The GUID string form
            // satisfies GuidDataType.
            get
            {
                // CustomerId "acme" is lower case, although CustomerId here is declared with
                // isLowerCaseValidationRequired set to false.
                return new EdgeServerRebootModel
                {
                    CustomerId = "acme",
                    EdgeServerId = Guid.NewGuid().ToString()
                };
            }
        }
    }

    /// <summary>
    /// Represents the input parameters for Cloud Connector (Edge Server) resource reboot operation.
    /// </summary>
    public sealed class EdgeServerRecreateServiceHostModel
    {
        /// <summary>
        /// Gets or sets the customer Id.
        /// </summary>
        [Sanitize]
        [CustomerId(isLowerCaseValidationRequired: false)]
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Id.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        [Required(AllowEmptyStrings = false)]
        public string EdgeServerId { get; set; }

        /// <summary>
        /// Gets or sets the service Host type.
        /// </summary>
        [Sanitize]
        [ShortString]
        [Required(AllowEmptyStrings = false)]
        public string ServiceHost { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRecreateServiceHostModelModel class.
        /// </summary>
        internal static EdgeServerRecreateServiceHostModel Sample
        {
            // This creates a fresh instance per read, with a new random server Id each time.
            get
            {
                // EdgeServerId is regenerated on each access with Guid.NewGuid, so this sample is
                // not deterministic. ServiceHost must be a non-empty ShortString to satisfy its
                // Required attribute.
                return new EdgeServerRecreateServiceHostModel
                {
                    CustomerId = "acme",
                    EdgeServerId = Guid.NewGuid().ToString(),
                    ServiceHost = "PrivilegedCmd"
                };
            }
        }
    }

    /// <summary>
    /// Represents the status of the RecreateServiceHost.
    /// </summary>
    public sealed class EdgeServerRecreateServiceHostResultModel
    {
        /// <summary>
        /// Gets or sets the service path.
        /// </summary>
        public string ServicePath { get; set; }

        /// <summary>
        /// Gets or sets the status of recreating the service host.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRecreateServiceHostResultModel class.
        /// </summary>
        internal static EdgeServerRecreateServiceHostResultModel Sample
        {
            get
            {
                // Status true pairs with a success message. ServicePath and Message carry no
                // validation attributes on this result model.
                return new EdgeServerRecreateServiceHostResultModel
                {
                    ServicePath = @"AgentSystem/Secret",
                    Status = true,
                    Message = "Successfully able to recreate the channel"
                };
            }
        }
    }

    /// <summary>
    /// Represents the registry getter result.
    /// </summary>
    public sealed class EdgeServerRegistryResultModel
    {
        // Note: This is a wrapper object because the agentsystem GetRegistry method returns an untyped (string) object, so we can't change the data type.
        // However, registry values can be typed from 0 to 4294967295 or negative equivalent, so today they would all fall into double.
        // In this way we ensure that any future change to the value type doesn't change the method signature here.
        // All values are actually read as whatever they are, the type just describes the upper-bounds of the returned value.

        /// <summary>
        /// Gets or sets the read value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRegistryResultModel class.
        /// </summary>
        internal static EdgeServerRegistryResultModel Sample
        {
            // The wrapper keeps Value typed as object so the registry value type can change
            // without changing this signature, as the note above the property explains.
            get
            {
                // Value is a boxed int here. Json.NET writes it as a plain JSON number, but when
                // the JSON is read back into an object-typed property, an integer comes back as
                // Int64 rather than Int32. Compare values numerically, not by their runtime type.
                return new EdgeServerRegistryResultModel
                {
                    Value = 100,
                };
            }
        }
    }

    /// <summary>
    /// Represents the input parameters for Cloud Connector (Edge Server) resource restore package operation.
    /// </summary>
    public sealed class EdgeServerRestorePackageBundleModel
    {
        /// <summary>
        /// Gets or sets the package version to be restored.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the package name.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Package { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRestorePackageBundleModel class.
        /// </summary>
        internal static EdgeServerRestorePackageBundleModel Sample
        {
            get
            {
                // Version is kept as a four-part string, constrained only by ShortString, not
                // parsed as a version.
                return new EdgeServerRestorePackageBundleModel
                {
                    Version = "4.120.0.12345",
                    Package = "connectorcomponents",
                };
            }
        }
    }

    /// <summary>
    /// Represents the result of restoring a package.
    /// </summary>
    public sealed class EdgeServerRestorePackageBundleResultModel
    {
        /// <summary>
        /// Gets or sets the result status message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerRestorePackageBundleResultModel class.
        /// </summary>
        internal static EdgeServerRestorePackageBundleResultModel Sample
        {
            get
            {
                // Message is free text with no length or sanitize attribute.
                return new EdgeServerRestorePackageBundleResultModel
                {
                    Message = "ok"
                };
            }
        }
    }

    /// <summary>
    /// Represents the service management class for Cloud Connector (Edge Server) resource.
    /// </summary>
    public sealed class EdgeServerServiceModel
    {
        /// <summary>
        /// Gets or sets the state of a service.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public ServiceStatusType ServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets the StartupType of a service.
        /// </summary>
        public ServiceStartupType StartupType { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServerServiceModel class.
        /// </summary>
        internal static EdgeServerServiceModel Sample
        {
            get
            {
                // Both properties are enums, so they serialize by Json.NET's default handling
                // unless a converter is applied elsewhere.
                return new EdgeServerServiceModel
                {
                    ServiceStatus = ServiceStatusType.Running,
                    StartupType = ServiceStartupType.Manual
                };
            }
        }
    }

    /// <summary>
    /// Represents the results to get Cloud Connector (Edge Server) resource with extended data.
    /// </summary>
    public sealed class EdgeServersGetResultModel
    {
        /// <summary>
        /// Gets an example instance of the EdgeServersGetResultModel class.
        /// </summary>
        internal static EdgeServersGetResultModel Sample
        {
            // Unlike EdgeServerModel.Sample, LeaseEndDateTime here is the raw DateTime.MinValue
            // with Kind Unspecified. Json.NET by default writes such a value without a zone
            // designator, so the two samples render the same field in different forms. Status,
            // LastContactDate, ExpectedVersion, ExpectedBootStrapperVersion, VersionState and
            // WindowsSid are left null. This result type carries no validation attributes, so none
            // of its values are checked here.
            get
            {
                // The Location value here is free text, while the other samples use "123". This
                // model has no Identifier attribute on Location that would reject it.
                return new EdgeServersGetResultModel
                {
                    Id = "25892e17-80f6-415f-9c65-7395632f0223",
                    Fqdn = "connector.test.example",
                    Role = "UnifiedDefault",
                    Location = "Fort Lauderdale",
                    CurrentVersion = "1.0.0.0",
                    CurrentBootstrapperVersion = "1.0.0.0",
                    InMaintenance = false,
                    LeaseEndDateTime = DateTime.MinValue,
                    UpgradeDisabled = false,
                    ConnectorType = ConnectorType.Windows,
                };
            }
        }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Fqdn.
        /// </summary>
        public string Fqdn { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource role.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource windows security identifier.
        /// </summary>
        public string WindowsSid { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource location.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource current version.
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource current bootstrapper version.
        /// </summary>
        public string CurrentBootstrapperVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource expected version.
        /// </summary>
        public string ExpectedVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource expected bootstrapper version.
        /// </summary>
        public string ExpectedBootStrapperVersion { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource versioning state.
        /// </summary>
        public string VersionState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cloud Connector (Edge Server) resource is in maintenance or not.
        /// </summary>
        public bool InMaintenance { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource lease end date time.
        /// </summary>
        public DateTime? LeaseEndDateTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cloud Connector (Edge Server) resource is in upgradedisable or not.
        /// </summary>
        public bool UpgradeDisabled { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource connector type.
        /// </summary>
        public ConnectorType ConnectorType { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource status whether connected or not.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource last contact date.
        /// </summary>
        public DateTime? LastContactDate { get; set; }
    }

    /// <summary>
    /// Class containing the properties for Cloud Connector (Edge Server) resource updates.
    /// </summary>
    public sealed class EdgeServersUpdateModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether to stop upgrade process on Cloud Connector (Edge Server) instances.
        /// </summary>
        public bool? DisableUpgrade { get; set; }

        /// <summary>
        /// Gets or sets the Role of the Cloud Connector (Edge Server) resource.
        /// </summary>
        [Sanitize]
        [ShortString]
        [AntiXss]
        public string Role { get; set; }

        /// <summary>
        /// Gets an example instance of the EdgeServersUpdateModel class.
        /// </summary>
        internal static EdgeServersUpdateModel Sample
        {
            get
            {
                // DisableUpgrade is nullable, so the explicit false here is a supplied value,
                // different from null, which leaves it unspecified. Role passes through Sanitize,
                // ShortString and AntiXss.
                return new EdgeServersUpdateModel
                {
                    DisableUpgrade = false,
                    Role = "UnifiedDefault"
                };
            }
        }

    }

    /// <summary>
    /// Class containing the properties for Cloud Connector (Edge Server) resource patching.
    /// </summary>
    public sealed class EdgeServerUpdateModel
    {
        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource location.
        /// </summary>
        [Sanitize]
        [Identifier]
        [AntiXss]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether upgrades are disabled for the Cloud Connector (Edge Server) resource.
        /// </summary>
        public bool? DisableUpgrade { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource role.
        /// </summary>
        [Sanitize]
        [ShortString]
        [AntiXss]
        public string Role { get; set; }

        /// <summary>
        /// Gets an example instance of the edgeServerUpdateModelClass.
        /// </summary>
        internal static EdgeServerUpdateModel Sample
        {
            get
            {
                // As in EdgeServersUpdateModel, DisableUpgrade false is an explicit value, not an
                // omitted one. Location must satisfy Identifier and AntiXss.
                return new EdgeServerUpdateModel
                {
                    Location = "123",
                    DisableUpgrade = false,
                    Role = "UnifiedDefault"
                };
            }
        }
    }

    /// <summary>
    /// Represents the update result of a Cloud Connector (Edge Server) resource.
    /// </summary>
    public sealed class EdgeServerUpdateResultModel
    {
        /// <summary>
        /// Gets an example instance of the EdgeServerUpdateResultModel class.
        /// </summary>
        internal static EdgeServerUpdateResultModel Sample
        {
            get
            {
                // Id uses GUID string form to satisfy GuidDataType on the result model.
                return new EdgeServerUpdateResultModel
                {
                    Id = "55892e17-80f6-415f-9c65-7395632f0223",
                    Location = "123",
                    Role = "UnifiedDefault"
                };
            }
        }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource Id.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource location.
        /// </summary>
        [Sanitize]
        [Identifier]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the Cloud Connector (Edge Server) resource role.
        /// </summary>
        [Sanitize]
        [ShortString]
        public string Role { get; set; }
    }

    /// <summary>
    /// Represents the service management class for Cloud Connector (Edge Server) resource with service name.
    /// </summary>
    public sealed class EdgeServerUpdateServiceModel
    {
        /// <summary>
        /// Gets or sets the name of the Windows service running inside the Cloud Connector (Edge Server) resource.
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the state of a service.
        /// </summary>
        public ServiceStatusType ServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets the StartupType of a service.
        /// </summary>
        public ServiceStartupType StartupType { get; set; }
    }

    /// <summary>
    /// Represents the options used to get an Azure Service Bus connection for a customer.
    /// </summary>
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public class GetServiceBusConnectionOptions
    {
        /// <summary>
        /// Gets or sets the customer's subscription service availability type.
        /// </summary>
        public SubscriptionAvailabilityType? Availability { get; set; }

        /// <summary>
        /// Gets an example instance of the GetServiceBusConnectionOptions class.
        /// </summary>
        internal static GetServiceBusConnectionOptions Sample
        {
            get
            {
                // Availability is nullable; the sample sets Paid so the documented shape shows a
                // value. The class itself is marked Obsolete.
                return new GetServiceBusConnectionOptions
                {
                    Availability = SubscriptionAvailabilityType.Paid
                };
            }
        }
    }

    /// <summary>
    /// Represents an API model of a localized string.
    /// </summary>
    public sealed class LocalizedStringModel
    {
        /// <summary>
        /// Gets or sets the language associated with the content of the localized string.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Sanitize]
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the content of the localized string.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Sanitize]
        public string Content { get; set; }
    }

    /// <summary>
    /// Connection model for accessing the logging queue service bus for posting and retrieval logs.
    /// </summary>
    public class LogQueueConnectionModel
    {
        /// <summary>
        /// Gets or sets the Queue name.
        /// </summary>
        public string QueueName { get; set; }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets an example instance of the LogQueueConnectionModel class.
        /// </summary>
        internal static LogQueueConnectionModel Sample
        {
            get
            {
                // The connection string follows the Service Bus format: an Endpoint, a
                // SharedAccessKeyName and a SharedAccessKey separated by semicolons. QueueName is
                // passed separately from the endpoint.
                return new LogQueueConnectionModel
                {
                    QueueName = "agentlogging-queue",
                    ConnectionString = "Endpoint=sb://agent-logging.servicebus.example/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=<shared-access-key>"
                };
            }
        }
    }

    /// <summary>
    /// Class containing the properties for Notification Events model.
    /// </summary>
    public sealed class NotificationEventModel
    {
        /// <summary>
        /// Gets or sets the identifier of the customer to whom the notification event belongs.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the category of the notification.
        /// </summary>
        public AgentNotificationCategory? Category { get; set; }

        /// <summary>
        /// Gets or sets the severity of the notification.
        /// </summary>
        [Required]
        public AgentNotificationSeverity? Severity { get; set; }

        /// <summary>
        /// Gets or sets the description of the notification.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the globalized decscription of the notification.
        /// </summary>
        public IList<LocalizedStringModel> GlobalizedDescription { get; set; }

        /// <summary>
        /// Gets or sets the created date of the notification.
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the updated date of the notification.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets the last notified date of the notification.
        /// </summary>
        public DateTime? LastNotifiedDate { get; set; }

        /// <summary>
        /// Gets an example instance of the NotificationEvents class.
        /// </summary>
        internal static NotificationEventModel Sample
        {
            // This builds a new event on each read.
            get
            {
                // All three timestamps come from DateTime.UtcNow, read separately, so they can
                // differ by a few ticks and change on every access. Severity is carried by the
                // [Required] attribute on its property, yet it is left unset in this sample.
                // GlobalizedDescription is left null.
                return new NotificationEventModel
                {
                    CustomerId = "acme",
                    Description = "exampledescription",
                    Category = AgentNotificationCategory.UpdateFailure,
                    CreatedDate = DateTime.UtcNow,
                    UpdatedDate = DateTime.UtcNow,
                    LastNotifiedDate = DateTime.UtcNow,
                };
            }
        }
    }

    /// <summary>
    /// Class containing the details of notification events.
    /// </summary>
    public sealed class NotificationEventsModel
    {
        /// <summary>
        /// Gets or sets the collection of notification events.
        /// </summary>
        public IEnumerable<NotificationEventModel> Items { get; set; }

        /// <summary>
        /// Gets an example instance of the NotificationEventsModel class.
        /// </summary>
        internal static NotificationEventsModel Sample
        {
            // Items is declared as IEnumerable, but a List is supplied, so the sample serializes
            // as a JSON array.
            get
            {
                // The list is created per access. Its two events share every field except
                // CustomerId. Every timestamp is read from DateTime.UtcNow on its own, so no two
                // values are guaranteed to be equal.
                return new NotificationEventsModel
                {
                    Items = new List<NotificationEventModel>()
                    {
                        new NotificationEventModel
                        {
                            // Unlike NotificationEventModel.Sample, this item sets Severity, which
                            // carries the [Required] attribute on its property.
                            CustomerId = "acme",
                            Category = AgentNotificationCategory.UpdateFailure,
                            Description = "exampledescription",
                            Severity = AgentNotificationSeverity.Error,
                            CreatedDate = DateTime.UtcNow,
                            UpdatedDate = DateTime.UtcNow,
                            LastNotifiedDate = DateTime.UtcNow,
                        },
                        new NotificationEventModel
                        {
                            CustomerId = "acme2",
                            Category = AgentNotificationCategory.UpdateFailure,
                            Description = "exampledescription",
                            Severity = AgentNotificationSeverity.Error,
                            CreatedDate = DateTime.UtcNow,
                            UpdatedDate = DateTime.UtcNow,
                            LastNotifiedDate = DateTime.UtcNow
                        }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Class containing the properties for Notification rule model.
    /// </summary>
    public sealed class NotificationRuleModel
    {
        /// <summary>
        /// Gets or sets the customer Id for the notification rule.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the title of the notification rule.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the globalized title of the notification rule.
        /// </summary>
        public IList<LocalizedStringModel> GlobalizedTitle { get; set; }

        /// <summary>
        /// Gets or sets the severity of the notification rule.
        /// </summary>
        public AgentNotificationSeverity? Severity { get; set; }

        /// <summary>
        /// Gets or sets the category of the notification rule.
        /// </summary>
        public AgentNotificationCategory? Category { get; set; }

        /// <summary>
        /// Gets or sets the time interval in minutes to report the notiifications.
        /// </summary>
        public int TimeIntervalInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the created date of the notification rule.
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the updated date of the notification rule.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets an example instance of the notification rule class.
        /// </summary>
        internal static NotificationRuleModel Sample
        {
            // This creates a new rule on each access, with timestamps taken at the moment it is
            // read.
            get
            {
                // TimeIntervalInMinutes is derived from seven days: 7 × 24 × 60 = 10080 minutes.
                // This is a whole number, so the cast to int loses nothing. CreatedDate and
                // UpdatedDate come from DateTime.UtcNow, so they change on every read and the
                // serialized sample is never stable between calls. Category and Severity are
                // nullable, and both are set here.
                return new NotificationRuleModel
                {
                    CustomerId = "acme",
                    Title = "exampletitle",
                    Severity = AgentNotificationSeverity.Error,
                    Category = AgentNotificationCategory.UpdateFailure,
                    TimeIntervalInMinutes = (int)TimeSpan.FromDays(7).TotalMinutes,
                    CreatedDate = DateTime.UtcNow,
                    UpdatedDate = DateTime.UtcNow,
                };
            }
        }
    }

    /// <summary>
    /// Class containing the details of notification rules.
    /// </summary>
    public sealed class NotificationRulesModel
    {
        /// <summary>
        /// Gets or sets the collection of notification rules.
        /// </summary>
        public IEnumerable<NotificationRuleModel> Items { get; set; }

        /// <summary>
        /// Gets an example instance of the NotificationRulesModel class.
        /// </summary>
        internal static NotificationRulesModel Sample
        {
            // Each read allocates a new List, so callers can add to or remove from Items freely.
            get
            {
                // The rules list is built anew on each access. Both rules share the same title,
                // severity, category and seven-day interval, and differ only by CustomerId.
                return new NotificationRulesModel
                {
                    Items = new List<NotificationRuleModel>()
                    {
                        new NotificationRuleModel
                        {
                            // 10080 minutes is seven days; see NotificationRuleModel.Sample.
                            CustomerId = "acme",
                            Title = "exampletitle",
                            Severity = AgentNotificationSeverity.Error,
                            Category = AgentNotificationCategory.UpdateFailure,
                            TimeIntervalInMinutes = (int)TimeSpan.FromDays(7).TotalMinutes,
                            CreatedDate = DateTime.UtcNow,
                            UpdatedDate = DateTime.UtcNow,
                        },
                        new NotificationRuleModel
                        {
                            CustomerId = "acme1",
                            Title = "exampletitle",
                            Severity = AgentNotificationSeverity.Error,
                            Category = AgentNotificationCategory.UpdateFailure,
                            TimeIntervalInMinutes = (int)TimeSpan.FromDays(7).TotalMinutes,
                            CreatedDate = DateTime.UtcNow,
                            UpdatedDate = DateTime.UtcNow,
                        }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Class containing the properties for ProcessNotificationEvent.
    /// </summary>
    public sealed class ProcessNotificationEventModel
    {
        /// <summary>
        /// Gets or sets the customerId of the processnotificationevent.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets an example instance of the procesnotificationeventmodel class.
        /// </summary>
        internal static ProcessNotificationEventModel Sample
        {
            get
            {
                // CustomerId is the only field. It carries no validation attributes here, so an
                // empty or null value is not rejected by this model.
                return new ProcessNotificationEventModel
                {
                    CustomerId = "acme",
                };
            }
        }
    }

    /// <summary>
    /// Encapsulates metadata about a provider container and its execution requirements.
    /// </summary>
    public sealed class ProviderManifestContainer
    {
        /// <summary>
        /// Gets or sets the name of the container.
        /// </summary>
        /// <remarks>
        /// A container is identified by its name and the host to which it belongs.
        /// </remarks>
        [JsonProperty("name")]
        [Sanitize]
        [ShortString]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the location of the container's binaries.
        /// </summary>
        /// <remarks>
        /// The image format is "%server%/%service%:%version%", where:
        /// * %server% is the address to a docker registry.
        /// * %service% identifies the service implemented by this container, e.g. pluginmanager/pluginmanager-service.
        /// * %version% is the version of the container's binaries to use.
        ///
        /// Note that servers may be omitted, in this case the address to the default Obrotro registry is used.
        /// For example: pluginmanager/pluginmanager-service:3.9.0.0
        /// </remarks>
        [JsonProperty("pullImage")]
        [Sanitize]
        [LongString]
        public string PullImage { get; set; }

        /// <summary>
        /// Gets or sets an optional command to execute.
        /// </summary>
        /// <remarks>
        /// If not specified the default command from the container image is used.
        /// </remarks>
        [JsonProperty("runImage")]
        [Sanitize]
        [LongString]
        public string RunImage { get; set; }

        /// <summary>
        /// Gets or sets the ports that are made available from the container to the host.
        /// </summary>
        /// <remarks>
        /// If not specified no ports are made available.
        /// </remarks>
        [JsonProperty("ports")]
        [Sanitize]
        public IEnumerable<string> Ports { get; set; }

        /// <summary>
        /// Gets or sets a collection of "KEY=VALUE" strings, defining explicit values for environment variables inside the container.
        /// </summary>
        /// <remarks>
        /// If not specified no additional environment is set, variables from the container image are still preserved.
        /// </remarks>
        [JsonProperty("environment")]
        public IEnumerable<string> Environment { get; set; }

        /// <summary>
        /// Gets or sets a collection of Linux capabilities that will be added to the container at startup.
        /// </summary>
        /// <remarks>
        /// This allows modules to starts with additional permissions required for their execution.
        /// In general services should prefer obtaining capabilities at runtime, rather than creating containers
        /// with unrestricted privileged access. Unrestricted privileged access is not supported on Windows Server Core.
        ///
        /// Capability names should be specified without the CAP_ prefix, and it is recommended that containers
        /// specify the exact capabilities they depend on.
        /// </remarks>
        [JsonProperty("cap-add")]
        public IEnumerable<string> Capabilities { get; set; }

        /// <summary>
        /// Gets or sets the CPU relative share to pass to containers, by default Windows containers are limited to half a core's worth of CPU time.
        /// </summary>
        [JsonProperty("cpu-shares")]
        [Sanitize]
        [IntNumber]
        public int? CpuShares { get; set; }

        /// <summary>
        /// Gets or sets the memory limit (in bytes) to impose on the container; by default Windows containers are limited to 2GB memory.
        /// </summary>
        /// <remarks>
        /// This is a hard limit and can prevent a container from starting if the machine doesn't have enough available memory.
        ///
        /// If set to 0, then no limit is imposed on the container.
        ///
        /// Note that this property has limited effectiveness on Windows Server Core and may trigger abrupt service restarts.
        /// </remarks>
        [JsonProperty("mem-reservation")]
        [Sanitize]
        [IntNumber]
        public int? MemoryReservation { get; set; }

        /// <summary>
        /// Gets or sets the amount of time (in seconds) to wait after sending SIGTERM before sending SIGKILL.
        /// </summary>
        [JsonProperty("stop-grace-period")]
        [Sanitize]
        [IntNumber]
        public int? StopGracePeriod { get; set; }
    }

    /// <summary>
    /// Data Object to deserialize the connector.info file
    /// </summary>
    public sealed class ProviderManifest
    {
        /// <summary>
        /// Gets or sets the ID of this provider manifest.
        /// </summary>
        /// <remarks>
        /// A manifest is identified by its ID and the version for that ID.
        /// </remarks>
        [JsonProperty("id")]
        [Sanitize]
        [GuidDataType]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of this provider manifest
        /// </summary>
        [JsonProperty("name")]
        [Sanitize]
        [ShortString]
        [Required(AllowEmptyStrings = false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets the ManifestType of this manifest.
        /// </summary>
        [JsonProperty("basetype")]
        [Required(AllowEmptyStrings = false)]
        public ManifestType BaseType => ManifestType.ConnectorApplianceProvider;

        /// <summary>
        /// Gets or sets a value indicating whether this manifest is a hotfix.
        /// </summary>
        /// <remarks>
        /// Hotfixes have relaxed version constraints, they have support status separate to their underlying cumulative update
        /// and can be revoked without regard to their version.
        /// </remarks>
        [JsonProperty("ishotfix")]
        public bool IsHotfix { get; set; }

        /// <summary>
        /// Gets or sets information about the state of the canary release and any age restrictions for the release.
        /// </summary>
        [JsonProperty("canarystateinfo")]
        public ConnectorCanary.CanaryStateInfo CanaryStateInfo { get; set; }

        /// <summary>
        /// Gets or sets the version of this provider.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the description of this provider.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the SHA-1 hash of the provider that generated this manifest.
        /// </summary>
        [JsonProperty("lastCommit")]
        public string LastCommit { get; set; }

        /// <summary>
        /// Gets or sets the date of release for this provider.
        /// </summary>
        [JsonProperty("releaseDate")]
        public DateTime ReleaseDate { get; set; }

        /// <summary>
        /// Gets or sets the tools provider API version that this provider release is designed to work with.
        /// </summary>
        [JsonProperty("platformVersion")]
        public string PlatformVersion { get; set; }

        /// <summary>
        /// Gets or sets which hosts are required to run this provider.
        /// </summary>
        [JsonProperty("dependsOn")]
        public IEnumerable<string> DependsOn { get; set; }

        /// <summary>
        /// Gets remnant of invalid json property name. Backwards compatibility measure.
        /// </summary>
        [Obsolete("Use dependsOn instead of depends-on")]
        [JsonProperty("depends-on")]
        public IEnumerable<string> LegacyDependsOn { get; private set; }

        /// <summary>
        /// Gets or sets the arbitrary properties of this provider. This structure is treated opaquely.
        /// </summary>
        [JsonProperty("properties")]
        public object Properties { get; set; }

        /// <summary>
        /// Gets or sets the containers that must be provisioned for this provider.
        ///
        /// Each container has a name (unique to each host), the location of the container image, and optionally environment variables or commands that are overridden
        /// to be consumed at runtime.
        /// </summary>
        [JsonProperty("containers")]
        public object Containers { get; set; }

        /// <summary>
        /// Gets an example instance of the ProviderManifest class.
        /// </summary>
        internal static ProviderManifest Sample
        {
            // This builds a fresh manifest on each read, so the DependsOn list is never shared
            // between callers.
            get
            {
                // BaseType is missing from the initializer because it is an expression-bodied
                // getter that always returns ConnectorApplianceProvider. LegacyDependsOn is
                // filled only by deserialization, so it is not set here and reads as null.
                // Properties and Containers are left null. DateTime.Parse is called without a
                // culture, so it uses the current culture; the ISO-style input still parses, and
                // the result has Kind Unspecified. Id is in GUID form, as GuidDataType expects,
                // and Percentage 100 is paired with the Normal canary state.
                return new ProviderManifest
                {
                    Id = "8ff4cafd-942b-4fdd-b111-fd8d06271233",
                    Name = "Sample",
                    Version = "19.01.0.12",
                    Description = "A sample provider manifest",
                    LastCommit = "09c393cd9695b3657e3fb8855d92b2e9f1ceec8a",
                    ReleaseDate = DateTime.Parse("2019-03-11T19:14:32"),
                    IsHotfix = false,
                    CanaryStateInfo = new ConnectorCanary.CanaryStateInfo
                    {
                        State = ConnectorCanary.CanaryStates.Normal,
                        Percentage = 100
                    },
                    PlatformVersion = "19.01.0.0",
                    DependsOn = new List<string>
                    {
                        "sample-service-0",
                        "sample-service-1"
                    },
                };
            }
        }
    }
}
