/*
 * A newly released connector manifest in canary rollout: release metadata, the three installer
 * versions and a bundle map, plus canary state and hotfix and critical flags. Implementing
 * IManifestReleaseInfo, it is the type ManifestConverter builds whenever the JSON has a
 * BootstrapperVersion property; otherwise the lighter ManifestReleaseInfo is used. Sample assigns
 * a random Id on every access.
 */
using System;
using System.Collections.Generic;
using http = System.Net.Http;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorNewManifest : IManifestReleaseInfo
    {
        public CanaryStateInfo CanaryStateInfo { get; set; }
        public bool IsHotfix { get; set; }
        public bool IsCritical { get; set; }
        public string Id { get; set; }
        public string ReleaseName { get; set; }
        public string Originator { get; set; }

        public string Description { get; set; }

        public string SourceBranchName { get; set; }

        public string PreRequisiteVersion { get; set; }
        public bool PreRequisiteMandatory { get; set; }

        public string BootstrapperVersion { get; set; }
        public string ComponentsVersion { get; set; }
        public Dictionary<string,string>? ConnectorApplianceBundle { get; set; }

        internal static ConnectorNewManifest Sample =>
            new ConnectorNewManifest
            {
                Id = Guid.NewGuid().ToString(),
                CanaryStateInfo = CanaryStateInfo.Sample,
                IsHotfix = false
            };
    }
}
