/*
 * One manifest's row in ReleaseInfoSummary: release metadata and installer versions together with
 * TotalCustomers and the IsStable, IsHotFix and IsCritical flags. Unlike ConnectorManifest it
 * carries no interface and no converter, so it deserializes as itself. The bundle map may be null.
 * Sample sets TotalCustomers to 10 and two flags to false, leaving Id, names and versions null.
 */
using System.Collections.Generic;
using http = System.Net.Http;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorManifestSummary
    {
        public string Id { get; set; }
        public string ReleaseName { get; set; }
        public string Originator { get; set; }

        public string Description { get; set; }

        public string SourceBranchName { get; set; }

        public string PreRequisiteVersion { get; set; }
        public bool PreRequisiteMandatory { get; set; }

        public string BootstrapperVersion { get; set; }
        public string ComponentsVersion { get; set; }

        public int TotalCustomers { get; set; }
        public bool IsStable { get; set; }
        public bool IsHotFix { get; set; }
        public bool IsCritical { get; set; }

        public Dictionary<string,string>? ConnectorApplianceBundle { get; set; }

        internal static ConnectorManifestSummary Sample =>
            new ConnectorManifestSummary
            {
                TotalCustomers = 10,
                IsStable = false,
                IsHotFix = false
            };
    }
}
