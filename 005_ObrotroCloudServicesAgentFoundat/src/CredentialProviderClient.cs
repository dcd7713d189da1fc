/*
 * Requests a credential for a signing key from a local named-pipe credential endpoint by
 * forwarding one asynchronous call through the base class's InternalCall.
 */
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using System.ServiceModel.Channels;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class CredentialProviderClient : ChannelCommunicationBase<ICredentialProvider>
    {
        private const string ChannelUri =
            @"net.pipe://localhost/CredentialProvider/Credentials";

        /// <summary>
        /// Delegates with a null log context.
        /// </summary>
        public CredentialProviderClient()
            : this(null)
        {
        }

        /// <summary>
        /// No channel factory is passed, so this client cannot have one injected, unlike the other
        /// channel clients.
        /// </summary>
        public CredentialProviderClient(ILogContext logContext)
            : base(ChannelUri, logContext)
        {
        }

        public Task<string> GetCredential(string signingKey)
        {
            // Returns the task from the channel call, so callers await the remote lookup
            // themselves.
            return InternalCall(() => Channel.GetCredential(signingKey));
        }
    }
}
