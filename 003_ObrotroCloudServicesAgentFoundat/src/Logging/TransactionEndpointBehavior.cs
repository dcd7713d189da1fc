/*
 * Attaches TransactionMessageInspector to client endpoints, so each outgoing call carries the
 * current transaction id in a message header. Only the client side is affected; validation,
 * binding parameters and dispatch are left unchanged.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Class TransactionEndpointBehavior.
    /// </summary>
    public class TransactionEndpointBehavior : IEndpointBehavior
    {
        private readonly ILogContext _logContext;

        public TransactionEndpointBehavior(ILogContext logContext)
        {
            this._logContext = logContext;
        }
        #region IEndpointBehavior implementation

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Each client runtime gets its own inspector, sharing this behavior's log context.
            clientRuntime.ClientMessageInspectors.Add(new TransactionMessageInspector(this._logContext));
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        #endregion
    }
}
