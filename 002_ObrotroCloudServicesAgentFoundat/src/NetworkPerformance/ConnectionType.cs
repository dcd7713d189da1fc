namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Type of network connection.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// The connection type is not known.
        /// </summary>
        Unknown,

        /// <summary>
        /// Direct connection to the internet.
        /// </summary>
        Internet,

        /// <summary>
        /// Connection through a proxy.
        /// </summary>
        Proxy
    }
}
