/*
 * Builds error-type identifiers as URL strings by joining a fixed prefix, a namespace segment and
 * a camel-case error name with slashes. Every piece is a const, so each identifier is a constant
 * known at build time and no code runs to form it. Common errors share the common segment, and
 * platform errors use the ccplatform segment declared further down.
 */
namespace Obrotro.CloudServices.AspNetCore.Common
{
    /// <summary>
    /// The identifiers are public const strings, so a changed value reaches other assemblies only
    /// when those assemblies are rebuilt against this one.
    /// </summary>
    public static class ErrorTypes
    {
        // The base URL to use for all errors.
        private const string Prefix = "https://errors-api.cloud.example";

        // ===============================================================================
        // Common Error Types
        // ===============================================================================

        // The namespace to use for all common errors.
        private const string CommonNamespace = "common";

        /// <summary>
        /// Worked example: the prefix, then a slash, then common, then /badRequest gives the prefix
        /// followed by /common/badRequest; every entry below follows the same pattern with its own
        /// final segment.
        /// </summary>
        public const string BadRequest = Prefix + "/" + CommonNamespace + "/badRequest";
        public const string OutOfRange = Prefix + "/" + CommonNamespace + "/outOfRange";
        public const string TooLong = Prefix + "/" + CommonNamespace + "/tooLong";
        public const string InvalidString = Prefix + "/" + CommonNamespace + "/invalidString";
        public const string InvalidEnum = Prefix + "/" + CommonNamespace + "/invalidEnum";
        public const string Missing = Prefix + "/" + CommonNamespace + "/missing";
        public const string InvalidJson = Prefix + "/" + CommonNamespace + "/invalidJson";
        public const string Authentication = Prefix + "/" + CommonNamespace + "/authentication";
        public const string Authorization = Prefix + "/" + CommonNamespace + "/authorization";
        public const string NotFound = Prefix + "/" + CommonNamespace + "/notFound";
        public const string NotAcceptable = Prefix + "/" + CommonNamespace + "/notAcceptable";
        public const string Gone = Prefix + "/" + CommonNamespace + "/gone";
        public const string DependenciesConflict = Prefix + "/" + CommonNamespace + "/dependenciesConflict";
        public const string ContentMismatch = Prefix + "/" + CommonNamespace + "/contentMismatch";
        public const string UnsupportedMediaType = Prefix + "/" + CommonNamespace + "/unsupportedMediaType";
        public const string RateLimitExceeded = Prefix + "/" + CommonNamespace + "/rateLimitExceeded";
        public const string NotImplemented = Prefix + "/" + CommonNamespace + "/notImplemented";
        public const string ServiceUnavailable = Prefix + "/" + CommonNamespace + "/serviceUnavailable";
        /// <summary>
        /// Pairs by name with the 521 "Web Server Is Down" code that CCHttpException.ThrowOnInvalid
        /// lets through even though HttpStatusCode does not define it.
        /// </summary>
        public const string WebServerIsDown = Prefix + "/" + CommonNamespace + "/webServerIsDown";
        public const string InternalServerError = Prefix + "/" + CommonNamespace + "/internalServerError";
        /// <summary>
        /// This is the last common entry. Any new common error needs the same Prefix and
        /// CommonNamespace joins so that it keeps the shared URL shape.
        /// </summary>
        public const string GatewayTimedOut = Prefix + "/" + CommonNamespace + "/gatewayTimedOut";

        // ===============================================================================
        // Platform Error Types
        // ===============================================================================

        // The namespace to use for all Platform errors.
        private const string CCNamespace = "ccplatform";

        // No online Connector is available to service a request.
        public const string NoConnectorsOnline = Prefix + "/" + CCNamespace + "/noConnectorsOnline";
    }
}
