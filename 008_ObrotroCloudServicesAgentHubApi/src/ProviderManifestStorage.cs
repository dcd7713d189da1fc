/*
 * Describes a provider's storage: a size in MiB and a Docker mapping string, serialized under the
 * camel-case JSON names sizeMib and dockerMapping. Each is sanitized and then checked by IntNumber
 * or ShortString.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ProviderManifestStorage
    {
        [JsonProperty(PropertyName = "sizeMib")]
        [Sanitize]
        [IntNumber]
        public int SizeMib
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "dockerMapping")]
        [Sanitize]
        [ShortString]
        public string DockerMapping
        {
            get;
            set;
        }
    }
}
