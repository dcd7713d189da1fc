/*
 * Outcome codes carried by AuthorizationResult.AuthorizationCode; Unknown is zero, so it is the
 * value of a new, unset result.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public enum AuthorizationCode
    {
        // Order matters (for rest interface)
        Unknown = 0,
        Ok = 1,
        ServiceUnavailable = 2,
        InvalidServiceKey = 3,
        InvalidCustomer = 4,
        InvalidBearerToken = 5,
        InvalidUser = 6,

        Undefined = int.MaxValue
    }
}
