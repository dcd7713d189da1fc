using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Text;
using Obrotro.CloudServices.ServiceRuntime.Properties;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.ServiceRuntime
{
    /// <summary>
    /// Contains predefined error type.
    /// </summary>
    public static class ServiceError
    {
        /// <summary>
        /// Cloud Service authorization fails.
        /// The UserName and password are incorrect.
        /// </summary>
        public const string CwsAuthorization = "CWSAuthorization";

        /// <summary>
        /// Cloud Service authentication token fails.
        /// </summary>
        public const string CwsAuthException = "CWSAuthException";

        /// <summary>
        /// Cloud Service authorization token are invalid.
        /// </summary>
        public const string AccessControl = "AccessControl";

        /// <summary>
        /// Cloud Service fails to pull product information from CA.
        /// </summary>
        public const string CheckCustomerProgram = "CheckCustomerProgram";

        /// <summary>
        /// PartnerRelation id is invalid for this operation.
        /// </summary>
        public const string PartnerRelation = "PartnerRelation";

        /// <summary>
        /// An HTTP request cannot be handled because the server has received too many recent requests from the same client.
        /// </summary>
        public const string TooManyRequests = "TooManyRequests";

        /// <summary>
        /// Create an <see cref="HttpResponseMessage"/> containing a standard error object.
        /// </summary>
        /// <param name="code">The <see cref="HttpResponseMessage"/> status code to use.</param>
        /// <param name="type">Identifies the type of error.</param>
        /// <param name="message">The optional error message. If not specified then the error message is retrieved
        /// from the resource string matching the type parameter with the prefix 'ServiceError_'</param>
        /// <returns>An HTTP response containing a standard error object.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "HttpResponseMessage is disposed by client.")]
        public static HttpResponseMessage HttpErrorMessage(HttpStatusCode code, string type, string message = null)
        {
            // Null or empty type throws, because type is both the error code and the key for the
            // resource message.
            if (string.IsNullOrEmpty(type))
                throw new System.ArgumentException(Resources.ParameterMustContainValue("type"));

            // An explicit message, even an empty one, takes precedence. Otherwise the message
            // comes from resource "ServiceError_<type>", for example
            // "ServiceError_TooManyRequests". A missing resource leaves msg null.
            string msg = message ?? Resources.ResourceManager.GetString("ServiceError_" + type);
            // The body is the type/message descriptor wrapped in Error, serialized as UTF-8 JSON.
            // The caller owns and disposes the response.
            var response = new HttpResponseMessage
            {
                StatusCode = code,
                Content = new StringContent(
                    JsonConvert.SerializeObject(new Error<Descriptor<string, string>>(new Descriptor<string, string>(type, msg))), 
                    System.Text.Encoding.UTF8, 
                    "application/json")
            };
           
            return response;

        }
    }
}
