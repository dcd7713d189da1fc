/*
 * Declares the disposable client that fetches the signing key, and the factory interface that
 * SecretClientFactory implements by building a SecretClient per log context.
 */
using System;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public interface ISecretClient : IDisposable
    {
        CommunicationState CommunicationState { get; }

        string GetSigningKey();
    }

    public interface ISecretClientFactory
    {
        ISecretClient CreateSecretClient(ILogContext logContext);
    }
}
