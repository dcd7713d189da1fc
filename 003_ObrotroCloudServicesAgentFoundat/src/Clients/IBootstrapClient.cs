/*
 * Declares the disposable client that hands a signing key to the bootstrap service, matching
 * IBootstrapProvider's single operation.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public interface IBootstrapClient : IDisposable
    {
        void SetSigningKey(string signingKey);
    }
}
