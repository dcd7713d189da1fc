namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// The headers of the WCF request this call is serving, or null outside a service operation.
    /// </summary>
    internal static class MessageHeadersHelper
    {
        public static MessageHeaders Current => OperationContext.Current?.IncomingMessageHeaders;
    }
}
