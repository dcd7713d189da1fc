/*
 * Stores and reads an HTTP status code and a details text on an HttpRequestException through its
 * Data dictionary, so callers that catch the exception can learn why the request failed. The
 * internal setters attach the values and the public getters read them back.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.AspNetCore.ApiClient
{
    /// <summary />
    public static class HttpRequestExceptionExtensions
    {
        private const string statusCodeKey = "StatusCode";
        private const string detailsKey = "Details";

        /// <summary/>
        public static HttpStatusCode? GetStatusCode(this System.Net.Http.HttpRequestException exception)
        {
            // A missing key or a value of another type both give null here, because of the "as"
            // cast.
            return exception.Data[statusCodeKey]  as HttpStatusCode?;
        }

        internal static void SetStatusCode(this System.Net.Http.HttpRequestException exception, HttpStatusCode code)
        {
            exception.Data[statusCodeKey] = code;
        }

        /// <summary/>
        public static string GetDetails(this System.Net.Http.HttpRequestException exception)
        {
            if (exception.Data.Contains(detailsKey))
            {
                return exception.Data[detailsKey] as string;
            }
            return null;
        }

        internal static void SetDetails(this System.Net.Http.HttpRequestException exception, string details)
        {
            // Null or empty details are ignored, so any earlier value stays and GetDetails keeps
            // returning null until a non-empty text is set.
            if (string.IsNullOrEmpty(details))
            {
                return;
            }
            exception.Data[detailsKey] = details;
        }
    }
}
