/*
 * Passes only when the response status exactly equals one expected code.
 */
using System.Net;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    using Properties;
    using Causes;
    
    public class StatusCodeExpectation : IExpectation
    {
        public StatusCodeExpectation(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        public Cause Match(CheckableWebResponse response)
        {
            // The failure message is formatted with the expected code first and the actual code
            // second.
            if((response.StatusCode != StatusCode))
                return new ExpectationFailureCause(string.Format(Resources.ExpectationFailure_StatusCode, StatusCode, response.StatusCode));

            return Cause.Success;
        }

    }
}
