/*
 * Severity of a connectivity check: Critical (0) or Warning (1).
 */
using System.Text.Json.Serialization;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.AgentHub.ApiClient.Models
{
    public enum ConnectivityCheckSeverity
    {
        Critical,
        Warning,
    }
}
