using System.Collections.Generic;
using http = System.Net.Http;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    /// <summary>
    /// Carries no Id, so identity is assigned when the manifest is stored.
    /// </summary>
    public sealed class ConnectorManifestCreateModel
    {
        public string ReleaseName { get; set; }
        public string Originator { get; set; }

        public string Description { get; set; }

        public string SourceBranchName { get; set; }
        public string PreRequisiteVersion { get; set; }
        /// <summary>
        /// Plain bool, so an omitted value reads as false.
        /// </summary>
        public bool PreRequisiteMandatory { get; set; }

        public string BootstrapperVersion { get; set; }
        public string ComponentsVersion { get; set; }
        /// <summary>
        /// IsHotFix here but IsHotfix on ConnectorNewManifest; serializers that compare names
        /// case-sensitively treat them as different fields.
        /// </summary>
        public bool IsHotFix { get; set; }
        public bool IsCritical { get; set; }

        /// <summary>
        /// Obsolete. This used to specify a list of connectors to be pre-deployed. The list was limited to one
        /// Microsot Store app. The reason for removing this was that the list of components defined in a manifest should match
        /// whatever was specified in the bundle at any given time, across all connectors in the repository. If a change in consituent
        /// elements was required the manifest should be promoted to a higher version.
        /// Obsolete. Backwards compatability is maintained throughout the call chain, but this property is DEPRECATED and will be ignored.
        /// One day the code will be deleted. For now the code supports backwards compatability, even though this member is SILENTLY ignored, but
        /// user interfaces should stop referencing this, ASAP as it will be deleted one day.
        /// </summary>
        public string? ConnectorApplianceBundleId { get; set; }
        /// <summary>
        /// Nullable; the obsolete BundleId above is ignored, so this dictionary is what describes
        /// bundle contents.
        /// </summary>
        public Dictionary<string,string>? ConnectorApplianceBundle { get; set; }

        /// <summary>
        /// Release name, originator and bundle are left unset, so only the versions are filled.
        /// </summary>
        internal static ConnectorManifestCreateModel Sample => new ConnectorManifestCreateModel
        {
            PreRequisiteVersion = "1.0.0.0",
            BootstrapperVersion = "2.0.0.0",
            ComponentsVersion = "3.0.0.0",
        };
    }
}
