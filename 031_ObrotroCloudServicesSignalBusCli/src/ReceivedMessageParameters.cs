namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// A received request and, when its sender can be answered, the context to reply with.
    /// </summary>
    public sealed class ReceivedMessageParameters : IReceivedMessageParameters
    {
        public ReceivedMessageParameters(Message request, ReplyContext reply)
        {
            Request = request;
            Reply = reply;
        }

        public Message Request { get; }

        public ReplyContext Reply { get; }
    }
}
