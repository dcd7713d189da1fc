/*
 * Full stable connector manifest: release metadata, the three installer versions and a
 * string-to-string bundle map. StableManifestConverter builds this type for an IStableManifest
 * only when the JSON has a PreRequisiteMandatory property; otherwise it builds
 * StableManifestReleaseInfo. Sample sets only the versions.
 */
using System.Collections.Generic;
using http = System.Net.Http;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public class ConnectorManifest : IStableManifest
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
        public Dictionary<string,string> ConnectorApplianceBundle { get; set; }

        internal static ConnectorManifest Sample => new ConnectorManifest
        {
            PreRequisiteVersion = "1.0.0.0",
            BootstrapperVersion = "2.0.0.0",
            ComponentsVersion = "3.0.0.0"
        };
    }
}
