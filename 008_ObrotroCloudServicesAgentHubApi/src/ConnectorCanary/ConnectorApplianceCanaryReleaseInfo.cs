using System;
using System.Collections.Generic;
using System.Linq;
using http = System.Net.Http;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;
using Newtonsoft.Json;
using Obrotro.CloudServices.AgentHub.Api;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorApplianceCanaryReleaseInfo
    {
        /// <summary>
        /// Resolved through StableManifestConverter, so JSON lacking PreRequisiteMandatory comes
        /// back as a StableManifestReleaseInfo holding only Id.
        /// </summary>
        public IStableManifest StableManifest { get; set; }
        /// <summary>
        /// Each element carries its own canary state and release flags.
        /// </summary>
        public IEnumerable<ConnectorNewManifest> NewManifests { get; set; }
        public bool? RollbackEnabled { get; set; }

        /// <summary>
        /// This indicates the name of the ServiceProfile when this is a merged subset.
        /// Otherwise it is use1, us-west-2 etc and is the ServiceProfile from which the data came.
        /// </summary>
        public string ServiceProfileName { get; set; }

        /// <summary>
        /// Declared as CanaryReleaseInfo, not this class, so it builds a different type with the
        /// same member names.
        /// </summary>
        internal static CanaryReleaseInfo Sample =>
            new CanaryReleaseInfo()
            {
                StableManifest = ConnectorManifest.Sample,
                NewManifests = new List<ConnectorNewManifest> {new ConnectorNewManifest {Id = Guid.NewGuid().ToString()}},
                RollbackEnabled = false
            };
    }
}
