using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    ///  Defines the structure of network information.
    /// </summary>
    public class NetworkPerformanceResponse
    {
        /// <summary>
        /// Gets or sets the time when the network test was initiated in (Y-M-D h:m:s GMT) format.
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// Gets or sets the time when the network test was completed in (Y-M-D h:m:s GMT) format.
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// Gets or sets the total time taken by the network test in milliseconds.
        /// </summary>
        public double TotalTime { get; set; }

        /// <summary>
        /// Gets or sets local IP of the test.
        /// </summary>
        public string LocalIp { get; set; }

        /// <summary>
        /// Gets or sets the target uri for which the metrics are collected.
        /// </summary>
        public Uri TargetUri { get; set; }

        /// <summary>
        /// Gets or sets direct entry.
        /// </summary>
        public Direct Direct { get; set; }

        /// <summary>
        /// Gets or sets the proxy connection information.
        /// </summary>
        public ProxyEntry Proxy { get; set; }

        /// <summary>
        /// Gets or sets the details about the TLS/SSL handshake with the endpoint.
        /// </summary>
        public TlsEntry Tls { get; set; }

        /// <summary>
        /// Gets or sets the HTTP response information.
        /// </summary>
        public HttpResponseEntry HttpResponse { get; set; }

        /// <summary>
        /// Gets or sets the overall result of the test - "Success" or "Failed".
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Gets or sets the list of errors/exceptions response.
        /// </summary>
        public List<string> Errors { get; set; }

        /// <summary>
        /// Gets or sets the connection type - "Direct" or "Proxy".
        /// </summary>
        public ConnectionType ConnectionType { get; set; }
    }
}
