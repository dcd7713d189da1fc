/*
 * On-hold reasons with fixed numeric values; None (0) is the default, so an unset field reports no
 * reason.
 */
using http=System.Net.Http;

using Newtonsoft.Json;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum OnHoldReason
    {
        None = 0,
        LhcMode = 1,
        AnotherConnectorInMaintenance = 2
    }
}
