using Obrotro.CloudServices.Security.CCAuth.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Logging;
using Obrotro.CloudServices.Security.CCAuth.Net;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Creation options for the Obrotro Cloud client.
    /// </summary>
    public sealed class CCAuthHandleOptions
    {
        /// <summary>
        /// Configurable options of the client.
        /// </summary>
        public CCAuthOptions ConfigurationOptions { get; set; }
        
        /// <summary>
        /// Optional handler for performing HTTP requests. Default implementation can be used if left null.
        /// The CCAuth SDK will call Dispose when the Authenticator's Dispose is called.
        /// </summary>
        public IRequestHandler RequestHandler { get; set; }
        
        /// <summary>
        /// Specifies if the CCAuth SDK should call Dispose on RequestHandler when the Authenticator's Dispose is called.
        /// Default value is true.
        /// </summary>
        public bool? DisposeRequestHandler { get; set; }
        
        /// <summary>
        /// Optional signer for computing and verifying message signatures. Default implementation can be used if left null.
        /// The CCAuth SDK will call Dispose when the Authenticator's Dispose is called.
        /// </summary>
        public ISigner Signer { get; set; }
        
        /// <summary>
        /// Specifies if the CCAuth SDK should call Dispose on Signer when the Authenticator's Dispose is called.
        /// Default value is true.
        /// </summary>
        public bool? DisposeSigner { get; set; }
        
        /// <summary>
        /// Optional logger for logging diagnostic messages. Default implementation writes to console if left null.
        /// The CCAuth SDK will call Dispose when the Authenticator's Dispose is called.
        /// </summary>
        public ILogger Logger { get; set; }
        
        /// <summary>
        /// Specifies if the CCAuth SDK should call Dispose on Logger when the Authenticator's Dispose is called.
        /// Default value is true.
        /// </summary>
        public bool? DisposeLogger { get; set; }

        /// <summary>
        /// Optional logging level.
        /// </summary>
        public LoggingLevel? LoggingLevel { get; set; }
    }
}
