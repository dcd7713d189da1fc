namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    /// <summary>
    /// Pipe names shared by the message broker and its providers: providers say hello on the
    /// broker pipe, then the broker connects back to the provider's own pipe, named after the
    /// connection id sent in the hello.
    /// </summary>
    public static class NamedPipeNames
    {
        public const string MessageBrokerPipeName = "Obrotro.CloudServices.MessageBroker";

        public static string GetProviderPipeName(int connectionId)
        {
            return MessageBrokerPipeName + ".Provider." + connectionId;
        }
    }
}
