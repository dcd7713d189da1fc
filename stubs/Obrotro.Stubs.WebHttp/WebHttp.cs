// Stand-in for System.Web.Http (ASP.NET Web API for .NET Framework) and System.Web.HttpException: the base controller
// type that marks a Web API assembly, and the exception that carries an HTTP status code.
using System;

namespace System.Web.Http
{
    /// <summary>Base class of Web API controllers; a service assembly is recognised by its controllers deriving from it.</summary>
    public abstract class ApiController
    {
    }
}

namespace System.Web
{
    /// <summary>An exception raised while processing an HTTP request, with the HTTP status code to report.</summary>
    public class HttpException : Exception
    {
        private readonly int _httpCode;

        public HttpException(int httpCode, string message) : base(message)
        {
            _httpCode = httpCode;
        }

        /// <summary>An exception with the HTTP status code 500 (internal server error).</summary>
        public HttpException(string message) : this(500, message)
        {
        }

        public int GetHttpCode() => _httpCode;
    }
}
