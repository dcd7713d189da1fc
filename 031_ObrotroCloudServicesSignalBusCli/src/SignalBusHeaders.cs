namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Names of the headers a connection sends when it opens its socket; the server reads them to
    /// tell whose connection it is and what it listens to.
    /// </summary>
    public static class SignalBusHeaders
    {
        public const string Customer = "X-CC-Customer";

        /// <summary>
        /// The namespace (topic) the connection receives messages for.
        /// </summary>
        public const string MessagingNamespace = "X-CC-Namespace";

        /// <summary>
        /// "true" asks the server to deliver ordered stream messages to this connection.
        /// </summary>
        public const string StreamingMode = "X-CC-StreamingMode";

        /// <summary>
        /// Multiplexed connections name their subscriber id, under which their topics are synced.
        /// </summary>
        public const string SubscriberId = "X-CC-SubscriberId";
    }
}
