/*
 * Wraps a sequence of provider manifests; the sample reads ProviderManifest.Sample twice, giving
 * Items two entries.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ProviderManifests
    {
        public IEnumerable<ProviderManifest> Items
        {
            get;
            set;
        }

        internal static ProviderManifests Sample => new ProviderManifests
        {
            Items = new ProviderManifest[] { ProviderManifest.Sample, ProviderManifest.Sample },
        };
    }
}
