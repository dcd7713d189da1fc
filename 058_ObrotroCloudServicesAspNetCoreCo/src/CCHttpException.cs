using System;
using System.Collections.Generic;
using System.Net;

namespace Obrotro.CloudServices.AspNetCore.Common
{
    /// <summary>
    /// Provides an exception that has access to HTTP status context.
    /// </summary>
    public class CCHttpException : Exception
    {
        /// <summary>
        /// Gets the associated HTTP status code.
        /// </summary>
        public int StatusCode { get; }

        /// <summary>
        /// Gets or sets the error type of the exception.
        /// </summary>
        public string ErrorType { get; set; }

        /// <summary>
        /// Gets or sets the error properties of the exception.
        /// </summary>
        public Dictionary<string, string> ErrorProperties { get; set; }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        public CCHttpException(int httpStatusCode)
        {
            // The code is checked before it is stored, so an instance never holds a code that
            // failed validation; an invalid value throws ArgumentException from the constructor
            // itself.
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code and exception message.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        /// <param name="message">
        /// The message describing the specific exception instance.
        /// </param>
        public CCHttpException(int httpStatusCode, string message) : base(message)
        {
            // The message goes to the base class first, but an invalid code still throws here, so
            // no instance is created with that message.
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code and exception message.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        /// <param name="message">
        /// The message describing the specific exception instance.
        /// </param>
        /// <param name="inner">
        /// The inner exception wrapped by this specific exception instance.
        /// </param>
        public CCHttpException(int httpStatusCode, string message, Exception inner) : base(message, inner)
        {
            // Same validation as the other constructors; the inner exception is lost when the code
            // is rejected, because the ArgumentException does not wrap it.
            StatusCode = ThrowOnInvalid(httpStatusCode);
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        public CCHttpException(HttpStatusCode httpStatusCode) : this((int)httpStatusCode) { }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code and exception message.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        /// <param name="message">
        /// The message describing the specific exception instance.
        /// </param>
        public CCHttpException(HttpStatusCode httpStatusCode, string message) : this((int)httpStatusCode, message) { }

        /// <summary>
        /// Instantiates a new instance of <see cref="CCHttpException"/> with
        /// the specified HTTP status code and exception message.
        /// </summary>
        /// <param name="httpStatusCode">
        /// The HTTP status code represented by the exception.
        /// </param>
        /// <param name="message">
        /// The message describing the specific exception instance.
        /// </param>
        /// <param name="inner">
        /// The inner exception wrapped by this specific exception instance.
        /// </param>
        public CCHttpException(HttpStatusCode httpStatusCode, string message, Exception inner) : this((int)httpStatusCode, message, inner) { }

        /// <summary>
        /// Method to check if the passed HTTP status code <see cref="int"/> is valid and
        /// is part of the HTTP specification.
        /// </summary>
        /// <param name="code">
        /// An <see cref="int"/> to test.
        /// </param>
        /// <returns>
        /// Returns the tested value.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The value when tested is undefined and therefore an invalid HTTP status code.
        /// </exception>
        private static int ThrowOnInvalid(int code)
        {
            // Enum.IsDefined does an exact match against the named HttpStatusCode members, so
            // codes such as 0, 299 or 600 fail, while any code that has a member passes.
            if (!Enum.IsDefined(typeof(HttpStatusCode), code))
            {
                // Special case: 521, "Web Server Is Down"
                if (code != 521)
                {
                    // Only 521 gets past this check without an HttpStatusCode member, which
                    // matches the WebServerIsDown error type in ErrorTypes.
                    throw new ArgumentException("Invalid HTTP status code");
                }
            }
            // The argument comes back unchanged, so the constructors can validate and assign in a
            // single expression.
            return code;
        }
    }
}
