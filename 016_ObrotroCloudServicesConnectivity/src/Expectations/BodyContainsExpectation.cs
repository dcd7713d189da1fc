/*
 * Passes when the response body contains a fixed string.
 */
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Properties;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    public class BodyContainsExpectation : IExpectation
    {
        public BodyContainsExpectation(string contains)
        {
            Contains = contains;
        }

        public string Contains { get; }

        /// <summary>
        /// string.Contains is ordinal and case-sensitive, and an empty Contains value matches every
        /// body.
        /// </summary>
        public Cause Match(CheckableWebResponse response)
        {
            if (!response.Body.Contains(Contains))
                return new ExpectationFailureCause(Resources.ExpectationFailure_BodyContains);

            return Cause.Success;
        }

    }
}
