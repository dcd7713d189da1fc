/*
 * Disposable client contract for the unregister service; UnregisterConnector returns the service's
 * bool result.
 */
using System;
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public interface IUnregisterClient : IDisposable
    {
        CommunicationState CommunicationState { get; }

        bool UnregisterConnector();
    }
}
