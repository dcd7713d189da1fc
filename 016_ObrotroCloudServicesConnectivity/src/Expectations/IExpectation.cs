/*
 * One test of a response, returning Cause.Success or a failure cause.
 */
using Obrotro.CloudServices.ConnectivityCheck.Causes;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    public interface IExpectation
    {
        Cause Match(CheckableWebResponse response);
    }
}
