namespace Obrotro.CloudServices.ApiModels.Errors
{
    /// <summary>
    /// Common errors which might be returned by CoreWS services.
    /// </summary>
    public static class CommonErrorTypes
    {
        /// <summary>
        /// Request content doesn't match with request header (For example, Content-Type header not in expected format)
        /// </summary>
        public const string ContentMismatch = "https://errors-api.example/common/contentMismatch";
        /// <summary>
        /// Requested entity could not be found.
        /// </summary>
        public const string EntityNotFound = "https://errors-api.example/common/notFound";
        /// <summary>
        /// Client does not have access rights to the content.
        /// </summary>
        public const string Forbidden = "https://errors-api.example/common/authorization";
        /// <summary>
        /// Invalid enumeration value
        /// </summary>
        public const string InvalidEnum = "https://errors-api.example/common/invalidEnum";
        /// <summary>
        /// Could not decode the request body. The JSON is incorrectly formed.
        /// </summary>
        public const string InvalidJson = "https://errors-api.example/common/invalidJson";
        /// <summary>
        /// Input string contains invalid characters
        /// </summary>
        public const string InvalidString = "https://errors-api.example/common/invalidString";
        /// <summary>
        /// A required field is not provided in the request body.
        /// </summary>
        public const string Missing = "https://errors-api.example/common/missing";
        /// <summary>
        /// The requested resource is capable of generating only content not acceptable according to the Accept headers sent in the request.
        /// </summary>
        public const string NotAcceptable = "https://errors-api.example/common/notAcceptable";
        /// <summary>
        /// The server either does not recognize the request method, or it lacks the ability to fulfill the request
        /// </summary>
        public const string NotImplemented = "https://errors-api.example/common/notImplemented";
        /// <summary>
        /// Concurrency violation. For example, update or delete without using the current entity tag.
        /// </summary>
        public const string OptimisticConcurrency = "https://errors-api.example/common/optimisticConcurrency";
        /// <summary>
        /// Numeric input value out of range.
        /// </summary>
        public const string OutOfRange = "https://errors-api.example/common/outOfRange";
        /// <summary>
        /// Rate limit exceeded.
        /// </summary>
        public const string RateLimitExceeded = "https://errors-api.example/common/rateLimitExceeded";
        /// <summary>
        /// Server is not currently available
        /// </summary>
        public const string ServiceUnavailable = "https://errors-api.example/common/serviceUnavailable";
        /// <summary>
        /// String length more than allowed limit.
        /// </summary>
        public const string TooLong = "https://errors-api.example/common/tooLong";
        /// <summary>
        /// The request requires user authentication. The response MUST include a WWW-Authenticate header field (section 14.47).
        /// </summary>
        public const string Unauthorized = "https://errors-api.example/common/authentication";
        /// <summary>
        /// The server is refusing to service the request because the entity of the request is in a format not supported by the requested resource for the requested method.
        /// </summary>
        public const string UnsupportedMedia = "https://errors-api.example/common/unsupportedMediaType";

        /// <summary>
        /// Dependencies conflict.
        /// </summary>
        public const string DependenciesConflict = "https://errors-api.example/common/dependenciesConflict";
    }
}
