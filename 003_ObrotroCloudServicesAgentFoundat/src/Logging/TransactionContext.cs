/*
 * Keeps the current transaction id in a call context slot and lets callers start a new one,
 * adopting an id from an incoming message header when none is given. Start returns a TransactionId
 * that holds both the new and the previous id, so disposing it can put the previous one back.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    public class TransactionContext : ITransactionContext
    {
        private readonly ILogContext _logContext;

        internal const string TransactionIdSlot = "TransactionIdSlot";
        /// <summary>
        /// Header namespace shared with TransactionMessageInspector, which writes the header that
        /// Start reads.
        /// </summary>
        internal const string NamespaceUri = "http://tempuri.org";

        public TransactionContext(ILogContext logContext)
        {
            this._logContext = logContext;
        }

        public string Id
        {
            get
            {
                // Make sure there is always a valid transaction id if not explicitly specified
                var id = (string) CallContext.GetData(TransactionIdSlot);
                if (string.IsNullOrEmpty(id))
                {
                    // The id created here stays in the slot until replaced, because no
                    // TransactionId is made to undo it.
                    id = InternalStart().Item1;
                }
                return id;
            }
        }

        public ITransactionId Start(string id = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                var headers = MessageHeadersHelper.Current;
                if (headers != null)
                {
                    // Look for the external transaction id if exists
                    var index = headers.FindHeader(TransactionIdSlot, NamespaceUri);
                    // FindHeader returns -1 when the header is absent, and a fresh id is then
                    // generated below.
                    if (index != -1)
                    {
                        id = headers.GetHeader<string>(index);
                        this._logContext.Log.Information($@"TransactionContext : Transaction id {id} retrieved from header");
                        return new TransactionId(this._logContext, InternalStart(id));
                    }
                }
            }
            return new TransactionId(this._logContext, InternalStart(id));
        }

        private static Tuple<string, string> InternalStart(string id = null)
        {
            if (id == null)
            {
                // Generate new unique transaction id
                id = Guid.NewGuid().ToString();
            }

            // Save current transaction id for later use before setting the new one
            var lastId = (string)CallContext.GetData(TransactionIdSlot);
            CallContext.SetData(TransactionIdSlot, id);
            // Item1 is the id now active and Item2 the one it replaced, which may be null.
            return Tuple.Create(id, lastId);
        }
    }
}
