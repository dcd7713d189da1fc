using System;

namespace Obrotro.CloudServices.Security.CCAuth.Security
{
    /// <summary>
    /// Signing algorithm of service keys and signatures. Default uses the handle's configured algorithm, else RS256.
    /// </summary>
    public enum SigningAlgorithm
    {
        Default = 0,
        RS256 = 1,
        RS512 = 2
    }

    /// <summary>
    /// Which parts of the authorization header a caller requires. Either requires one of them; None and Unspecified
    /// require nothing beyond what the header carries.
    /// </summary>
    [Flags]
    public enum AuthorizationMode
    {
        None = 0,
        Unspecified = None,
        BearerToken = 1,
        ServiceKey = 2,
        Both = BearerToken | ServiceKey,
        Either = 4
    }

    /// <summary>
    /// Outcome of an identity validation.
    /// </summary>
    public enum AuthorizationCode
    {
        Unknown = 0,
        Ok = 1,
        ServiceUnavailable = 2,
        InvalidServiceKey = 3,
        InvalidCustomer = 4,
        InvalidBearerToken = 5,
        InvalidUser = 6
    }

    /// <summary>
    /// Whether a user is a standard user (None) or an administrator of the Full or Read Only access type.
    /// </summary>
    public enum AdministratorType
    {
        None = 0,
        Full = 1,
        ReadOnly = 2
    }

    /// <summary>
    /// Which users a validation accepts: any, standard users only, or administrators only.
    /// </summary>
    public enum UserMode
    {
        Any = 0,
        User = 1,
        Administrator = 2
    }
}
