/*
 * Passes when the response status equals any code in a collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Properties;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    public class StatusCodeAnyOfExpectation : IExpectation
    {
        public StatusCodeAnyOfExpectation(ICollection<HttpStatusCode> anyOfStatusCodes)
        {
            StatusCodes = anyOfStatusCodes;
        }

        public ICollection<HttpStatusCode> StatusCodes {get;}

        public Cause Match(CheckableWebResponse response)
        {
            // Builds a StatusCodeExpectation for each code and returns success at the first match.
            // An empty collection falls through to failure.
            foreach (var expectation in StatusCodes.Select(sc => new StatusCodeExpectation(sc)).ToList())
            {
                if(expectation.Match(response) == Cause.Success)
                    return Cause.Success;
            }
            // For codes {NotFound, BadRequest} and a 200 reply, the message is formatted with
            // "NotFound, BadRequest" and "OK".
            return
                new ExpectationFailureCause(
                    string.Format(Resources.ExpectationFailure_StatusCode, string.Join(", ", StatusCodes), response.StatusCode));
        }

    }
}
