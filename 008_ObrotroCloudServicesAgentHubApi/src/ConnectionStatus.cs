/*
 * Connection status of a connector; Connected is value 0, so an unset field reads as Connected,
 * not Unknown.
 */
using http = System.Net.Http;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.Maintenance;
using Obrotro.CloudServices.AgentHub.Api.CustomerSettings;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum ConnectionStatus
    {
        Connected,
        Disconnected,
        Unknown
    }
}
