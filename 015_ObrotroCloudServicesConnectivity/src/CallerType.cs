/*
 * Lists who started a connectivity check: manual, automatic or test.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    public enum CallerType
    {
        Manual = 0,
        Auto = 1,
        Test = 2,
    }
}
