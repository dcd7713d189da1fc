/*
 * Passes when the regular expression finds a match anywhere in the response body.
 */
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Properties;
using System.Text.RegularExpressions;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    public class BodyRegexExpectation : IExpectation
    {
        public BodyRegexExpectation(Regex regularExpression)
        {
            Contains = regularExpression;
        }

        public Regex Contains { get; }

        /// <summary>
        /// An unanchored pattern can match part of the body. On failure it reports the same
        /// resource message as BodyContainsExpectation.
        /// </summary>
        public Cause Match(CheckableWebResponse response)
        {
            if (!Contains.IsMatch(response.Body))
                return new ExpectationFailureCause(Resources.ExpectationFailure_BodyContains);

            return Cause.Success;
        }

    }
}
