using http=System.Net.Http;

using Newtonsoft.Json;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum ServiceStartupType
    {
        /// <summary>
        /// Zero for services without a startup type.
        /// </summary>
        None = 0, // docker services don't have a startup type
        Boot,
        Automatic,
        Manual,
        Disabled,
        System
    }

    public enum ServiceStatusType
    {
        /// <summary>
        /// Zero for services without a status.
        /// </summary>
        None = 0, // docker services don't have a service status
        Stopped,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused,
        Restarting
    }
}
