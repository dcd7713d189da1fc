/*
 * Carries the details of one connector release: who it is for and who raised it, its name,
 * description and source branch, three version strings, and flags that set how the upgrade is
 * applied. The type holds data only; `Sample` builds a filled-in example instance.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    public sealed class ConnectorReleaseModel
    {
        public string CustomerName { get; set; }

        public string ReleaseName { get; set; }

        public string Originator { get; set; }

        public string Description { get; set; }

        public string SourceBranchName { get; set; }

        /// <summary>
        /// The versions are kept as plain strings, and nothing here checks their format.
        /// </summary>
        public string ConnectorVersion { get; set; }        

        public string ConnectorComponentsVersion { get; set; }

        public string ConnectorPrerequisitesVersion { get; set; }

        public bool PrerequisitesMandatory { get; set; }

        public bool HotFix { get; set; }

        public bool IsCritical { get; set; }

        public bool MaintenanceOverride { get; set; }

        public bool RebootBeforeUpgrade { get; set; }

        /// <summary>
        /// This builds a new instance on every read, so a caller can change it without affecting
        /// later reads. `CustomerName` and `SourceBranchName` stay null, and `IsCritical` keeps its
        /// default of false.
        /// </summary>
        internal static ConnectorReleaseModel Sample
            => new ConnectorReleaseModel
            {
                ReleaseName = "release-a",
                Originator = "OriginatorUserName",
                Description = "ProductionBuild",
                ConnectorVersion = "1.0.0.0",
                ConnectorComponentsVersion = "1.0.0.0",
                ConnectorPrerequisitesVersion = "1.0.0.0",
                PrerequisitesMandatory = false,
                HotFix = false,
                RebootBeforeUpgrade = false,
                MaintenanceOverride = false
            };
    }
}
