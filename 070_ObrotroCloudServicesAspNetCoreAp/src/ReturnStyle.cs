namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    /// <summary>
    /// How ReturnAs and ReturnJson give a response to the caller.
    /// </summary>
    public enum ReturnStyle
    {
        /// <summary>Raise an exception with detail information when the status is not 2xx.</summary>
        ExceptionWhenNotSuccessful,

        /// <summary>Return the default value on 404 Not Found; raise an exception for any other non-2xx status.</summary>
        DefaultWhenNotFound,

        /// <summary>Return the default value for any non-2xx status.</summary>
        DefaultWhenNotSuccessful,

        /// <summary>ReturnJson: return a new, empty value on 404 Not Found or an empty body; raise an exception for any other non-2xx status.</summary>
        ValueNewIfNull,

        /// <summary>ReturnAs: return whether the status is 2xx, without reading the body.</summary>
        StatusCodeAsBool
    }
}
