/*
 * Exception that carries an HTTP status code, plus an optional error type string and key/value
 * details. Every constructor funnels the code through ThrowOnInvalid: the HttpStatusCode overloads
 * cast to int and chain to the int overloads. ErrorType and ErrorProperties are never set by a
 * constructor, so they stay null until a caller assigns them.
 */
namespace Obrotro.AspNetCore.Common
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    public class CCHttpException : Exception
    {
        // HTTP 521 Web Server is Down (Unofficial standard pioneered by Cloudflare)
        internal const int WebServerIsDown = 521;

        public CCHttpException(int httpStatusCode)
        {
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        public CCHttpException(int httpStatusCode, string message)
            : base(message)
        {
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        public CCHttpException(int httpStatusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        public CCHttpException(HttpStatusCode httpStatusCode)
            : this((int)httpStatusCode)
        {
        }

        public CCHttpException(HttpStatusCode httpStatusCode, string message)
            : this((int)httpStatusCode, message)
        {
        }

        public CCHttpException(HttpStatusCode httpStatusCode, string message, Exception inner)
            : this((int)httpStatusCode, message, inner)
        {
        }

        public int StatusCode { get; }

        public string ErrorType { get; set; }

        public Dictionary<string, string> ErrorProperties { get; set; }

        private static int ThrowOnInvalid(int code)
        {
            // Accepts any code defined in HttpStatusCode, plus 521, which is checked on its own.
            // For example, 404 passes, while 600 throws before StatusCode is assigned.
            if (!Enum.IsDefined(typeof(HttpStatusCode), code) && code != WebServerIsDown)
            {
                throw new ArgumentException("Invalid HTTP status code");
            }

            return code;
        }
    }
}
