/*
 * Client message inspector that stamps each outgoing request with the current transaction id.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    public class TransactionMessageInspector : IClientMessageInspector
    {
        private readonly ILogContext _logContext;

        public TransactionMessageInspector(ILogContext logContext)
        {
            this._logContext = logContext;
        }
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Without a log context no header is added and the request goes out unchanged.
            if (this._logContext != null)
            {
                // Generate external transaction id if not exist
                var id = new MessageHeader<string>(this._logContext.Transaction.Id);
                // Add transaction id entry to the message's outgoing header
                request.Headers.Add(id.GetUntypedHeader(TransactionContext.TransactionIdSlot, TransactionContext.NamespaceUri));
            }
            // No correlation state is needed, because replies are not inspected.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
