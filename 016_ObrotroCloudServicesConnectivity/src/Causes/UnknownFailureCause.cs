/*
 * Failure cause that leaves Description null, for when no specific cause was recorded.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    public class UnknownFailureCause : Cause
    {
    }
}
