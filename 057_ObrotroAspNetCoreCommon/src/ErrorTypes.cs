/*
 * Builds error-type identifier strings at compile time by joining a shared prefix, a namespace
 * segment and an error name with slashes. For example, OutOfRange becomes Prefix +
 * "/common/outOfRange". Prefix and the namespace segments are private, so callers see only the
 * finished strings.
 */
namespace Obrotro.AspNetCore.Common
{
    public static class ErrorTypes
    {
        // General
        private const string Prefix = "https://errors-api.example";

        // Obrotro Common Exceptions
        private const string CommonNamespace = "common";
        /// <summary>
        /// Writes the "/common/" segment literally instead of using CommonNamespace, so its value
        /// matches its siblings only while CommonNamespace stays "common".
        /// </summary>
        public const string BadRequest = Prefix + "/common/badRequest";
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
        /// This is an identifier string, separate from the integer 521 constant of the same name in
        /// CCHttpException.
        /// </summary>
        public const string WebServerIsDown = Prefix + "/" + CommonNamespace + "/webServerIsDown";
        public const string InternalServerError = Prefix + "/" + CommonNamespace + "/internalServerError";

        // General const strings
        private const string CCNamespace = "ccplatform";
        /// <summary>
        /// Uses the "ccplatform" segment instead of "common", giving Prefix +
        /// "/ccplatform/noConnectorsOnline".
        /// </summary>
        public const string NoConnectorsOnline = Prefix + "/" + CCNamespace + "/noConnectorsOnline";
    }
}
