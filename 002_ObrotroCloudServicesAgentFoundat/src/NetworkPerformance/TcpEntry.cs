namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of TCP connection by the IP and Port.
    /// </summary>
    public class TcpEntry
    {
        /// <summary>
        /// Gets or sets the destination IP of the endpoint. Applicable to direct proxy.
        /// </summary>
        public string DstIp { get; set; }

        /// <summary>
        /// Gets or sets the destination Port of the endpoint. Applicable to direct proxy.
        /// </summary>
        public int? DstPort { get; set; }

        /// <summary>
        /// Gets or sets the source IP of the endpoint. Applicable to direct proxy.
        /// </summary>
        public string SrcIp { get; set; }

        /// <summary>
        /// Gets or sets the source Port of the endpoint. Applicable to direct proxy.
        /// </summary>
        public int? SrcPort { get; set; }

        /// <summary>
        /// Gets or sets the source IP of the endpoint. Applicable to proxy connection.
        /// </summary>
        public string PublicSourceIp { get; set; }

        /// <summary>
        /// Gets or sets the time taken to complete a TCP connect in milliseconds.
        /// </summary>
        public long Time { get; set; }
    }
}
