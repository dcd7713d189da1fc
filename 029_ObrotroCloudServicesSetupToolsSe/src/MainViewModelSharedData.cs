/*
 * Holds the state an installer UI session carries, entirely as settable properties: services such
 * as the installation manager, resource provider, dialog host, wizard and logger, the outcome
 * flags, the error and warning lists, and connectivity and machine data. The nested
 * ConfigurationSettings groups the values of the configuration step: the token, the discovered
 * customers and locations, the chosen customer, profile and location, browser-related flags, the
 * terms of service and the service URLs. Nothing here sets a default, so every list and nested
 * object stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall;

namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    public sealed class MainViewModelSharedData
    {
        public string ApplicationId { get; set; }

        public InstallationManager InstallationManager { get; set; }

        public IResourceProvider ResourceProvider { get; set; }

        public IDialogHost DialogHost { get; set; }

        public Wizard Wizard { get; set; }

        public bool Success { get; set; }

        public bool Canceled { get; set; }

        public bool Configure { get; set; }

        public ConfigurationSettings Configuration { get; set; }

        public Exception Exception { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Null until assigned, so a caller must create the list before anything is added to it.
        /// </summary>
        public IList<string> ErrorList { get; set; }

        public IList<string> WarningList { get; set; }

        public SharedConnectivityData SharedConnectivityData { get; set; }

        public InstallerMode InstallerMode { get; set; }

        /// <summary>
        /// Whether the machine is already registered as a connector.
        /// </summary>
        public bool IsRegistered { get; set; }

        /// <summary>
        /// The processors, memory and disk space found on the machine.
        /// </summary>
        public MachineResources DetectedMachineResources { get; set; }

        /// <summary>
        /// A separate object reached through Configuration; it is null until assigned, just like
        /// the outer properties.
        /// </summary>
        public sealed class ConfigurationSettings
        {
            public string CasToken { get; set; }

            public IList<CustomerData> DiscoveredCustomers { get; set; }

            public IList<LocationData> DiscoveredLocations { get; set; }

            /// <summary>
            /// The selection is held as plain strings rather than a CustomerData reference, so
            /// whoever sets these must keep them matched to the entry that was chosen.
            /// </summary>
            public string SelectedCustomerName { get; set; }

            public string SelectedCustomerOrgId { get; set; }

            public string SelectedServiceProfile { get; set; }

            public string SelectedLocationId { get; set; }

            public bool NoValidCertificate { get; set; }

            public bool EscIsOn { get; set; }

            public bool CookiesDisabled { get; set; }

            public TermsOfServiceData TermsOfService { get; set; }

            public bool IsEmbargoed { get; set; }

            public string DownloadUrl { get; set; }

            public string GalnozoServiceUrlFormat { get; set; }
        }
    }
}
